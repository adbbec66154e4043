/*
 * Holds the promo offers for one time window, built from a server JSON response, with the window's
 * end in DateTime ticks.
 */
using System.Collections.Generic;

public class PromoOfferBucket {
	private List<PromoOffer> m_AllOffers;

	private long m_EndTicks;

	public List<PromoOffer> AllOffers {
		get {
			return m_AllOffers;
		}
	}

	public long EndTicks {
		get {
			return m_EndTicks;
		}
	}	

	private PromoOfferBucket() {
		m_AllOffers = new List<PromoOffer>();
	}

	/// <summary>
	/// EndTicks is set even for a null response. Each promoOffers entry is cast to a dictionary,
	/// and entries rejected by PromoOffer.CreateFromJson (null) are dropped.
	/// </summary>
	public static PromoOfferBucket CreateFromJson(Dictionary<string, object> lResponseJson, long lBucketStartTicks) {
		PromoOfferBucket lResult = new PromoOfferBucket();

		lResult.m_EndTicks = lBucketStartTicks + HTR2GlobalConfig.Instance.PromoBucketDurationTicks;

		if (lResponseJson == null) {
			return lResult;
		}

		var lJsonList = lResponseJson.GetValueOrDefault<List<object>>("promoOffers").SafelyToArray<object>();	

		foreach (Dictionary<string, object> lJson in lJsonList) {
			PromoOffer lOffer = PromoOffer.CreateFromJson(lJson, lBucketStartTicks);

			if (lOffer != null) {
				lResult.m_AllOffers.Add(lOffer);
			}
								
		}
				
		return lResult;
	}
	
	/// <summary>
	/// Each read builds a new bucket with no offers and EndTicks 0.
	/// </summary>
	public static PromoOfferBucket Empty {
		get {
			return new PromoOfferBucket();			
		}
		
	}
	

}
