using UnityEngine;

[System.Serializable]
public class WeeklyHuntData
{
	/// <summary>
	/// The id doubles as the localisation key for the prize name and selects the currency credited
	/// in CollectPrize.
	/// </summary>
	public string m_Id = "_Platform";
	public int m_tokenQuantity = 20;
	public int m_rewardQuantity = 5;
	public string m_atlasSprite;
	public GameObject m_rewardModel;
	public string m_RewardProductOverride; // Inspector property holding a product name to give as a reward. Overwrites the default one
}
