/*
 * Shows one of three graphics sized by the offer's exclusivity: small for Basic, medium for
 * Special and large for Premium. All three are hidden first, so any other exclusivity value leaves
 * none visible.
 */
using UnityEngine;

public class SingleItemMainGraphic : MonoBehaviour
{
	[SerializeField] GameObject m_SmallGraphic;

	[SerializeField] GameObject m_MediumGraphic;

	[SerializeField] GameObject m_LargeGraphic;

	public void Setup(PromoOffer lOffer)
	{
		m_SmallGraphic.SetActive(false);
		m_MediumGraphic.SetActive(false);
		m_LargeGraphic.SetActive(false);

		switch (lOffer.OfferExclusivity)
		{
		case PromoOffer.Exclusivity.Basic:
			m_SmallGraphic.SetActive(true);
			break;
		case PromoOffer.Exclusivity.Special:
			m_MediumGraphic.SetActive(true);
			break;
		case PromoOffer.Exclusivity.Premium:
			m_LargeGraphic.SetActive(true);
			break;
		}
	}
}
