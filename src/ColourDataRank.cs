/*
 * Maps a rank, given either as an index from 0 to 3 or as a name, to one of four inspector-set
 * colours, each defaulting to white. Any unmatched rank logs an error to two loggers and falls
 * back to the bronze colour.
 */
using UnityEngine;

[System.Serializable]
public class ColourDataRank
{
	[SerializeField]	private Color		m_ColorPlatinum = Color.white;
	[SerializeField]	private Color		m_ColorGold = Color.white;
	[SerializeField]	private Color		m_ColorSilver = Color.white;
	[SerializeField]	private Color		m_ColorBronze = Color.white;

	public Color GetColor(int lRank)
	{
		switch (lRank)
		{
			case 0:	return m_ColorPlatinum;
			case 1: return m_ColorGold;
			case 2: return m_ColorSilver;
			case 3: return m_ColorBronze;
			default:
				Debug.LogError("[ColourRankData] Unknow rank '" + lRank + "' - will use fallback to bronze");
				MoonBug.LogError("[ColourRankData] Unknow rank '" + lRank + "' - will use fallback to bronze", false);
				return m_ColorBronze;
		}
	}

	public Color GetColor(string lRank)
	{
		switch (lRank)
		{
			// Name matching is exact and case-sensitive, so "gold" or a null string takes the
			// default branch.
			case "Platinum":	return m_ColorPlatinum;
			case "Gold":		return m_ColorGold;
			case "Silver":		return m_ColorSilver;
			case "Bronze":		return m_ColorBronze;
			default:
				Debug.LogError("[ColourRankData] Unknow rank '" + lRank + "' - will use fallback to bronze");
				MoonBug.LogError("[ColourRankData] Unknow rank '" + lRank + "' - will use fallback to bronze", false);
				return m_ColorBronze;
		}
	}
}
