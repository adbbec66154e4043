/// <summary>
/// The quick shop that the coin and gem counters' "+" buttons open: the shop on its currency tab.
/// </summary>
public class MiniShopPopup : ShopBaseSingleton<MiniShopPopup>
{
	protected override string m_ScreenName
	{
		get { return "MiniShop"; }
	}

	//------------------------------------------------------------------------
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		ShowScreen(eScreen.IAP, true);
	}
}
