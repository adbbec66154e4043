/// <summary>
/// The game's achievements, most in three ranks. FFAchievementManager maps each to its platform
/// id; None and _MAX are never reported.
/// </summary>
public enum FFAchievement
{
	None = 0,
	Sharpshooter_Rank1,
	Sharpshooter_Rank2,
	Sharpshooter_Rank3,
	Perfectionist_Rank1,
	Perfectionist_Rank2,
	Perfectionist_Rank3,
	JalraniaReturns_Rank1,
	JalraniaReturns_Rank2,
	JalraniaReturns_Rank3,
	ManOfSteel_Rank1,
	ManOfSteel_Rank2,
	ManOfSteel_Rank3,
	BlazeTheTrail_Rank1,
	BlazeTheTrail_Rank2,
	BlazeTheTrail_Rank3,
	CantStopMeNow_Rank1,
	CantStopMeNow_Rank2,
	CantStopMeNow_Rank3,
	Entrepreneur_Rank1,
	Entrepreneur_Rank2,
	Entrepreneur_Rank3,
	LeadByExample_Rank1,
	LeadByExample_Rank2,
	LeadByExample_Rank3,
	Teammate,
	_MAX
}
