using FuzzNetClient.Store.Core;

public abstract partial class ShopBase
{
	//------------------------------------------------------------------------
	// Records a promo offer bought from its tile, as the promo popup records its own, so a
	// consumable offer is not sold again; then rebuilds the open tab, so bought tiers, new upgrade
	// levels and owned counts show at once.
	//------------------------------------------------------------------------
	protected void OnPurchaseComplete(object lSender, StoreItem lStoreItem)
	{
		PromoOffer lOffer = SingletonMonoBehaviour<PromoOfferController>.Instance.GetPromoOfferFromStoreItem(lStoreItem);
		if ( lOffer != null )
		{
			SingletonMonoBehaviour<PromoOfferController>.Instance.OnPurchase(lOffer);
		}

		if ( m_CurrentScreen != eScreen.None )
		{
			ShowScreen(m_CurrentScreen, true);
		}
	}
}
