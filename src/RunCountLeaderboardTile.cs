using UnityEngine;
using FuzzNetClient.Leaderboards.Standard;

/// <summary>
/// A friend's row of the friends page: rank, score, the runs the friend has made since the player
/// last collected (with a collect button while there are any) and a poke button.
/// </summary>
public class RunCountLeaderboardTile : LeaderboardTile
{
	[Header("-Run Count-")]

	[SerializeField]
	private		UILabel		m_LabelRank				= null;

	[SerializeField]
	private		UILabel		m_LabelRuns				= null;

	[SerializeField]
	private		UIButton	m_CollectButton			= null;

	[SerializeField]
	private		UIButton	m_PokeButton			= null;

	public void Init(LeaderboardEntry lData, int lRunCount, int lRank, EventDelegate lCollect, EventDelegate lPoke, MonoBehaviour lCoroutineOwner)
	{
		base.Init(lData, lCoroutineOwner);

		m_LabelRank.text = lRank.ToString();

		m_CollectButton.onClick.Clear();
		m_CollectButton.onClick.Add(lCollect);
		RefreshRuns(lRunCount);

		// No poke for a row without a friend to poke (the player's own row).
		m_PokeButton.onClick.Clear();
		if (lPoke != null)
		{
			m_PokeButton.onClick.Add(lPoke);
		}
		m_PokeButton.gameObject.SetActive(lPoke != null);
	}

	public void RefreshRuns(int lRunCount)
	{
		m_LabelRuns.text = lRunCount.ToString();
		m_CollectButton.gameObject.SetActive(lRunCount > 0);
	}
}
