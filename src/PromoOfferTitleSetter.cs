/*
 * Sets the title label by the offer's content type through the matching
 * PromoOfferTranslationHelper method; any other content type leaves the label's current text
 * unchanged.
 */
using UnityEngine;

public class PromoOfferTitleSetter : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Title;

	public void SetTitle(PromoOffer lOffer)
	{
		switch (lOffer.OfferContentType)
		{
		case PromoOffer.ContentType.SingleItem:
			m_Title.text = PromoOfferTranslationHelper.SingleItemTitle(lOffer);
			break;
		case PromoOffer.ContentType.RandomBundle:
			m_Title.text = PromoOfferTranslationHelper.RandomBundleTitle(lOffer);
			break;
		case PromoOffer.ContentType.Combination:
			m_Title.text = PromoOfferTranslationHelper.CombinationTitle(lOffer);
			break;
		}
	}
}
