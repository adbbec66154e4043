using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;

/// <summary>
/// The part of the store that hands over what a bought item holds: coins, gems, boosts, upgrade
/// levels, referenced items and shootout kicks.
/// </summary>
internal partial class StoreManager
{
	private const string SHOOTOUT_STORE_FRONT = "ShootoutPacks";

	private InAppPurchaseManager.PurchaseSuccessDelegate m_PendingSuccessDelegate;
	private InAppPurchaseManager.PurchaseAlreadyOwnedDelegate m_PendingRestoreDelegate;

	/// <summary>
	/// Grants each reward package of an item bought from the named store front.
	/// </summary>
	public void RewardDispatch(string lStoreFront, StoreItem lStoreItem)
	{
		if (lStoreItem == null || lStoreItem.Rewards == null)
		{
			return;
		}

		User lUser = SingletonMonoBehaviour<User>.Instance;
		for (int i = 0; i < lStoreItem.Rewards.Length; i++)
		{
			StoreRewardPackage lReward = lStoreItem.Rewards[i];
			if (lReward is CoinRewardPackage)
			{
				lUser.IncrementSetting(User.UserKeys.Currency_Coins, (lReward as CoinRewardPackage).decryptedCoins);
			}
			else if (lReward is GemRewardPackage)
			{
				lUser.IncrementSetting(User.UserKeys.Currency_Gems, (lReward as GemRewardPackage).decryptedGems);
			}
			else if (lReward is BoostStartRewardPackage)
			{
				lUser.IncrementSetting("Boost_BoostStart", (lReward as BoostStartRewardPackage).decryptedCount);
			}
			else if (lReward is ScoreMultiplierBooster)
			{
				lUser.IncrementSetting("Boost_ScoreBoost", (lReward as ScoreMultiplierBooster).decryptedCount);
			}
			else if (lReward is GenericUpgrade)
			{
				// Upgrade items are named after their pickup; User.GetPickupUpgradeLevel reads this key.
				lUser.SetSetting(string.Format("Upgrade_{0}", lStoreItem.Name), (lReward as GenericUpgrade).decryptedLevel);
			}
			else if (lReward is ItemReferenceReward)
			{
				StoreItem lReferenced = FindItemFromReference(lReward as ItemReferenceReward);
				if (lReferenced != null)
				{
					MarkAsPurchased(lReferenced);
				}
			}
		}

		// Each shootout pack bought is one paid shootout, spent by DailyShootoutPurchase.PlayAgain.
		if (lStoreFront == SHOOTOUT_STORE_FRONT)
		{
			lUser.IncrementSetting("DailyShootoutKicks", 1);
		}
	}

	/// <summary>
	/// Grants an item paid for with real money, once the billing platform has confirmed it.
	/// </summary>
	public void ApplyInAppPurchase(StoreItem lStoreItem)
	{
		if (!lStoreItem.Consumable)
		{
			MarkAsPurchased(lStoreItem);
		}

		FuzzNetClient.Store.Core.StoreFront lStoreFront = FindStoreFront(lStoreItem.ItemId);
		RewardDispatch(lStoreFront != null ? lStoreFront.Name : null, lStoreItem);

		// Re-reads ownership, so buying double coins turns the doubling on at once.
		InitStore(null);
	}
}
