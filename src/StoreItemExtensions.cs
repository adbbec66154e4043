using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StoreItemExtensions
{
	/// <summary>
	/// Looks up the icon name that GetSpriteName derives and returns the sprite to use in its
	/// place. Names with no entry pass through unchanged. Two keys can share a target: Icon_Rocket
	/// reuses the BoostStart graphic.
	/// </summary>
	private static Dictionary<string, string> m_IconMapping;

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so a duplicate entry here would make the type
	/// initializer fail and leave every member of this class unusable.
	/// </summary>
	static StoreItemExtensions()
	{
		Dictionary<string, string> lMapping = new Dictionary<string, string>();
		lMapping.Add("Icon_DoubleCoins", "Icon_Graphic_DoubleCoins");
		lMapping.Add("Icon_StarterPack", "Icon_Graphic_StarterPack");
		lMapping.Add("Icon_CelebrityPack", "Icon_Graphic_CelebrityPack");
		lMapping.Add("Icon_StarPack", "Icon_Graphic_StarPack");
		lMapping.Add("Icon_SuperstarPack", "Icon_Graphic_SuperstarPack");
		lMapping.Add("Icon_SuperstarSkaterPack", "Icon_Graphic_SuperstarSkaterPack");
		lMapping.Add("Icon_ScoreBoost", "Icon_Graphic_ScoreBoost");
		lMapping.Add("Icon_Skateboard", "Icon_Graphic_Skateboard");
		lMapping.Add("Icon_BoostStart", "Icon_Graphic_BoostStart");
		lMapping.Add("Icon_MysteryBox", "Icon_Graphic_MysteryBox");
		lMapping.Add("Icon_Rocket", "Icon_Graphic_BoostStart");
		lMapping.Add("Icon_Magnet", "Icon_Graphic_Magnet");
		lMapping.Add("Icon_ScoreMultiplier", "Icon_Graphic_ScoreMultiplier");
		lMapping.Add("Icon_CoinMultiplier", "Icon_Graphic_CoinMultiplier");
		lMapping.Add("Icon_CoinBag", "Icon_Graphic_CoinBag");
		lMapping.Add("Icon_DoubleJump", "Icon_Graphic_DoubleJump");
		lMapping.Add("Icon_Invincibility", "Icon_Graphic_Invincibility");
		lMapping.Add("Icon_coinsconvert1", "Icon_coinspack1");
		lMapping.Add("Icon_coinsconvert2", "Icon_coinspack2");
		lMapping.Add("Icon_coinsconvert3", "Icon_coinspack3");
		lMapping.Add("Icon_coinsconvert4", "Icon_coinspack4");
		lMapping.Add("Icon_coinsconvert5", "Icon_coinspack5");
		m_IconMapping = lMapping;
	}

	/// <summary>
	/// An item with no rewards, or a call with a null or empty character, counts as a match.
	/// Otherwise the result is true only if some ObjectTagRewardPackage tag equals pCharacter
	/// exactly.
	/// </summary>
	public static bool CheckCharacter(this StoreItem pStoreItem, string pCharacter)
	{
		if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0 || string.IsNullOrEmpty(pCharacter))
		{
			return true;
		}
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			object lReward = pStoreItem.Rewards[i];
			if (lReward is ObjectTagRewardPackage && ((ObjectTagRewardPackage)lReward).decryptedTag == pCharacter)
			{
				return true;
			}
		}
		return false;
	}

	public static string[] GetCharacters(this StoreItem pStoreItem)
	{
		List<string> lCharacters = new List<string>();
		pStoreItem.GetCharacters(ref lCharacters);
		return lCharacters.ToArray();
	}

	/// <summary>
	/// Results are appended to the caller's list, and the Contains check keeps each tag once, so
	/// several items can be gathered into one list. Rewards that reference another store item are
	/// followed recursively, so characters granted indirectly are included too.
	/// </summary>
	public static void GetCharacters(this StoreItem pStoreItem, ref List<string> characters)
	{
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			ObjectTagRewardPackage tagReward = (object)pStoreItem.Rewards[i] as ObjectTagRewardPackage;
			if (tagReward != null)
			{
				string tag = tagReward.decryptedTag;
				if (SingletonMonoBehaviour<CharacterManager>.Instance.IsValidCharacter(tag))
				{
					if (!characters.Contains(tag))
					{
						characters.Add(tag);
					}
				}
			}
			// The reference check runs independently of the tag check above, so each reward is
			// tested against both types.
			ItemReferenceReward referenceReward = (object)pStoreItem.Rewards[i] as ItemReferenceReward;
			if (referenceReward == null)
			{
				continue;
			}
			StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference(referenceReward);
			if (item != null)
			{
				item.GetCharacters(ref characters);
			}
		}
	}

	/// <summary>
	/// The list is shuffled before the scan, so the first enabled character that passes the lock
	/// check is a random pick. The method returns null when nothing qualifies, including when the
	/// item grants no characters.
	/// </summary>
	public static string GetRandomCharacter(this StoreItem pStoreItem, bool pIncludeLocked)
	{
		List<string> list = new List<string>();
		pStoreItem.GetCharacters(ref list);
		Random_Shuffle.Shuffle<string>(list);
		for (int i = 0; i < list.Count; i++)
		{
			if (!SingletonMonoBehaviour<CharacterManager>.Instance.IsCharacterEnabled(list[i]))
			{
				continue;
			}
			if (!pIncludeLocked && !SingletonMonoBehaviour<CharacterManager>.Instance.IsCharacterUnlocked(list[i]))
			{
				continue;
			}
			return list[i];
		}
		return null;
	}

	/// <summary>
	/// Only tags Low, Medium and High decide the result; other tags are skipped and the scan
	/// continues. For example, rewards [tag "Hero", tag "High"] on a MEDIUM device: "Hero" is
	/// skipped, then "High" returns false. With no such tag the item passes.
	/// </summary>
	public static bool CheckPerformance(this StoreItem pStoreItem)
	{
		if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0)
		{
			return true;
		}
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			object lReward = pStoreItem.Rewards[i];
			if (!(lReward is ObjectTagRewardPackage))
			{
				continue;
			}
			PerformanceDetector.PerformanceLevel level = SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel;
			switch (((ObjectTagRewardPackage)lReward).decryptedTag)
			{
			case "Low":
				return level >= PerformanceDetector.PerformanceLevel.MEDIUM;
			case "Medium":
				return level >= PerformanceDetector.PerformanceLevel.MEDIUM;
			case "High":
				return level == PerformanceDetector.PerformanceLevel.HIGH;
			}
		}
		return true;
	}

	/// <summary>
	/// Unlike GetCharacters, this checks direct tag rewards only and does not follow item
	/// references.
	/// </summary>
	public static bool HasKnownCharacters(this StoreItem pStoreItem)
	{
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			ObjectTagRewardPackage tagReward = (object)pStoreItem.Rewards[i] as ObjectTagRewardPackage;
			if (tagReward != null && SingletonMonoBehaviour<CharacterManager>.Instance.IsValidCharacter(tagReward.decryptedTag))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The cast throws InvalidCastException for StoreItem instances that are not ClientStoreItem;
	/// the name-based methods below share this requirement.
	/// </summary>
	public static string GetGenericItemSpriteName(this StoreItem pStoreItem)
	{
		return "Icon_" + ((ClientStoreItem)pStoreItem).Name;
	}

	public static string GetClothingItemTexturePath(this StoreItem pStoreItem, string pCharacterName)
	{
		return string.Format("Characters/{0}/Thumbnails/{1}", pCharacterName, ((ClientStoreItem)pStoreItem).Name);
	}

	public static string GetLocaleId(this StoreItem pStoreItem)
	{
		string name = ((ClientStoreItem)pStoreItem).Name;
		return GetLocalisedId(name);
	}

	/// <summary>
	/// Strips everything from the last underscore, so "Hat_Red_2" gives "Hat_Red". Names starting
	/// with "Skateboard", and names without an underscore, are returned whole.
	/// </summary>
	public static string GetLocalisedId(string lStoreItemName)
	{
		if (lStoreItemName.StartsWith("Skateboard"))
		{
			return lStoreItemName;
		}
		int separatorIndex = lStoreItemName.LastIndexOf("_");
		if (separatorIndex < 0)
		{
			return lStoreItemName;
		}
		return lStoreItemName.Substring(0, separatorIndex);
	}

	/// <summary>
	/// Non-IAP names containing an underscore keep only the part before the first underscore. For
	/// example, "Magnet_3" becomes "Icon_Magnet", and the mapping then gives "Icon_Graphic_Magnet".
	/// Items whose first cost is an InAppPurchaseCost keep their full name. The mapping is applied
	/// last, to every branch.
	/// </summary>
	public static string GetSpriteName(this StoreItem lStoreItem)
	{
		string result = string.Empty;
		string name = ((ClientStoreItem)lStoreItem).Name;
		if (name.Equals("IAP_FreeChinaCoins"))
		{
			result = "Icon_" + "coinspack1";
		}
		else
		{
			bool isInAppPurchase = lStoreItem.Costs != null && lStoreItem.Costs.Length > 0 && (object)lStoreItem.Costs[0] is InAppPurchaseCost;
			if (!isInAppPurchase && name.Contains("_"))
			{
				result = "Icon_" + name.Split(new char[] { '_' })[0];
			}
			else
			{
				result = "Icon_" + name;
			}
		}
		if (m_IconMapping.ContainsKey(result))
		{
			result = m_IconMapping[result];
		}
		return result;
	}

	/// <summary>
	/// Combination offers take the icon of the first Gear, Boots or Shins reference, falling back
	/// to the pack icon. SingleItem offers inspect only Rewards[0], by type. Any other first
	/// reward, or any other content type, falls back to the store item's own sprite name.
	/// </summary>
	public static string GetSpriteName(this PromoOffer lPromoOffer)
	{
		string result;
		switch (lPromoOffer.OfferContentType)
		{
		case PromoOffer.ContentType.Combination:
			foreach (StoreRewardPackage reward in lPromoOffer.StoreItem.Rewards)
			{
				result = ItemIconName((object)reward as ItemReferenceReward);
				if (result != null)
				{
					return result;
				}
			}
			return "Icon_" + "iappack1";
		case PromoOffer.ContentType.RandomBundle:
			return "Icon_" + "iappack1";
		case PromoOffer.ContentType.SingleItem:
			if ((object)lPromoOffer.StoreItem.Rewards[0] is CoinRewardPackage)
			{
				return "Icon_" + "coinspack5";
			}
			if ((object)lPromoOffer.StoreItem.Rewards[0] is GemRewardPackage)
			{
				return "Icon_" + "gemspack5";
			}
			if ((object)lPromoOffer.StoreItem.Rewards[0] is BoostStartRewardPackage)
			{
				return "Icon_" + "Graphic_BoostStart";
			}
			if ((object)lPromoOffer.StoreItem.Rewards[0] is ScoreMultiplierBooster)
			{
				return "Icon_" + "Graphic_ScoreBoost";
			}
			result = ItemIconName((object)lPromoOffer.StoreItem.Rewards[0] as ItemReferenceReward);
			if (result != null)
			{
				return result;
			}
			break;
		}
		return lPromoOffer.StoreItem.GetSpriteName();
	}

	/// <summary>
	/// Returns null for a null reward or an unlisted store reference, which lets callers move on to
	/// their next rule.
	/// </summary>
	private static string ItemIconName(ItemReferenceReward lReward)
	{
		if (lReward == null)
		{
			return null;
		}
		if (lReward.decryptedStoreRef == "Gear" || lReward.decryptedStoreRef == "Boots")
		{
			return "OutfitsIcon";
		}
		if (lReward.decryptedStoreRef == "Shins")
		{
			return "shinpad_icon";
		}
		return null;
	}
}

/// <summary>
/// Caches the sibling UITable lazily on the first Update; RequireComponent makes Unity add a
/// UITable when this component is added in the editor.
/// </summary>
[RequireComponent(typeof(UITable))]
public class TableRefresher : MonoBehaviour
{
	private UITable m_Table;

	private void Update()
	{
		if (m_Table == null)
		{
			m_Table = base.GetComponent<UITable>();
		}
		// Set on every frame, so the table keeps laying out its children continuously for as long
		// as this component is enabled.
		m_Table.repositionNow = true;
	}
}
