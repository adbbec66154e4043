/*
 * Tracks a three-week token hunt and its prizes. Start compares a stored start epoch with the
 * configured start date and zeroes the per-week and overall counters in the user settings when
 * they differ. It then loads the counters and fixes the current week from elapsed time.
 * TokenCollected adds to the current week's counter up to its target and to the overall count, and
 * flags a weekly prize when the target is first reached. CollectPrize pays that prize out and
 * clears the flag. Weeks are 1-based: values 1 to 3 index _counter and m_huntData as week - 1, and
 * 4 means the hunt is over.
 */
using System;
using ResourceMan;
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using UnityEngine;

public class WeeklyHuntManager : SingletonMonoBehaviour<WeeklyHuntManager>  
{
	/// <summary>
	/// Sizes _counter and m_huntData; GetCurrentWeek and the HuntCount1 to HuntCount3 settings also
	/// assume exactly three weeks.
	/// </summary>
	public const int kMaxWeeks = 3;
	[SerializeField] DateTimeProperty HuntStartDateWorld = new DateTimeProperty(DateTime.Now);
	[SerializeField] DateTimeProperty HuntStartDateChina = new DateTimeProperty(DateTime.Now);
	public int WeeklyHuntDurationDays = 7;
	public int WeeklyHuntGrandPrizeTokenQuantity = 30;
	public string CelebrityScoopRewardProductName;
	public string CelebrityScoopRewardProductCategory = "Outfits";
	
	public bool MenuActive { get; set; } 
	
	bool _huntPrizeEarned;
	
	StoreItem _rewardProduct;
	public StoreItem RewardProduct
    {
		get
		{
			// A null lookup is retried on the next access. A found product is kept, so a change of
			// week after the first access does not change the product returned.
			if(_rewardProduct == null)
			{
				_rewardProduct = StoreManager.Instance.FindItemName(CelebrityScoopRewardProductCategory, this.GetCurrentRewardProductName());
			}
			return _rewardProduct;
		}
	}
	
	public bool HUDVisible
	{
		get { return m_HUDVisible; }
	}
	
    public DateTimeProperty HuntStartDate
    {
        get { return HuntStartDateWorld; }
    }
		
	/// <summary>
	/// True from the moment a week's target is first reached until CollectPrize runs. The flag is
	/// held only in memory.
	/// </summary>
	public bool WaitingToAwardPrize 
	{
		get
		{
			return _huntPrizeEarned;
		}
	}

	/// <summary>
	/// One entry per week, indexed by week - 1.
	/// </summary>
	public WeeklyHuntData[] m_huntData = new WeeklyHuntData[kMaxWeeks];
	/// <summary>
	/// Loaded once in Start; TokenCollected increments the stored setting, not this field.
	/// </summary>
	[HideInInspector] public int overallCount;
	
	/// <summary>
	/// If the reward product wraps a single item reference, ownership is checked on the referenced
	/// item, and a reference that fails to resolve counts as not purchased.
	/// </summary>
	public bool WaitingToAwardOverallPrize
	{
		get
		{
			bool purchased = false;
			if(RewardProduct.Rewards != null && RewardProduct.Rewards.Length == 1
				&& RewardProduct.Rewards[0] is ItemReferenceReward)
			{
				// We handle references to other store items. We return if the referenced items was purchased or not.
				var innerProduct = StoreManager.Instance.FindItemFromReference(RewardProduct.Rewards[0] as ItemReferenceReward);
				if(innerProduct != null)
				{
					purchased = User.Instance.CheckPurchase(innerProduct.ItemId);
				}
			}
            else
			{
				purchased = User.Instance.CheckPurchase(RewardProduct.ItemId);
			}
			return IsOverallComplete() && ! purchased;
		}
	}
    
