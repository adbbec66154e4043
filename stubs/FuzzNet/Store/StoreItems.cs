// Stand-in for the game server client library's cost and reward packages of this game (coins,
// gems, tokens, goals, levels, Facebook, upgrades, tags, item references, boosts).
using FuzzNetClient.Store.Core;

namespace FuzzNetClient.HugoTrollRace2.StoreItems
{
	public class CoinPackage : StoreCostPackage
	{
		public int Coins;

		public int decryptedCoins
		{
			get { return Coins; }
			set { Coins = value; }
		}
	}

	public class GemPackage : StoreCostPackage
	{
		public int Gems;

		public int decryptedGems
		{
			get { return Gems; }
			set { Gems = value; }
		}
	}

	/// <summary>
	/// A price in weekly hunt tokens.
	/// </summary>
	public class TokenPackage : StoreCostPackage
	{
		public int Tokens;

		public int decryptedTokens
		{
			get { return Tokens; }
		}
	}

	public class CoinRewardPackage : StoreRewardPackage
	{
		public int Coins;

		public int decryptedCoins
		{
			get { return Coins; }
		}
	}

	public class GemRewardPackage : StoreRewardPackage
	{
		public int Gems;

		public int decryptedGems
		{
			get { return Gems; }
		}
	}

	public class BoostStartRewardPackage : StoreRewardPackage
	{
		public int Count;

		public int decryptedCount
		{
			get { return Count; }
		}
	}

	public class ScoreMultiplierBooster : StoreRewardPackage
	{
		public int Count;

		public int decryptedCount
		{
			get { return Count; }
		}
	}

	/// <summary>
	/// The level an upgrade item raises its upgrade to.
	/// </summary>
	public class GenericUpgrade : StoreRewardPackage
	{
		public int Level;

		public int decryptedLevel
		{
			get { return Level; }
		}
	}

	/// <summary>
	/// A tag the game reads (a character name, "Gift", "Hidden", a performance level...).
	/// </summary>
	public class ObjectTagRewardPackage : StoreRewardPackage
	{
		public string Tag;

		public string decryptedTag
		{
			get { return Tag; }
		}
	}

	/// <summary>
	/// Grants the item ItemRef of the store front StoreRef.
	/// </summary>
	public class ItemReferenceReward : StoreRewardPackage
	{
		public string StoreRef;
		public string ItemRef;

		public string decryptedStoreRef
		{
			get { return StoreRef; }
			set { StoreRef = value; }
		}

		public string decryptedItemRef
		{
			get { return ItemRef; }
			set { ItemRef = value; }
		}
	}
}

namespace FuzzNetClient.Welrovio.StoreItems
{
	/// <summary>
	/// Unlocked by connecting to Facebook rather than paid.
	/// </summary>
	public class FacebookPackage : StoreCostPackage
	{
	}

	/// <summary>
	/// Unlocked by reaching a player level.
	/// </summary>
	public class MinLevelPackage : StoreCostPackage
	{
		public int MinLevel;
	}

	/// <summary>
	/// Unlocked by scoring a number of goals in total.
	/// </summary>
	public class ScorePackage : StoreCostPackage
	{
		public int Score;

		public int decryptedScore
		{
			get { return Score; }
		}
	}
}
