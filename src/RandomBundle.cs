/*
 * Lays out a random-bundle offer as a grid of PromoTile instances, one per reward, and sets up the
 * price footer. When outfit collation is on, shirt and boots rewards sharing an item ref are
 * merged into one outfit tile. The grid keeps its designed layout for exactly three tiles and
 * switches to two per line with fixed cells otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class RandomBundle : MonoBehaviour
{
	/// <summary>
	/// A tile is either a single package or a shirt and boots pair; GenericPackage falls back to
	/// the shirt, then the boots, so a half outfit still renders as an ordinary item tile.
	/// </summary>
	private struct PromoTileData
	{
		private StoreRewardPackage m_GenericPackage;
		public ItemReferenceReward ShirtPackage;
		public ItemReferenceReward BootsPackage;

		public PromoTileData(StoreRewardPackage lGenericPackage)
		{
			m_GenericPackage = lGenericPackage;
			ShirtPackage = null;
			BootsPackage = null;
		}

		public StoreRewardPackage GenericPackage
		{
			get { return m_GenericPackage ?? ShirtPackage ?? BootsPackage; }
		}

		public bool IsFullOutfit
		{
			get { return ShirtPackage != null && BootsPackage != null; }
		}
	}

	[Header("Items")]
	[SerializeField]
	private UIGridPlus m_ItemGrid;

	[SerializeField]
	private GameObject m_ItemPefab;

	[SerializeField]
	private PromoOfferFooter m_Footer;

	private float m_OffsetHorizontal;
	private float m_OffsetVertical;
	private int m_MaxPerLine;
	private float m_CellWidth;
	private float m_CellHeight;

	[SerializeField]
	private bool m_CollateFullOutfits = true;
	private List<PromoTileData> m_Rewards = new List<PromoTileData>();

	/// <summary>
	/// Caches the grid's designed layout so PopulateGrid can restore it after overriding it.
	/// </summary>
	private void Awake()
	{
		m_OffsetHorizontal = m_ItemGrid.OffsetHorizontal;
		m_OffsetVertical = m_ItemGrid.OffsetVertical;
		m_MaxPerLine = m_ItemGrid.maxPerLine;
		m_CellWidth = m_ItemGrid.cellWidth;
		m_CellHeight = m_ItemGrid.cellHeight;
	}

	public void Setup(PromoOffer lOffer)
	{
		PopulateGrid(lOffer);
		m_Footer.Setup(lOffer);
	}

	private void PopulateRewardsData(StoreItem lPromoItem, bool lCollateFullOutfits)
	{
		m_Rewards.Clear();
		if (lPromoItem == null || lPromoItem.Rewards == null)
		{
			return;
		}

		if (!lCollateFullOutfits)
		{
			for (int rewardIdx = 0; rewardIdx < lPromoItem.Rewards.Length; ++rewardIdx)
			{
				m_Rewards.Add(new PromoTileData(lPromoItem.Rewards[rewardIdx]));
			}
		}
		else
		{
			// Created only when the first gear or boots reward appears; maps an item ref to its
			// tile's index in m_Rewards.
			Dictionary<string, int> tileDataMap = null;
			for (int rewardIdx = 0; rewardIdx < lPromoItem.Rewards.Length; ++rewardIdx)
			{
				var itemRef = lPromoItem.Rewards[rewardIdx] as ItemReferenceReward;
				if (itemRef != null && (itemRef.decryptedStoreRef == "Gear" || itemRef.decryptedStoreRef == "Boots"))
				{
					if (tileDataMap == null)
					{
						tileDataMap = new Dictionary<string, int>();
					}

					// Find or create the data
					int tileDataIdx;
					// Example: rewards [coins, Gear A, Boots A, Boots B] give tiles [coins, outfit
					// A, boots B]; the first of a pair reserves the slot where it appears, and a
					// second Gear with the same ref replaces the shirt.
					if (!tileDataMap.TryGetValue( itemRef.decryptedItemRef, out tileDataIdx))
					{
						tileDataIdx = m_Rewards.Count;
						tileDataMap[itemRef.decryptedItemRef] = tileDataIdx;
						// Add blank data to be filled in later
						m_Rewards.Add(new PromoTileData());
					}

					// Set data
					var tileData = m_Rewards[tileDataIdx];
					if (itemRef.decryptedStoreRef == "Gear")
					{
						tileData.ShirtPackage = itemRef;
					}
					else
					{
						tileData.BootsPackage = itemRef;
					}

					m_Rewards[tileDataIdx] = tileData;
				}
				else
				{
					m_Rewards.Add(new PromoTileData(lPromoItem.Rewards[rewardIdx]));
				}
			}
		}
	}

	private void PopulateGrid(PromoOffer lOffer)
	{
		Generic.DestroyChildren(m_ItemGrid.transform);

		// The offer's own setting wins when it is not null; otherwise the serialized default is
		// used.
		bool collateFullOutfits = lOffer.CollateRandomBundleOutfits ?? m_CollateFullOutfits;

		PopulateRewardsData(lOffer.StoreItem, collateFullOutfits);

		GameObject newTile = null;
		PromoTile tileComponent = null;
		for (int rewardIdx = 0; rewardIdx < m_Rewards.Count; ++rewardIdx)
		{
			newTile = NGUITools.AddChild(m_ItemGrid.gameObject, m_ItemPefab);
			tileComponent = newTile.GetComponent<PromoTile>();

			if (m_Rewards[rewardIdx].IsFullOutfit)
			{
				tileComponent.InitOutfit(m_Rewards[rewardIdx].ShirtPackage, m_Rewards[rewardIdx].BootsPackage);
			}
			else
			{
				tileComponent.Init(m_Rewards[rewardIdx].GenericPackage);
			}
		}

		// Both branches overwrite every layout setting, so nothing carries over from a previous
		// offer.
		if (m_ItemGrid.transform.childCount == 3)
		{
			m_ItemGrid.OffsetHorizontal = m_OffsetHorizontal;
			m_ItemGrid.OffsetVertical = m_OffsetVertical;
			m_ItemGrid.maxPerLine = m_MaxPerLine;
			m_ItemGrid.cellWidth = m_CellWidth;
			m_ItemGrid.cellHeight = m_CellHeight;
		}
		else
		{
			m_ItemGrid.OffsetHorizontal = 0f;
			m_ItemGrid.OffsetVertical = 0f;
			// Force 2 items per line
			m_ItemGrid.maxPerLine = 2;
			// Also need to overwrite cell dimensions to get them to wrap nicely
			m_ItemGrid.cellWidth = 180f;
			m_ItemGrid.cellHeight = 170f;
		}
		m_ItemGrid.Reposition();
	}
}
