using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// The divider of the trophy board, which is also told how many brackets the board has.
/// </summary>
public class TrophyBracketDivider : BracketDivider
{
	public void SetData(int lBracketCount, LeaderboardBracket lBracket, float lTriggerPos, System.Action<bool, int> lCallback)
	{
		SetData(lBracket, lTriggerPos, lCallback);
	}
}
