using System.Reflection;
using UnityEngine;

/// <summary>
/// The RaceTrack scene's 1v1 and tournament screens, with the inspector values and children their
/// code reads in their plainest working form: the match selection screen with a tab of tier cards
/// for matches and one for tournaments, the matchmaking screen, the match result with both players,
/// the coin toss and the winning streak, the tournament overview, the first match's highlight, the
/// HUD's match clock and goal notches, the weekly hunt's end flow with its manager and weeks, the new
/// content message, and the buttons of the main menu and the 1v1 promo that open the selection. Art
/// is blank.
/// </summary>
public static class MatchScreens
{
	public static void Create(Transform pRoot)
	{
		RaceTrackScene.Screens(pRoot, typeof(OneVsOneMatchSelectionScreen), typeof(MatchSelectionHighlightSemiPro), typeof(TournamentOverviewScreen),
			typeof(CelebrityScoopEndFlow), typeof(NewContent));
		Matchmaking(pRoot);
		End1v1Result lResult = Result<End1v1Result>(pRoot);
		foreach (string lButton in new[] { "Button_RefundCollect", "Button_ForfeitPressed", "Button_ReEnterTournament", "Button_SelectTournament" })
		{
			SceneObjects.Button(lButton, lResult.transform, lResult, lButton);
		}
		OneVsOneMatchSelectionScreen lSelection = pRoot.GetComponentInChildren<OneVsOneMatchSelectionScreen>(true);
		OneVsOneMatchSelectionScreen.Screen[] lTabs =
		{
			new OneVsOneMatchSelectionScreen.Screen { m_Tab = OneVsOneMatchSelectionScreen.Screen.eTab.ONE_VS_ONE, m_Root = SceneObjects.Add<UIGrid>("OneVsOne", lSelection.transform).gameObject },
			new OneVsOneMatchSelectionScreen.Screen { m_Tab = OneVsOneMatchSelectionScreen.Screen.eTab.TOURNAMENT, m_Root = SceneObjects.Add<UIGrid>("Tournament", lSelection.transform).gameObject },
		};
		SceneObjects.Set(lSelection, "m_Screens", lTabs);
		SceneObjects.Set(lSelection, "m_Ranks", System.Array.ConvertAll(new int[8], i => new OneVsOneMatchSelectionScreen.RankCustomization { colour = Color.white }));
		SceneObjects.Set(lSelection, "m_TilePrefab", TierCard().gameObject);
		SceneObjects.Set(lSelection, "m_FriendshipCache", SceneObjects.Add<OneVsOneFriendshipCache>("FriendshipCache", lSelection.transform));
		MatchSelectionHighlightSemiPro lHighlight = pRoot.GetComponentInChildren<MatchSelectionHighlightSemiPro>(true);
		SceneObjects.Set(lHighlight, "m_MatchItemContainer", lTabs[0].m_Root.GetComponent<UIGrid>());
		TournamentOverviewScreen lOverview = pRoot.GetComponentInChildren<TournamentOverviewScreen>(true);
		// A label a match: four quarter finals, two semi finals and the final.
		SceneObjects.Set(lOverview, "m_MatchLabels", System.Array.ConvertAll(new int[7], i => SceneObjects.Add<UILabel>("Match" + i, lOverview.transform)));
		SceneObjects.Button("CloseButton", lOverview.transform, lOverview, "OnCloseClicked");
		Hunt(pRoot);
		Hud(pRoot.GetComponentInChildren<HUDEndlessPage>(true));
		OneVsOnePromo lPromo = pRoot.GetComponentInChildren<OneVsOnePromo>(true);
		SceneObjects.Button("Play", lPromo.transform.Find("InnerOneVsOnePromo"), lPromo, "OnButtonClick");
		MainMenuScreen lMenu = pRoot.GetComponentInChildren<MainMenuScreen>(true);
		SceneObjects.Button("OneVsOneButton", lMenu.transform.Find("InnerMainMenu"), lSelection, "ShowMenu");
	}

