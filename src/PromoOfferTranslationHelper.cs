/*
 * Static helpers that turn a promo offer into a localized title: bundles by a digit in the store
 * item id, combinations by the kinds of item rewards they hold, and single items by the type of
 * their first reward.
 */
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public static class PromoOfferTranslationHelper
{
	public static string RandomBundleTitle(PromoOffer lOffer)
	{
		int index = 0;
		// Example: an id "Store_Pack3..." lowers to "store_pack3...", whose character at index 10
		// is '3', giving SuperBoostPack; '4' gives GloryPack, and any other digit, a non-digit, or
		// a shorter or differently prefixed id gives BoostPack.
		string idLower = lOffer.StoreItemId.ToLower();
		if (idLower.StartsWith("store_pack") && idLower.Length >= 11)
		{
			string indexStr = idLower[10].ToString();
			if (!int.TryParse(indexStr, out index))
			{
				index = 0;
			}
		}

		switch (index)
		{
			case 3:
				return LocalisationManager.Instance.GetLocalisation("SuperBoostPack");

			case 4:
				return LocalisationManager.Instance.GetLocalisation("GloryPack");
		}
		return LocalisationManager.Instance.GetLocalisation("BoostPack");
	}

	public static string CombinationTitle(PromoOffer lOffer)
	{
		// Holds the last item reference reward seen, so with no shinpads or outfit reward the
		// title is that item's name, or the generic Offer text when there is none.
		ItemReferenceReward itemReward = null;
		foreach (StoreRewardPackage package in lOffer.StoreItem.Rewards)
		{
			var itemRef = package as ItemReferenceReward;
			if (itemRef != null)
			{
				itemReward = itemRef;
				var comboType = CombinationOffer.IndividualItemType(itemRef);
				// if not an individual item, check next item tyoe
				if (comboType == CombinationOffer.ComboType.Unknown || comboType == CombinationOffer.ComboType.Error)
				{
					continue;
				}
				// otherwise, either useable individually e.g. a pair of boots
				// or useable paired, e.g. a shirt
				switch (comboType)
				{
					case CombinationOffer.ComboType.Shinpads:
						return StoreManager.GetItemRewardTranslatedName(itemRef);
					case CombinationOffer.ComboType.Outfit:
						return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FullOutfit);
				}
			}
		}
		return itemReward == null ? LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Offer) : StoreManager.GetItemRewardTranslatedName(itemReward);
	}

	public static string SingleItemTitle(PromoOffer lOffer)
	{
		// Only the first reward decides the title, so the store item needs at least one reward.
		if (lOffer.StoreItem.Rewards[0] is CoinRewardPackage)
		{
			return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CoinBoost);
		}
		if (lOffer.StoreItem.Rewards[0] is GemRewardPackage)
		{
			return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.TicketBoost);
		}
		if (lOffer.StoreItem.Rewards[0] is BoostStartRewardPackage)
		{
			return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MysteryBox_StartBoosts);
		}
		if (lOffer.StoreItem.Rewards[0] is ScoreMultiplierBooster)
		{
			return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MysteryBox_ScoreBoosts);
		}
		var itemRef = lOffer.StoreItem.Rewards[0] as ItemReferenceReward;
		if (itemRef != null)
		{
			// A "Shins" store ref gets its own localized title instead of the item's name.
			if (itemRef.decryptedStoreRef == "Shins")
			{
				return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SHINPAAAAADS);
			}
			return StoreManager.GetItemRewardTranslatedName(itemRef);
		}
		return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Offer);
	}
}
