/// <summary>
/// The popup in which the player enters a promotion code, opened from the settings screen.
/// </summary>
public class RedeemCodePanel : UISingletonScreen<RedeemCodePanel>
{
	protected override string m_ScreenName
	{
		get
		{
			return "RedeemCode";
		}
	}
}
