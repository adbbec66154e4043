/*
 * Fills a label with one view of a store item's discount, chosen by the serialized m_ShowAs: a
 * localized percentage-off text, a "-N%" badge, or the store price of the item named by the
 * offer's MetaTag. SetLabel returns false when the chosen view has nothing to show, and the promo
 * footer uses that to hide the label.
 */
using FuzzNetClient.Store.Core;
using UnityEngine;

public class DiscountLabel : MonoBehaviour
{
	public enum DiscountType
	{
		PercentageOff,
		MinusPercentage,
		OriginalPrice
	}

	[SerializeField]
	private UILabel m_Label;
	[SerializeField]
	private DiscountType m_ShowAs;

	public bool SetLabel(StoreItem lStoreItem)
	{
		switch (m_ShowAs)
		{
			case DiscountType.PercentageOff:
				if (!lStoreItem.IsDiscounted)
				{
					return false;
				}

				m_Label.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CharacterMenu_PercentageOff), GetPercentageOff(lStoreItem.DiscountValue));
				break;
			case DiscountType.MinusPercentage:
				if (!lStoreItem.IsDiscounted)
				{
					return false;
				}

				m_Label.text = string.Format("-{0}%", GetPercentageOff(lStoreItem.DiscountValue));
				break;
			case DiscountType.OriginalPrice:
				if (lStoreItem.MetaTag == null)
				{
					return false;
				}

				StoreItem originalItem = StoreManager.Instance.FindItemName(lStoreItem.MetaTag);
				// Only the first cost of the original item is looked at, and it must be an in-app
				// purchase cost; offline, or with no such cost, the method reports false.
				InAppPurchaseCost inAppPurchaseCost = originalItem == null ? null : originalItem.Costs[0] as InAppPurchaseCost;
				if (inAppPurchaseCost != null && GameController.Instance.HasInternet)
				{
					// The text is set later in this callback, but SetLabel already returns true
					// once the lookup has started.
					InAppPurchaseManager.Instance.GetCostOfItem(inAppPurchaseCost, delegate(string lCostString)
					{
						// An empty reply or the literal "ERROR" falls back to the localized Buy
						// text.
						if (string.IsNullOrEmpty(lCostString) || lCostString.Equals("ERROR"))
						{
							m_Label.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
						}
						else
						{
							m_Label.text = lCostString;
						}
					});
				}
				else
				{
					return false;
				}
				break;
			default:
				return false;
		}

		return true;
	}

	/// <summary>
	/// Treats the discount as a fraction: 0.25 gives 25 and 0.333 gives 33.
	/// </summary>
	private int GetPercentageOff(float lDiscountOff)
	{
		return Mathf.RoundToInt(100f * lDiscountOff);
	}
}
