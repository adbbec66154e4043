using FuzzNetClient.Store.Core;

public abstract partial class ShopBase
{
	//------------------------------------------------------------------------
	// Rebuilds the open tab after a purchase, so bought tiers, new upgrade levels and owned counts
	// show at once.
	//------------------------------------------------------------------------
	protected void OnPurchaseComplete(object lSender, StoreItem lStoreItem)
	{
		if ( m_CurrentScreen != eScreen.None )
		{
			ShowScreen(m_CurrentScreen, true);
		}
	}
}