	public void Start()
	{
		// Has the user started a new Hunt since the last hunt?
		// Let's reset the old values.
		long huntStarted;
		User.Instance.GetSetting("HuntStart", out huntStarted);
		// A stored epoch that differs from the configured start means a new hunt, so all saved
		// progress is zeroed before it is loaded.
		if (huntStarted != HuntStartDate.GetEpoch())
		{
			User.Instance.SetSetting("HuntStart", HuntStartDate.GetEpoch());
			User.Instance.SetSetting("HuntCount1", 0);
			User.Instance.SetSetting("HuntCount2", 0);
			User.Instance.SetSetting("HuntCount3", 0);
			User.Instance.SetSetting("HuntOverall", 0);
		}
		
		User.Instance.GetSetting("HuntCount1", out _counter[0]);
		User.Instance.GetSetting("HuntCount2", out _counter[1]);
		User.Instance.GetSetting("HuntCount3", out _counter[2]);
		User.Instance.GetSetting("HuntOverall", out overallCount);
		
		// Within this class, _week is set only here, so a session that crosses a week boundary
		// keeps counting toward the week found at Start.
		_week = GetCurrentWeek();
		
		_hudEndless = UI.Instance.GetHUDEndlessPage;
		m_HUDVisible = false;
		
		// In game test functions.
		MoonBug.AddFunction(UserGroup.CoderAndAbove, "Instant Complete Weekly Hunt", DebugCompleteWeeklyHunt);
	}
	
	/// <summary>
	/// Test shortcut: it fills the current week's counter, updates the HUD, raises the prize flag
	/// and saves the counter.
	/// </summary>
	private void DebugCompleteWeeklyHunt()
	{
		this._counter[_week-1] = this.GetTarget(_week);
		_hudEndless.SetTokenText(string.Format("{0} / {1}", _counter[_week-1], this.GetTarget(_week)));
		
		if(IsComplete())
		{
			_huntPrizeEarned = true;
		}
		User.Instance.SetSetting("HuntCount" + _week, _counter[_week-1]);
	}
	
	/// <summary>
	/// Takes a 1-based week.
	/// </summary>
	public int GetTarget(int week)
    {
		return m_huntData[week - 1].m_tokenQuantity;
	}
    
    public string GetPrizeImage(int i)
    {
        return m_huntData[i - 1].m_atlasSprite;
    }
    
	public string GetPrizeName( int i )
	{
		// Example: reward quantity 5 gives "5 x" followed by the plural localised name for the
		// entry's id.
		return string.Format("{0} x {1}", m_huntData[i - 1].m_rewardQuantity, LocalisationManager.Instance.GetLocalisationPlural(m_huntData[i - 1].m_Id, m_huntData[i - 1].m_rewardQuantity));
	}
    
    public int GetPrizeQuantity(int lWeek)
    {
        // The index is clamped, so week 4 reads the last entry and week 0 reads the first.
        return m_huntData[Mathf.Clamp(lWeek - 1, 0, m_huntData.Length - 1)].m_rewardQuantity;
    }

    /// <summary>
    /// With a duration of 7, days 0 to 6 after the start give week 1, days 7 to 13 week 2, days 14
    /// to 20 week 3, and later days 4. Times before the start also give week 1.
    /// </summary>
    public int GetCurrentWeek()
    {
        int weekNum = 4;
		DateTime now = HuntStartDate.Time;

		if (System.DateTime.Now < now.AddDays(WeeklyHuntDurationDays))
		{
			weekNum = 1;
		}
		else if (System.DateTime.Now < now.AddDays(WeeklyHuntDurationDays * 2))
		{
			weekNum = 2;
		}
		else if (System.DateTime.Now < now.AddDays(WeeklyHuntDurationDays * 3))
		{
			weekNum = 3;
		}
		return weekNum;
    }

