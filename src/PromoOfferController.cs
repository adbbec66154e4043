/*
 * Chooses which promo offers to show as popups and in the shop, using the bucket whose time window
 * covers now. Buckets come from HTR2GlobalConfig and are reloaded whenever its values update. The
 * last shown popup and the consumables bought are kept in user settings, so they survive a
 * restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using FuzzNetClient.Store.Core;

public class PromoOfferController : SingletonMonoBehaviour<PromoOfferController> {

	private const String LAST_SHOWN_POPUP = "PromoOfferLastShownPopup";
	private const String PURCHASED_CONSUMABLES = "PromoOfferPurchasedConsumables";

	/// <summary>
	/// Starts as one empty bucket so CurrentBucket has an element to fall back on before config
	/// loads; the array must never be empty.
	/// </summary>
	private PromoOfferBucket[] m_Buckets = new PromoOfferBucket[] {PromoOfferBucket.Empty};
	private PromoOffer m_CurrentPopupOffer;
	private HashSet<String> m_ConsumablesPurchasedThisBucket;
	
	public PromoOffer CurrentPopupOffer {
		get {
			return m_CurrentPopupOffer;
		}
	}

	public int NumberOfCurrentOffers {
		get {
			return AllOffers.Count;
		}
	}

	/// <summary>
	/// Returns the first bucket whose end is still ahead, checking all buckets but the last, which
	/// is the fallback. Example: with buckets ending at T1 &lt; T2 plus a third, a time between T1
	/// and T2 selects the second bucket. Any time from T2 on selects the third bucket, whatever its
	/// own end time.
	/// </summary>
	private PromoOfferBucket CurrentBucket {
		get {
			for (int i = 0; i < m_Buckets.Length - 1; ++i) {
				if (DateTime.Now.Ticks < m_Buckets[i].EndTicks) {
					return m_Buckets[i];
				}
			}
			
			return m_Buckets[m_Buckets.Length - 1];
		}
	}

	private List<PromoOffer> AllOffers {
		get {
			return CurrentBucket.AllOffers;
		}
	}

	public bool HasPopupOffer {
		get {
			return FindFirstValidPopupOffer() != null;
		}
	}

	void Start () {
		HTR2GlobalConfig.Instance.OnValuesUpdated += PopulateOfferLists;
		if (HTR2GlobalConfig.Instance.IsLoaded) {
			PopulateOfferLists();
		}

		m_ConsumablesPurchasedThisBucket = new HashSet<String>();
		String lConsumablesSetting;
		if (User.Instance.GetSetting(PURCHASED_CONSUMABLES, out lConsumablesSetting)) {
			IList lConsumableList = Json.Deserialize(lConsumablesSetting) as IList;
			for (int i = 0; i < lConsumableList.Count; ++i) {
				String lOfferId = lConsumableList[i] as String;
				if (lOfferId != null) {
					m_ConsumablesPurchasedThisBucket.Add(lOfferId);
				}
			}
		}
	}

	public void OnPurchase(PromoOffer lOffer) {
		if (lOffer.StoreItem.Consumable) {
			m_ConsumablesPurchasedThisBucket.Add(lOffer.StoreItemId);
			String lJsonString = Json.Serialize(new List<String>(m_ConsumablesPurchasedThisBucket));
			User.Instance.SetSetting(PURCHASED_CONSUMABLES, lJsonString);
		}

		Dictionary<String,String> lParams = new Dictionary<String, String> ();
		lParams.Add("Item",lOffer.StoreItemId);
		MetricsManager.LogEventWithParameters("Promo Offer Purchased ", lParams);
	}

	public PromoOffer GetPromoOfferFromStoreItem(StoreItem lStoreItem) {
		for (int i = 0; i < AllOffers.Count; ++i) {
			if (AllOffers[i].StoreItem == lStoreItem) {
				return AllOffers[i];
			}
		}

		return null;
	}

	public bool HasPurchasedConsumable(PromoOffer lOffer) {
		return m_ConsumablesPurchasedThisBucket.Contains(lOffer.StoreItemId);
	}
	
	/// <summary>
	/// Moves from the current popup to the next valid one. It starts from the first valid offer if
	/// none is set or the current one is no longer in the bucket, and it stores the chosen id so
	/// PopulateOfferLists can resume from it.
	/// </summary>
	public PromoOffer GetNextPopup() {
		if (AllOffers == null) {
			UnityEngine.Debug.LogWarning("Trying to get current offer but no offers available!");
			m_CurrentPopupOffer = null;
			return m_CurrentPopupOffer;
		}

		if (m_CurrentPopupOffer == null) {
			m_CurrentPopupOffer = FindFirstValidPopupOffer();
		}
		else {
			int lCurrentIndex = AllOffers.IndexOf(m_CurrentPopupOffer);
			// If offer list has changed since current offer chosen, we may not have a valid index any more. Just go back to the beginning of list.
			if (lCurrentIndex == -1) {
				m_CurrentPopupOffer = FindFirstValidPopupOffer();
			}
			else {
				m_CurrentPopupOffer = FindNextValidPopupOffer(lCurrentIndex);
			}
		}

		if (m_CurrentPopupOffer != null) {
			User.Instance.SetSetting(LAST_SHOWN_POPUP, m_CurrentPopupOffer.StoreItemId);
		}

		return m_CurrentPopupOffer;
	}

	public IEnumerable<PromoOffer> GetShopOffers() {
		for (int i = 0; i < AllOffers.Count; ++i) {
			if (AllOffers[i].ShowInShop && AllOffers[i].IsValid()) {
				yield return AllOffers[i];
			}
		}
	}

	private PromoOffer FindFirstValidPopupOffer() {
		return FindNextValidPopupOffer(-1);
	}

	/// <summary>
	/// Searches forward from the slot after lCurrentIdx and wraps around, checking each offer once;
	/// with 4 offers and index 2 it checks 3, 0, 1, then 2. Returns null when no offer is a valid
	/// popup or the list is empty.
	/// </summary>
	private PromoOffer FindNextValidPopupOffer(int lCurrentIdx) {
		++lCurrentIdx;
		for (int i = 0; i < AllOffers.Count; ++i) {
			int lIndexToCheck = (lCurrentIdx + i) % AllOffers.Count;
			if (AllOffers[lIndexToCheck].ShowAsPopup && AllOffers[lIndexToCheck].IsValid()) {
				return AllOffers[lIndexToCheck];
			}
		}

		return null;
	}

	public TimeSpan? GetCurrentPopupOfferTimeRemaining() {
		if (m_CurrentPopupOffer != null) {
			if (!m_CurrentPopupOffer.HasTimeLimit) {
				return null;
			}
			// Clamped at zero so an expired offer reports a zero span.
			long lTimeRemaining = m_CurrentPopupOffer.EndTicks - DateTime.Now.Ticks;
			if (lTimeRemaining < 0) {
				lTimeRemaining = 0;
			}

			return new TimeSpan(lTimeRemaining);
		}

		return null;
	}
	
	/// <summary>
	/// A null config resets the buckets to one empty bucket. If the last shown id is not found in
	/// the current bucket, m_CurrentPopupOffer is kept as it is, and GetNextPopup restarts from the
	/// first valid offer.
	/// </summary>
	private void PopulateOfferLists() {
		m_Buckets = HTR2GlobalConfig.Instance.PromoOffers;
		if (m_Buckets == null) {
			m_Buckets = new PromoOfferBucket[] {PromoOfferBucket.Empty};
			return;
		}

		String lLastShownOffer;
		if (User.Instance.GetSetting(LAST_SHOWN_POPUP, out lLastShownOffer)) {
			for (int i = 0; i < AllOffers.Count; ++i) {
				if (AllOffers[i].StoreItemId == lLastShownOffer) {
					m_CurrentPopupOffer = AllOffers[i];
					break;
				}
			}
		}

	}
}
