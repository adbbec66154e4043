/*
 * Shows only the view that matches the offer's content type and sets it up after activating it;
 * all three views are hidden first, so an unknown type shows none. OnHideMenu is forwarded to the
 * combination view whichever view was shown.
 */
using UnityEngine;

public class PromoPopupContentController : MonoBehaviour
{
	[SerializeField]
	private RandomBundle m_RandomBundle;
	[SerializeField]
	private CombinationOffer m_Combination;
	[SerializeField]
	private SingleItemOffer m_SingleItem;

	public void Setup(PromoOffer lOffer)
	{
		m_RandomBundle.gameObject.SetActive(false);
		m_Combination.gameObject.SetActive(false);
		m_SingleItem.gameObject.SetActive(false);

		switch (lOffer.OfferContentType)
		{
			case PromoOffer.ContentType.RandomBundle:
				m_RandomBundle.gameObject.SetActive(true);
				m_RandomBundle.Setup(lOffer);
				
				break;

			case PromoOffer.ContentType.SingleItem:
				m_SingleItem.gameObject.SetActive(true);
				m_SingleItem.Setup(lOffer);

				break;

			case PromoOffer.ContentType.Combination:
				m_Combination.gameObject.SetActive(true);
				m_Combination.Setup(lOffer);

				break;
		}
	}

	public void OnHideMenu()
	{
		m_Combination.HideRonaldo();
	}
}