	internal void TokenCollected()
	{
		// Tokens are ignored once all weeks are over.
		if (_week > kMaxWeeks)
		{
			Debug.LogWarning("Should not be here. We can't collect tokens at the moment");
			return;
		}
		bool wasComplete = IsComplete();
		// The counter stops at the target. After that, later tokens still raise HuntOverall, so
		// they count toward the grand prize.
		_counter[_week - 1] = Mathf.Min(_counter[_week - 1] + 1, GetTarget(_week));
		
		_hudEndless.SetTokenText(string.Format("{0} / {1}", _counter[_week - 1], this.GetTarget(_week)));

		// Comparing with wasComplete raises the flag only on the token that reaches the target.
		if(IsComplete() && !wasComplete)
		{
			_huntPrizeEarned = true;
		}

		if (!wasComplete)
			User.Instance.SetSetting("HuntCount" + _week, _counter[_week - 1]);
		User.Instance.IncrementSetting("HuntOverall", 1);
    }
	
	/// <summary>
	/// An id outside the four handled cases grants nothing, but the prize flag is still cleared.
	/// </summary>
	public void CollectPrize()
	{
		int rewardQuantity = m_huntData[_week - 1].m_rewardQuantity;
		switch (m_huntData[_week - 1].m_Id)
        {
			case "MysteryBox_Coin":
				User.Instance.IncrementSetting("Currency_Coins", rewardQuantity);
				break;
		
			case "MysteryBox_Board":
				User.Instance.IncrementSetting("Boost_Skateboard", rewardQuantity);
				break;
		
			case "MysteryBox_StartBoost":
				User.Instance.IncrementSetting("Boost_BoostStart", rewardQuantity);
				break;
			case "Gem":
				User.Instance.IncrementSetting("Currency_Gems", rewardQuantity);
				break;
		}
		
		_huntPrizeEarned = false;
	}
	
	/// <summary>
	/// PickupSpawner reads this to turn Token spawns into coins.
	/// </summary>
	internal bool IsComplete()
	{
		if(AreAllWeeksDone())
		{
			return true;
		}
		return _counter[_week - 1] >= GetTarget(_week);
    }

    public bool AreAllWeeksDone()
    {
        if (_week > kMaxWeeks)
        {
            return true;
        }
        return false;
    }
    
    
    public bool IsOverallComplete()
    {
        int overall = 0;
        // Reads the stored setting rather than overallCount, so tokens collected since Start are
        // included.
        User.Instance.GetSetting("HuntOverall", out overall);
        
        return overall >= WeeklyHuntGrandPrizeTokenQuantity;
    }

	internal WeeklyHuntData GetCurrentHuntPrize()
	{
		// Min maps week 4 onto the last week's entry.
		return m_huntData[Mathf.Min(_week, kMaxWeeks) - 1];
	}

	/// <summary>
	/// Takes a 0-based index, unlike the 1-based week methods.
	/// </summary>
	public int GetCounter(int weekIdx) 
	{
		return _counter[weekIdx];
	}
	
	/// <summary>
	/// Per-week token counts, saved to HuntCount1 to HuntCount3.
	/// </summary>
	readonly int[] _counter = new int[kMaxWeeks];
	[HideInInspector] public int _week = 1;
	
	// ui
    bool m_HUDVisible;
	HUDEndlessPage _hudEndless;
    
