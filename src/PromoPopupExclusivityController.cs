/*
 * Activates the root for the offer's exclusivity tier after hiding all three, then fills in price
 * and title through optional setters on that root; any other tier leaves every root hidden.
 */
using UnityEngine;

public class PromoPopupExclusivityController : MonoBehaviour
{
	[SerializeField]
	private GameObject m_BasicRoot;
	[SerializeField]
	private GameObject m_SpecialRoot;
	[SerializeField]
	private GameObject m_PremimumRoot;

	public void Setup(PromoOffer lOffer)
	{
		m_BasicRoot.SetActive(false);
		m_SpecialRoot.SetActive(false);
		m_PremimumRoot.SetActive(false);

		GameObject activeRoot = null;

		switch (lOffer.OfferExclusivity)
		{
			case PromoOffer.Exclusivity.Basic:
				activeRoot = m_BasicRoot;
				break;
			case PromoOffer.Exclusivity.Special:
				activeRoot = m_SpecialRoot;
				break;
			case PromoOffer.Exclusivity.Premium:
				activeRoot = m_PremimumRoot;
				break;
			default:
				break;
		}
		
		if (activeRoot != null)
		{
			activeRoot.SetActive(true);
			
			// GetComponent looks only on the root object itself, not its children, and either
			// setter may be absent.
			var priceSetter = activeRoot.GetComponent<PromoOfferPriceSetter>();
			if (priceSetter != null)
			{
				priceSetter.SetPrice(lOffer);
			}

			var titleSetter = activeRoot.GetComponent<PromoOfferTitleSetter>();
			if (titleSetter != null)
			{
				titleSetter.SetTitle(lOffer);
			}
		}
	}
}
