using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// Shows what an item costs: a coin or gem amount beside its icon, or the store's localised price
/// of a real-money item.
/// </summary>
public class PriceRewardLabel : MonoBehaviour
{
	public enum PriceRewardType
	{
		IAP,
		Coins,
		Gems
	}

	[SerializeField]
	private UILabel m_Label;
	[SerializeField]
	private GameObject m_CoinIcon;
	[SerializeField]
	private GameObject m_GemIcon;

	public void Set(string lText, PriceRewardType lType)
	{
		m_Label.text = lText;

		if (m_CoinIcon != null)
		{
			m_CoinIcon.SetActive(lType == PriceRewardType.Coins);
		}
		if (m_GemIcon != null)
		{
			m_GemIcon.SetActive(lType == PriceRewardType.Gems);
		}
	}

	/// <summary>
	/// The first cost decides; a real-money price arrives when the billing store answers, and a
	/// failed lookup shows the localised buy text.
	/// </summary>
	public void SetFromItem(StoreItem lStoreItem)
	{
		StoreCostPackage lCost = lStoreItem.Costs[0];
		if (lCost is CoinPackage)
		{
			Set((lCost as CoinPackage).decryptedCoins.ToString(), PriceRewardType.Coins);
		}
		else if (lCost is GemPackage)
		{
			Set((lCost as GemPackage).decryptedGems.ToString(), PriceRewardType.Gems);
		}
		else if (lCost is InAppPurchaseCost)
		{
			Set(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy), PriceRewardType.IAP);
			InAppPurchaseManager.Instance.GetCostOfItem(lCost as InAppPurchaseCost, delegate(string lCostString)
			{
				if (!string.IsNullOrEmpty(lCostString) && !lCostString.Equals("ERROR"))
				{
					Set(lCostString, PriceRewardType.IAP);
				}
			});
		}
	}
}
