/// <summary>
/// A named set of criteria for the tracks of a theme transition.
/// </summary>
[System.Serializable]
public class EndlessTransitionCriteria : EndlessTrackCriteriaData
{
	public string name;
}
