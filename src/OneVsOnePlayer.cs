using UnityEngine;

/// <summary>
/// One side's panel on the 1v1 result screens: the player's or the opponent's score of the active
/// match, kept up to date while mUpdateScore is set, and a tint over its widgets (the loser's).
/// </summary>
public class OneVsOnePlayer : MonoBehaviour
{
	public bool m_IsOpponent;
	public UILabel m_ScoreLabel;
	public UIWidget[] m_Tinted = new UIWidget[0];

	[HideInInspector]
	public bool mUpdateScore;

	void Update()
	{
		if (!mUpdateScore || MatchManager.Instance.ActiveOneOnOne == null)
			return;

		OneOnOnePlayerBase lPlayer = m_IsOpponent ? MatchManager.Instance.ActiveOneOnOne.mOpponent : MatchManager.Instance.ActiveOneOnOne.mPlayer;
		if (lPlayer != null && m_ScoreLabel != null)
			m_ScoreLabel.text = lPlayer.Score.ToString();
	}

	public void SetTint(Color pColour)
	{
		for (int i = 0; i < m_Tinted.Length; ++i)
			m_Tinted[i].color = pColour;
	}

	public void ClearTint()
	{
		SetTint(Color.white);
	}
}
