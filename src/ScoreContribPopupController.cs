/// <summary>
/// Tells a player new to a team how the goals they score count for the team.
/// </summary>
public class ScoreContribPopupController : UISingletonScreen<ScoreContribPopupController>
{
	public void OnCloseClicked()
	{
		HideMenu();
	}
}
