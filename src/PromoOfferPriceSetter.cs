/*
 * Sets the price label from the offer's store item, leaving it untouched when the offer has none.
 */
using UnityEngine;

public class PromoOfferPriceSetter : MonoBehaviour
{
	[SerializeField]
	private PriceRewardLabel m_PriceLabel;

	public void SetPrice(PromoOffer lOffer)
	{
		if (lOffer.StoreItem != null)
		{
			m_PriceLabel.SetFromItem(lOffer.StoreItem);
		}
	}
}
