/*
 * Holds four weighted prize tables, draws a random prize from one, credits the player for it, and
 * also handles the daily gem video reward and the reward box config. Start rescales each table so
 * rarity weights, and the prize weights inside each rarity, sum to one. GenerateRandomPrize then
 * picks a rarity with SelectCategory and a prize inside it by a running sum, and
 * RewardPlayerForPrize turns that prize into coins, gems, boosts or tokens. UpdateRewardBox
 * rebuilds the Mini table from JSON held in user settings or a bundled resource. It also sets the
 * enabled flag and view cap that CanDisplayMysteryBoxReward checks against the stored view count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utils;

using FuzzNetClient.HugoTrollRace2.MysteryBox;
using MiniJSON;

public class MysteryBoxManager : SingletonMonoBehaviour<MysteryBoxManager>{
	
	/// <summary>
	/// Selects which of the four distribution fields GetPrizesFromEnum returns.
	/// </summary>
	public enum EMysteryBoxType
	{
		Standard,
		Mini,
		Super,
		Gift
	}

	/// <summary>
	/// Table for Standard draws, which is also GenerateRandomPrize's default.
	/// </summary>
	public MysteryBoxPrizeDistribution mysteryBoxPrizes = new MysteryBoxPrizeDistribution();

	/// <summary>
	/// Mini table: UpdateRewardBox clears it and replaces its rarities with a single rarity built
	/// from the reward box JSON.
	/// </summary>
	public MysteryBoxPrizeDistribution mysteryBoxLite = new MysteryBoxPrizeDistribution();
	public MysteryBoxPrizeDistribution superMysteryBox = new MysteryBoxPrizeDistribution();
	public MysteryBoxPrizeDistribution giftMysteryBox = new MysteryBoxPrizeDistribution();

	/// <summary>
	/// Written only by UpdateRewardBox from the decoded config, so CanDisplayMysteryBoxReward
	/// returns false until that config has been read with IsEnabled set.
	/// </summary>
	bool RewardBoxEnabled = false;
	/// <summary>
	/// View cap from the config's MaxAdViews, compared with the stored RewardBoxViews count.
	/// </summary>
	public int RewardBoxMax
	{
		set;
		get;
	}



	/// <summary>
	/// Rescales every table once, because the prize draw compares a uniform value in [0,1] against
	/// weights that must add up to one.
	/// </summary>
	public void Start()
	{
		NormaliseProbabilities(mysteryBoxPrizes);
		NormaliseProbabilities(mysteryBoxLite);
		NormaliseProbabilities(superMysteryBox);
		NormaliseProbabilities(giftMysteryBox);

	}

	/// <summary>
	/// Returns null for any value outside the four named members.
	/// </summary>
	MysteryBoxPrizeDistribution GetPrizesFromEnum(EMysteryBoxType type)
	{
		switch (type)
		{
			case EMysteryBoxType.Standard:		return this.mysteryBoxPrizes;
			case EMysteryBoxType.Mini:			return this.mysteryBoxLite;
			case EMysteryBoxType.Super:			return this.superMysteryBox;
			case EMysteryBoxType.Gift:			return this.giftMysteryBox;
			default: return null;
		}
	}

	/// <summary>
	/// Rescales in place. Each non-null rarity's prizes are divided by their own sum, then the
	/// rarity weights are divided by their total; null rarities are skipped in both passes.
	/// Example: rarity weights 2 and 6 become 0.25 and 0.75, and prizes 1, 1, 2 become 0.25, 0.25,
	/// 0.5. A rarity whose prizes sum to zero is divided by zero, which gives NaN or infinity.
	/// </summary>
	public void NormaliseProbabilities(MysteryBoxPrizeDistribution prizes)
	{
		float probabilitySum = 0;
		for(int i = 0; i < prizes.m_rarities.Count; i++)
		{
			float rarityProbabilitySum = 0;
			if (prizes.m_rarities[i] != null){
				probabilitySum += prizes.m_rarities[i].probability;

				for(int j = 0; j < prizes.m_rarities[i].prizes.Count; j++)
				{
					rarityProbabilitySum += prizes.m_rarities[i].prizes[j].probability;
				}
					
				// Exact float comparison, so the rescale is skipped only when the sum is exactly
				// one; rescaling an already-normalised list changes nothing that matters.
				if(rarityProbabilitySum != 1)
				{
					for(int j = 0; j < prizes.m_rarities[i].prizes.Count; j++)
					{
						prizes.m_rarities[i].prizes[j].probability /= rarityProbabilitySum;
					}
				}
			}
		}

		if(probabilitySum != 1) 
		{			
			for(int i = 0; i < prizes.m_rarities.Count; i++)
			{
				if (prizes.m_rarities[i] != null)
					prizes.m_rarities[i].probability /= probabilitySum;
			}			
		}
	}
	
	/// <summary>
	/// Picks a rarity, then walks its prizes adding up weights until the uniform draw falls inside
	/// one. Example: weights 0.2, 0.5, 0.3 and a draw of 0.6 skip the first (0.6 &gt; 0.2) and land
	/// on the second (0.6 &lt;= 0.7). The returned object is the table's own prize entry with
	/// quantityAwarded written onto it, so the next draw of the same prize overwrites that value.
	/// Returns null if the running sum never reaches the draw.
	/// </summary>
	public MysteryBoxPrizeDistribution.MysteryBoxPrize GenerateRandomPrize(EMysteryBoxType type = EMysteryBoxType.Standard)
	{
		MysteryBoxPrizeDistribution prizes = GetPrizesFromEnum(type);


		int indexCat = SelectCategory(prizes);
		// The current character's token count is read once per call and is used to refuse token
		// prizes when it is already at MaxTokens.
		int currentCharacterTokens = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Tokens_{0}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), out currentCharacterTokens);

		float probability = UnityEngine.Random.value;
		float checkSum = 0;
		for(int i = 0; i < prizes.m_rarities[indexCat].prizes.Count; i++)
		{
			if(probability <= checkSum + prizes.m_rarities[indexCat].prizes[i].probability)
			{
				// The quantity is rolled again on every draw and stored on the shared prize entry,
				// where RewardPlayerForPrize later reads it.
				prizes.m_rarities[indexCat].prizes[i].quantityAwarded = UnityEngine.Random.Range(prizes.m_rarities[indexCat].prizes[i].quantityMin, prizes.m_rarities[indexCat].prizes[i].quantityMax);
				if(prizes.m_rarities[indexCat].prizes[i].m_Id == "MysteryBox_Token" && currentCharacterTokens >= SingletonMonoBehaviour<CharacterManager>.Instance.MaxTokens)
				{
					// A refused token draw retries on the same table that was asked for; the retry
					// recurses until some other prize comes up.
					return GenerateRandomPrize(type);
				}
				else
				{
					// Each accepted prize logs a MysteryBoxPrize metrics event with its category
					// id, prize id and rolled quantity.
					Dictionary<string, string> data = new Dictionary<string, string>();
					data.Add("Category", prizes.m_rarities[indexCat].m_Id);
					data.Add("Prize", prizes.m_rarities[indexCat].prizes[i].m_Id);
					data.Add("Quantity", prizes.m_rarities[indexCat].prizes[i].quantityAwarded.ToString());
					MetricsManager.LogEventWithParameters("MysteryBoxPrize", data, false);
					return prizes.m_rarities[indexCat].prizes[i]; 				
				}
			}
			checkSum += prizes.m_rarities[indexCat].prizes[i].probability;
		}
		return null;
	}

	/// <summary>
	/// Returns a rarity index with a chance proportional to its weight. Rarities where
	/// ShouldBeIgnored is true keep a zero slot and are skipped, like zero-weight ones. Example:
	/// weights 0.25 and 0.75 with a roll of 0.5 pass the running total 0.25 and return index 1 at
	/// 1.0. Returns -1 if no slot reaches the roll, as when every rarity is ignored.
	/// </summary>
	int SelectCategory(MysteryBoxPrizeDistribution prizes)
	{
		float[] chances = new float[prizes.m_rarities.Count];
		float totalChance = 0;
		for (int i = 0; i < prizes.m_rarities.Count; i++)
		{
			if ( prizes.m_rarities[i].ShouldBeIgnored() == true )
			{
				continue;
			}

			float categoryProb = prizes.m_rarities[i].probability;
			chances[i] = categoryProb;
			totalChance += chances[i];
		}
		// The float overload of Random.Range can return totalChance itself, and such a roll still
		// matches the last nonzero slot because the check uses <=.
		float randomChance = UnityEngine.Random.Range(0, totalChance);
		
		
		totalChance = 0;
		for (int j = 0; j < chances.Length; ++j)
		{
			if (chances[j] == 0)
			{
				continue;
			}
			
			totalChance += chances[j];
			
			if (randomChance <= totalChance)
			{
				return j;					
			}
		}
		return -1;
	}
	
	// Reward the player for winning a specific prize within the box.
	public void RewardPlayerForPrize(MysteryBoxPrizeDistribution.MysteryBoxPrize prize)
	{
		// Jackpot and Coin both credit coins. An unknown id credits nothing, but the UI is still
		// refreshed below.
		switch(prize.m_Id)
		{
			case "MysteryBox_Jackpot":
			case "MysteryBox_Coin":	SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", prize.quantityAwarded); break;
			case "MysteryBox_Board":SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_Skateboard", prize.quantityAwarded); break;
			case "MysteryBox_ScoreBoost":SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_ScoreBoost", prize.quantityAwarded); break;
			case "MysteryBox_StartBoost":SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_BoostStart", prize.quantityAwarded); break;
			case "MysteryBox_Token":
				int currentCharacterTokens = 0;
				SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Tokens_{0}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), out currentCharacterTokens);
				// Tokens are capped to the room left under MaxTokens. Example: 3 awarded while
				// holding 8 of a 10 maximum adds 2.
				int quantity = Mathf.Min(prize.quantityAwarded, SingletonMonoBehaviour<CharacterManager>.Instance.MaxTokens - currentCharacterTokens);
				SingletonMonoBehaviour<PlayerController>.Instance.AddTokens(quantity, true); 
			break;
			case "MysteryBox_Gem":	SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", prize.quantityAwarded); break;
		}
		SingletonMonoBehaviour<UI>.Instance.UpdateValues();

	}

	/// <summary>
	/// The first call on each UTC day stores that day's key, resets the view counters and credits
	/// dailyVideoGemRewards gems with a message. Later calls on the same day open
	/// PenaltyShootoutPage and count one more view instead.
	/// </summary>
	internal void RewardDailyVideoAd()
	{
		int daily = SingletonMonoBehaviour<GameController>.Instance.dailyVideoGemRewards;
		int lastVideoDate = 0; 
		SingletonMonoBehaviour<User>.Instance.GetSetting("LastGemVideo", out lastVideoDate);

		// Day key is year + month * 10000 + day * 1000000; for example, day 5 of month 3 gives
		// 5030000 plus the year. Only equality with the stored key is tested, so how keys order
		// does not matter.
		int currentDate = DateTime.UtcNow.Year + DateTime.UtcNow.Month * 10000 + DateTime.UtcNow.Day * 1000000;

		// We dont have todays daily gem reward video, create it.
		if (lastVideoDate != currentDate)
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting("LastGemVideoCount", 1);
			SingletonMonoBehaviour<User>.Instance.SetSetting("LastGemVideo", currentDate);
			// Resetting RewardBoxViews here makes the reward box view cap a daily one.
			SingletonMonoBehaviour<User>.Instance.SetSetting("RewardBoxViews", 0);



			SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", daily);
				
			string localTitle 			= SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Congratulations);
            string localMessage 		= string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.VideoRewardComplete), daily);
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(localTitle, localMessage, null, null, false);
		}
		else
		{
			UISingletonScreen<PenaltyShootoutPage>.Instance.ShowMenu();
			SingletonMonoBehaviour<User>.Instance.IncrementSetting("LastGemVideoCount", 1);
		}
	}

	/// <summary>
	/// The bundled JSON wins when there is no stored timestamp or its own timestamp is newer, and
	/// it is then saved into settings so later calls compare against it. Otherwise the stored JSON
	/// is used, and if neither source exists the Mini table keeps its current contents.
	/// </summary>
	internal void UpdateRewardBox()
	{
		String DataJLD = null;

		long serverTimestamp;
		// ok is false when nothing is stored; in that case the || below short-circuits and
		// serverTimestamp is never compared.
		bool ok = SingletonMonoBehaviour<User>.Instance.GetSetting("MysteryBoxSettingsTimestamp", out serverTimestamp);
		
		TextAsset FileJLD = Resources.Load("PreCached_LuckyDiceTimestamp") as TextAsset;
		
		long fileTimestamp = 0;
		if (FileJLD != null)
		{
			// long.Parse throws if the bundled timestamp text is not a plain integer.
			fileTimestamp = long.Parse(FileJLD.text);
			
		}
		
		if ((!ok || fileTimestamp > serverTimestamp) && FileJLD != null)
		{
			// Load from file.
			FileJLD = Resources.Load("PreCached_LuckyDice") as TextAsset;
			
			DataJLD = FileJLD.text;
			
			SingletonMonoBehaviour<User>.Instance.SetSetting("MysteryBoxSettings", DataJLD);
			SingletonMonoBehaviour<User>.Instance.SetSetting("MysteryBoxSettingsTimestamp", fileTimestamp);
		}
		else if (ok)
		{
			// Server had something we like, load it
			SingletonMonoBehaviour<User>.Instance.GetSetting("MysteryBoxSettings", out DataJLD);
		}
		// else use inspector defaults - nothing to do
		
		if (DataJLD != null)
		{
			// Decode
			mysteryBoxLite.m_rarities.Clear();
			// The whole Mini table becomes one rarity of weight 1, so every Mini draw lands in it
			// unless that rarity is ignored. The prize weights come straight from the JSON.
			MysteryBoxPrizeDistribution.Rarities Rarity = new MysteryBoxPrizeDistribution.Rarities();
			Rarity.probability = 1;
			Rarity.prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>();
			
			MysteryBoxResponse Response = new MysteryBoxResponse();
			Response.Deserialise( Json.Deserialize( DataJLD ) as Dictionary<string,object> );
			
			RewardBoxEnabled = Response.IsEnabled;
			RewardBoxMax = Response.MaxAdViews;

			// When the config is disabled, the rarity is still added but holds no prizes.
			if (RewardBoxEnabled)
			{
				for (int i = 0; i < Response.PrizeList.Length; i++)
				{
					MysteryBoxPrizeDistribution.MysteryBoxPrize Prize = new MysteryBoxPrizeDistribution.MysteryBoxPrize();
					Prize.m_Id = Response.PrizeList[i].prizeName;
					Prize.probability = (float)Response.PrizeList[i].probability;
					Prize.quantityMax = Response.PrizeList[i].quantityMax;
					Prize.quantityMin = Response.PrizeList[i].quantityMin;
					// The display prefab is resolved from the prize id once, at load time.
					Prize.m_rewardModel = ModelFromID(Response.PrizeList[i].prizeName);
					
					Rarity.prizes.Add(Prize);

				}
			}
			
			mysteryBoxLite.m_rarities.Add(Rarity);

		}
	}

	/// <summary>
	/// Maps a prize id to a prefab path under MysteryBox in Resources. An unknown id logs an error
	/// and leaves the path null.
	/// </summary>
	GameObject ModelFromID(string id)
	{
		string prefabPath = null;
		
		switch (id)
		{
		case "MysteryBox_Jackpot":
			prefabPath = "MysteryBox/JackPot";
			break;
		case "MysteryBox_Coin":
			prefabPath = "MysteryBox/LootBag";
			break;
		case "MysteryBox_Board":
			prefabPath = "MysteryBox/skateboard";
			break;
		case "MysteryBox_ScoreBoost":
			prefabPath = "MysteryBox/Multiplier";
			break;
		case "MysteryBox_StartBoost":
			prefabPath = "MysteryBox/Boost";
			break;
		case "MysteryBox_Token":
			prefabPath = "MysteryBox/CharacterToken";
			break;
		case "MysteryBox_Gem":
			prefabPath = "MysteryBox/Gems";
			break;
		}
		
		if (prefabPath == null)
		{
			Debug.LogError("Could not find mesh for id "+id);
		}
		
		return (Resources.Load(prefabPath) as GameObject);
	}

	/// <summary>
	/// True only when the config enabled the box and today's RewardBoxViews count is below
	/// RewardBoxMax.
	/// </summary>
	internal bool CanDisplayMysteryBoxReward()
	{
		int views = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting("RewardBoxViews", out views);

		if (RewardBoxEnabled == true && views < RewardBoxMax)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

}