	/// <summary>
	/// Returns false when there is no reward product, when it or any AdditionalDiscountIDs item is
	/// already bought, or when every referenced reward item is owned or cannot be resolved.
	/// </summary>
	internal bool CanUpsellReward()
	{
		if(RewardProduct == null || User.Instance.CheckPurchase(RewardProduct.ItemId))
		{
			return false;
		}
        if(AdditionalDiscountIDs != null && AdditionalDiscountIDs.Length> 0)
        {
            for(int i =0; i < AdditionalDiscountIDs.Length; i++)
            {
                if(User.Instance.CheckPurchase(AdditionalDiscountIDs[i]))
                {
                    return false;
                }
            }
        }
		bool aRewardIsStillValid = false;
		for(int i = 0; i < RewardProduct.Rewards.Length; i++)
		{
			var item = StoreManager.Instance.FindItemFromReference(RewardProduct.Rewards[i] as ItemReferenceReward);
			if(item != null && ! User.Instance.CheckPurchase(item.ItemId))
			{
				aRewardIsStillValid = true;
				break;
			}
		}
		// We only offer the products if the celebrity prize was not bought yet.
		if(! aRewardIsStillValid)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Week -1 measures time to the end of the whole hunt, duration × m_huntData.Length days,
	/// clamped to zero. Any other value measures time to the end of that week, and returns an empty
	/// string once it has passed. Spans over a day show a day count rounded up; for 2 days 3 hours,
	/// Days + 1 gives 3. Shorter spans show HH:mm:ss.
	/// </summary>
	public string GetTimeLeftAsString( int week )
	{
		if (week == -1)
		{
			TimeSpan timeLeft = HuntStartDate.Time.AddDays(SingletonMonoBehaviour<WeeklyHuntManager>.Instance.WeeklyHuntDurationDays * m_huntData.Length) - System.DateTime.Now;
			if (timeLeft.TotalSeconds <= 0)
				timeLeft = new TimeSpan(0);

			// Adding the span to DateTime.MinValue lets a span of under a day be formatted as a
			// clock time.
			DateTime time = DateTime.MinValue.Add(timeLeft);
			if (timeLeft > TimeSpan.FromDays(1))
			{
				return string.Format((timeLeft.TotalSeconds > (24 * 3600)) ? LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Days) : LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Day), (timeLeft.Days + 1));
			}
			else
			{
				return string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.DailyChallenge_TimeVar), time.ToString("HH\\:mm\\:ss"));
			}
		}

		DateTime week1 = HuntStartDate.Time.AddDays(SingletonMonoBehaviour<WeeklyHuntManager>.Instance.WeeklyHuntDurationDays * week);
		TimeSpan diff = week1 - System.DateTime.Now;
		if (diff.TotalSeconds > 0)
		{
			if (diff > TimeSpan.FromDays(1))
			{
				return string.Format((diff.TotalSeconds > (24 * 3600)) ? LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Days) : LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Day), (diff.Days + 1));
			}
			else
			{
				DateTime time = DateTime.MinValue.Add(diff);
				return time.ToString("HH\\:mm\\:ss");
			}
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Marks the item as bought. Then, for each referenced reward whose store front resolves, if
	/// the current character is among those the sub-item affects, it saves the sub-item's name as
	/// the "Outfit_&lt;character&gt;_&lt;storefront&gt;" setting. The character is reset unless the
	/// end flow screen is showing.
	/// </summary>
	public void EquipReward(StoreItem item)
	{
		StoreManager.Instance.MarkAsPurchased(item);
		
		for (int j = 0; j < item.Rewards.Length; j++)
		{
			if (item.Rewards[j] is ItemReferenceReward)
			{
				var ri = (item.Rewards[j] as ItemReferenceReward);
				var storeFront = StoreManager.Instance.FindStoreFront(ri.decryptedStoreRef);
				var subItem = StoreManager.Instance.FindItemFromReference(item.Rewards[j] as ItemReferenceReward);
				if(storeFront != null)
				{
					var affectedCharacters = subItem.GetCharacters();
					var currentCharacter = CharacterManager.Instance.CharacterName;
					for(int i = 0; i < affectedCharacters.Length; i++)
					{
						if(currentCharacter == affectedCharacters[i])
						{
							User.Instance.SetSetting(string.Format("Outfit_{0}_{1}", affectedCharacters[i], storeFront.Name), subItem.Name);
							if(! CelebrityScoopEndFlow.Instance.IsScreenActive)
							{
								CharacterManager.Instance.ResetCharacter();
							}
						}
					}
				}
			}
		}
	}
	
	public string GetCurrentRewardProductName()
	{
		var currentHunt = this.GetCurrentHuntPrize();
		// A per-week override name takes precedence over the shared default product name.
		if(string.IsNullOrEmpty(currentHunt.m_RewardProductOverride))
		{
			return CelebrityScoopRewardProductName;
		}
		else
		{
			return currentHunt.m_RewardProductOverride;
		}
	}
	
	// Additional items which get discounted if the main item gets discounted
	public int[] AdditionalDiscountIDs;
}
