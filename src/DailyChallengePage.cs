/*
 * Fills the daily challenge menu: the current word and its progress, a completed state with a coin
 * or mystery reward icon, and a row of five day tiles, plus a countdown label refreshed every
 * frame. The page rebuilds itself on enable and again whenever the letter pickup manager raises
 * its word update callback. It stays subscribed to that callback only while enabled. Most state is
 * read from the letter pickup manager and game controller singletons.
 */
using System;
using UnityEngine;

public class DailyChallengePage : MonoBehaviour
{
	[SerializeField] private GameObject m_wordActive;
	[SerializeField] private GameObject m_wordComplete;
	[SerializeField] private DailyWordDisplay m_WordDisplay;
	[SerializeField] private UILabel m_MenuTimer;
	[SerializeField] private GameObject m_Unavailable;
	[SerializeField]private Color m_CurrentDayBgColour;
	[SerializeField]private Color m_RegularDayBgColour;
	[SerializeField]private Color m_CurrentDayBorderColour;
	[SerializeField]private Color m_RegularDayBorderColour;
	private DateTime _targetTime;
	[SerializeField] private GameObject m_CompleteIconCoin;
	[SerializeField] private GameObject m_CompleteIconMystery;
	[SerializeField] private bool m_SetWordDisplay = true;

	void OnEnable()
	{
		SetupDailyChallengeMenu();
		SingletonMonoBehaviour<LetterPickupManager>.Instance.m_WordUpdateCallback += WordUpdate;
	}

	void OnDisable()
	{
		SingletonMonoBehaviour<LetterPickupManager>.Instance.m_WordUpdateCallback -= WordUpdate;
	}

	public void SetupDailyChallengeMenu()
	{
		SingletonMonoBehaviour<GameController>.Instance.UpdateDailyRewards();

		// With no current word the page shows only the unavailable panel and returns before the
		// tiles are updated; pages without that panel skip this branch.
		if (m_Unavailable != null && string.IsNullOrEmpty(SingletonMonoBehaviour<LetterPickupManager>.Instance.CurrentWord))
		{
			m_WordDisplay.SetWord(string.Empty, 0,false, 0f);
			m_Unavailable.SetActive(true);
			return;
		}

		if (m_Unavailable != null)
		{
			m_Unavailable.SetActive(false);
		}

		if (!SingletonMonoBehaviour<LetterPickupManager>.Instance.HasRewardBeenGiven)
		{
			m_wordComplete.SetActive(false);
			m_wordActive.SetActive(true);

			// m_SetWordDisplay lets a page show the active state without writing the word into the
			// display.
			if(m_SetWordDisplay)
			{
				m_WordDisplay.SetWord (
					SingletonMonoBehaviour<LetterPickupManager>.Instance.CurrentWord,
					SingletonMonoBehaviour<LetterPickupManager>.Instance.Progress,
					true,
					0.5f);
			}
		}
		else
		{
			m_wordComplete.SetActive(true);
			m_wordActive.SetActive(false);

			int daysCompleted = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeDaysCompleted;
			// Clamps to a valid reward index; for example, 7 completed days with 5 rewards gives
			// index 4, the last reward.
			daysCompleted = Mathf.Clamp(daysCompleted, 0, SingletonMonoBehaviour<GameController>.Instance.dailyRewards.Length - 1);


			bool showCoin = SingletonMonoBehaviour<GameController>.Instance.dailyRewards[daysCompleted].rewardType == GameController.DailyBonusRewards.ERewardType.kRewardCoins;
			m_CompleteIconCoin.SetActive(showCoin);
			m_CompleteIconMystery.SetActive(!showCoin);
		}
			
		// Tiles are found by name, "Day1 Block" to "Day5 Block", and each reads dailyRewards[i],
		// so at least five rewards and five named children are expected.
		for (int i = 0; i < 5; i++)
		{
			Transform dayTransform = Transform_FindInChildren.FindInChildren (transform, string.Format("Day{0} Block", i + 1));
			DailyChallengeTile tile = dayTransform.GetComponent<DailyChallengeTile>();

			Color dayBgColour = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe != i ? m_RegularDayBgColour : m_CurrentDayBgColour;
			Color borderBgColour = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe != i ? m_RegularDayBorderColour : m_CurrentDayBorderColour;
			string dayText = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe != i ? string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Day_X),(i + 1)) : SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Today);
			// With DailyChallengeIndexSafe at 2, tiles 0 and 1 are seen, tile 2 is seen only once
			// its word is no longer active, and tiles 3 and 4 are not.
			bool seen = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe > i || (SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe == i && !SingletonMonoBehaviour<LetterPickupManager>.Instance.WordActive);
			bool complete = SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe == i;

			tile.Init(dayText, (SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeIndexSafe == i), SingletonMonoBehaviour<GameController>.Instance.dailyRewards[i].quantity, dayBgColour, borderBgColour, seen, complete);
		}
	}
	
	public void Update()
	{
		if(m_MenuTimer != null)
		{
			m_MenuTimer.text = SingletonMonoBehaviour<LetterPickupManager>.Instance.GetDailyChallengeTimeRemaining();
		}
	}

	public void WordUpdate()
	{
		// Callbacks that arrive while the page is hidden are ignored; OnEnable rebuilds the page
		// when it returns.
		if(gameObject.activeInHierarchy)
		{
			SetupDailyChallengeMenu ();

			m_WordDisplay.RepositionTable();
		}
	}
}
