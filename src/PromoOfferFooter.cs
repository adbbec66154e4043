/*
 * Shows the original-price label when DiscountLabel.SetLabel succeeds and the m_OnlyLabel object
 * otherwise, so exactly one of the two is active.
 */
using UnityEngine;

public class PromoOfferFooter : MonoBehaviour
{
	[SerializeField]
	private DiscountLabel m_OriginalPriceLabel;
	[SerializeField]
	private GameObject m_OnlyLabel;

	public void Setup(PromoOffer lOffer)
	{
		if (m_OriginalPriceLabel.SetLabel(lOffer.StoreItem))
		{
			m_OriginalPriceLabel.gameObject.SetActive(true);
			m_OnlyLabel.SetActive(false);
		}
		else
		{
			m_OriginalPriceLabel.gameObject.SetActive(false);
			m_OnlyLabel.SetActive(true);
		}
	}
}
