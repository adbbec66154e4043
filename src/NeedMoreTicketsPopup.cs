/// <summary>
/// Shown when the player is short of gems (the game's tickets).
/// </summary>
public class NeedMoreTicketsPopup : NeedMoreCurrencyPopup<NeedMoreTicketsPopup>
{
	protected override string m_ScreenName
	{
		get { return "NeedMoreTickets"; }
	}
}