	/// <summary>The weekly hunt's end flow with a tile a week, and the hunt's manager with its three weeks' targets and prizes.</summary>
	static void Hunt(Transform pRoot)
	{
		CelebrityScoopEndFlow lHunt = pRoot.GetComponentInChildren<CelebrityScoopEndFlow>(true);
		for (int i = 1; i <= WeeklyHuntManager.kMaxWeeks; i++)
		{
			SceneObjects.Add<WeeklyHuntTile>("Week" + i, lHunt.transform);
		}
		SceneObjects.Button("Collect", lHunt.transform, lHunt, "Collect");
		SceneObjects.Add<WeeklyHuntManager>("WeeklyHuntManager", pRoot, "m_huntData", new[]
		{
			new WeeklyHuntData { m_Id = "MysteryBox_Coin", m_tokenQuantity = 3, m_rewardQuantity = 50 },
			new WeeklyHuntData { m_Id = "Gem", m_tokenQuantity = 4, m_rewardQuantity = 2 },
			new WeeklyHuntData { m_Id = "MysteryBox_StartBoost", m_tokenQuantity = 5, m_rewardQuantity = 1 },
		});
	}

	/// <summary>
	/// What the run's HUD shows of a match and of goals: the match clock's jiggle in its last
	/// seconds, and the notches of goals and shin pad charges.
	/// </summary>
	static void Hud(HUDEndlessPage pHud)
	{
		SceneObjects.Set(pHud, "m_TimerJiggleTweens", new UITweener[] { Idle<TweenScale>("TimerJiggle", pHud.transform) });
		// A notch a goal towards the next multiplier (ten goals raise it), each popping in and pinging when lost.
		GameObject[] lNotches = new GameObject[10];
		for (int i = 0; i < lNotches.Length; i++)
		{
			Transform lNotch = SceneObjects.Child(pHud.transform, "GoalNotch" + i);
			SceneObjects.Add<Notch>(lNotch.gameObject, "p_TweenIn", new UITweener[] { Idle<TweenScale>("In", lNotch) },
				"p_TweenPing", new UITweener[] { Idle<TweenAlpha>("Ping", lNotch) });
			lNotches[i] = lNotch.gameObject;
		}
		SceneObjects.Set(pHud, "m_GoalNotches", lNotches);
		// Each shin pad charge's notch pulses while it is the next to go, and fades when lost.
		ShinPadNotch lPad = (ShinPadNotch)typeof(HUDEndlessPage).GetField("m_ShinPadNotchPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pHud);
		SceneObjects.Set(lPad, "m_ActiveTween", new UITweener[] { Idle<TweenScale>("Pulse", lPad.transform) });
		SceneObjects.Set(lPad, "m_DestroyTween", new UITweener[] { Idle<TweenAlpha>("Fade", lPad.transform) });
	}

	/// <summary>A tween that waits until the code plays it.</summary>
	static T Idle<T>(string pName, Transform pParent) where T : UITweener
	{
		T lTween = SceneObjects.Add<T>(pName, pParent);
		lTween.enabled = false;
		return lTween;
	}

	/// <summary>
	/// A tier card (the selection screen's tile prefab): its labels, its main button that enters the
	/// tier, its challenge buttons, the rows of friends and challenges it lists (with their buttons to
	/// challenge, accept, reject, collect and dismiss) and the badge of the challenges received.
	/// </summary>
	public static OneVsOneConfigTile TierCard()
	{
		FriendChallengeBar lRow = SceneObjects.Prefab<FriendChallengeBar>("FriendChallengeBar");
		SceneObjects.Set(lRow, "m_Avatar", SceneObjects.Add<FacebookPicture>(SceneObjects.Add<UITexture>("Avatar", lRow.transform).gameObject));
		// Each of the row's buttons stands hidden until the row's state shows it.
		string[] lClicks = { "m_ChallengeButton", "OnFriendSelected", "m_AcceptButton", "OnChallengeAccepted", "m_RejectButton", "OnChallengeRejected",
			"m_CollectButton", "OnResultCollect", "m_DismissButton", "OnEntryDismiss" };
		GameObject[] lButtons = new GameObject[lClicks.Length / 2];
		for (int i = 0; i < lButtons.Length; i++)
		{
			lButtons[i] = lRow.transform.Find(lClicks[2 * i]).gameObject;
			SceneObjects.Add<UIButton>(lButtons[i]).onClick.Add(new EventDelegate(lRow, lClicks[2 * i + 1]));
		}
		SceneObjects.Set(lRow, "m_HiddenItems", lButtons);
		OneVsOneConfigTile lCard = SceneObjects.Prefab<OneVsOneConfigTile>("TierCard", "m_MaxChallengeItems", 5, "m_PersonBarPrefab", lRow.gameObject);
		SceneObjects.Set(lCard, "m_FaceSwitchTween", SceneObjects.Add<TweenRotation>("FaceSwitch", lCard.transform));
		lCard.gameObject.AddComponent<UIWidget>();
		lCard.gameObject.AddComponent<UIDragScrollView>();
		lCard.gameObject.AddComponent<TweenScale>().enabled = false;
		SceneObjects.Add<BadgeHandler>(SceneObjects.Add<UILabel>("Badge", lCard.transform).gameObject);
		SceneObjects.Set(lCard, "m_ButtonMain", SceneObjects.Button("ButtonMain", lCard.transform, lCard, "Callback_Click"));
		SceneObjects.Set(lCard, "m_ButtonSetChallenge", SceneObjects.Button("ButtonSetChallenge", lCard.transform, lCard, "OnSetChallengeSelected"));
		SceneObjects.Set(lCard, "m_ButtonViewChallenge", SceneObjects.Button("ButtonViewChallenge", lCard.transform, lCard, "OnViewChallengesSelected"));
		foreach (string lButton in new[] { "ButtonSetChallenge", "ButtonViewChallenge" })
		{
			lCard.transform.Find(lButton).gameObject.AddComponent<BoxCollider2D>();
		}
		return lCard;
	}

	/// <summary>The matchmaking screen, with both players' shin pads that slide in and the opponent's display.</summary>
	public static OneVsOneMatchmakingScreen Matchmaking(Transform pRoot)
	{
		OneVsOneMatchmakingScreen lScreen = Result<OneVsOneMatchmakingScreen>(pRoot);
		SceneObjects.Set(lScreen, "m_OpponentDisplay", SceneObjects.Add<TweenPosition>("OpponentDisplay", lScreen.transform).gameObject);
		return lScreen;
	}

	/// <summary>
	/// A screen of a match that shows both players' shin pads (the matchmaking screen, or an end
	/// screen with the players' scores, and the 1v1 result's coin toss and winning streak); its
	/// tweens are fades.
	/// </summary>
	public static T Result<T>(Transform pRoot) where T : Component
	{
		RaceTrackScene.Screens(pRoot, typeof(T));
		T lScreen = pRoot.GetComponentInChildren<T>(true);
		lScreen.gameObject.SetActive(false);
		SceneObjects.Add<OneVsOneShinPads>(lScreen.gameObject, "m_UserShinPadsRootUI", SceneObjects.Add<TweenPosition>("UserShinPads", lScreen.transform).gameObject,
			"m_OpponentShinPadsRootUI", SceneObjects.Add<TweenPosition>("OpponentShinPads", lScreen.transform).gameObject);
		foreach (FieldInfo lField in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			if (lField.FieldType == typeof(UITweener))
			{
				lField.SetValue(lScreen, SceneObjects.Add<TweenAlpha>(lField.Name, lScreen.transform));
			}
			else if (lField.FieldType == typeof(OneVsOnePlayer))
			{
				lField.SetValue(lScreen, SceneObjects.Add<OneVsOnePlayer>(lField.Name, lScreen.transform, "m_IsOpponent", lField.Name == "m_Opponent"));
			}
			else if (lField.FieldType == typeof(WinningStreak))
			{
				lField.SetValue(lScreen, SceneObjects.Add<WinningStreak>(lField.Name, lScreen.transform));
			}
			else if (lField.FieldType == typeof(FlippingCoin))
			{
				Animation lToss = SceneObjects.Add<Animation>(lField.Name, lScreen.transform);
				lToss.clip = new AnimationClip { name = "Flip", length = 1f };
				lField.SetValue(lScreen, SceneObjects.Add<FlippingCoin>(lToss.gameObject, "m_Animation", lToss));
			}
		}
		lScreen.gameObject.SetActive(true);
		return lScreen;
	}
}
