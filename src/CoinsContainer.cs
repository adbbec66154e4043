/*
 * Coin counter bound to the Currency_Coins setting; its add-coins action opens the mini shop.
 */
using UnityEngine;

public class CoinsContainer : CurrencyContainerBase
{
	#region implementation
	protected override string m_CurrencyName
	{
		get
		{
			return "Currency_Coins";
		}
	}
	
	public override void AddCoinsCallback ()
	{
		ShopBaseSingleton<MiniShopPopup>.Instance.ShowMenu ();
	}
	#endregion
}
