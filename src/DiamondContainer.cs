/*
 * Shows gems as the container's currency, and its add callback opens the mini shop popup.
 */
using UnityEngine;


public class DiamondContainer : CurrencyContainerBase
{
    protected override string m_CurrencyName
    {
        get { return "Currency_Gems"; }
    }

    public override void AddCoinsCallback()
    {
        ShopBaseSingleton<MiniShopPopup>.Instance.ShowMenu();
    }
}
