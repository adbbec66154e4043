// Stand-in for the game server client library's store catalogue: store fronts, their items and the
// cost and reward packages of each item, as the server sends them.
namespace FuzzNetClient.Store.Core
{
	public class StoreFront : FuzzNetClientSerialisable
	{
		public string Name;
		public int StoreFrontId;
		public StoreItem[] Items;

		/// <summary>
		/// Where the library hides the packages' values in memory; see StoreCost.Encrypt.
		/// </summary>
		public void Encrypt()
		{
		}
	}

	public class ClientStoreItem : FuzzNetClientSerialisable
	{
		public string Name;
	}

	public class StoreItem : ClientStoreItem
	{
		public int ItemId;
		public string MetaTag;
		public bool Consumable;
		public bool ItemEnabled;
		public StoreCostPackage[] Costs;
		/// <summary>
		/// The costs before a discount, while IsDiscounted.
		/// </summary>
		public StoreCostPackage[] CostsAlt;
		public StoreRewardPackage[] Rewards;
		public bool IsDiscounted;
		public float DiscountValue;
	}

	/// <summary>
	/// A package's values are sent in plain fields; Encrypt is where the library would hide them in
	/// memory. The stand-in keeps them plain (the anti-cheat types hold the game's own values), so
	/// the decrypted accessors read the same fields and Encrypt has nothing to do.
	/// </summary>
	public abstract class StoreCost : FuzzNetClientSerialisable
	{
		public void Encrypt()
		{
		}
	}

	public abstract class StoreCostPackage : StoreCost
	{
	}

	public abstract class StoreRewardPackage : StoreCost
	{
	}

	/// <summary>
	/// A real-money price: the product ids of each platform's billing.
	/// </summary>
	public class InAppPurchaseCost : StoreCostPackage
	{
		public string GooglePlay;
		public string iOS;
		public string Amazon;
		public bool IsNonConsumable;

		public string decryptedGooglePlay
		{
			get { return GooglePlay; }
		}

		public string decryptediOS
		{
			get { return iOS; }
		}

		public string decryptedAmazon
		{
			get { return Amazon; }
		}
	}

	public class GetStoreFrontsResponse : FuzzNetClientSerialisable
	{
		public StoreFront[] StoreFronts;
	}
}

namespace FuzzNetClient.Store.Cache
{
	/// <summary>
	/// Asks for the revision of the server's store catalogue.
	/// </summary>
	public class GetStoreDataVersion : FuzzNetRequest
	{
	}

	public class GetStoreDataVersionResponse : FuzzNetClientSerialisable
	{
		public int RevisionNumber;
		/// <summary>
		/// The lowest bundled catalogue version that can read this revision.
		/// </summary>
		public int CriticalVersion;
	}

	/// <summary>
	/// Asks for the server's store fronts (answered with a Store.Core.GetStoreFrontsResponse).
	/// </summary>
	public class GetStoreFronts : FuzzNetRequest
	{
	}
}
