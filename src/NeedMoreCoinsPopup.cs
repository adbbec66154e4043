/// <summary>
/// Shown when the player is short of coins.
/// </summary>
public class NeedMoreCoinsPopup : NeedMoreCurrencyPopup<NeedMoreCoinsPopup>
{
	protected override string m_ScreenName
	{
		get { return "NeedMoreCoins"; }
	}
}
