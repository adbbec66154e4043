/*
 * Drives the settings menu: each entry of AllSettings becomes one row cloned from a prefab under a
 * table, shown either as a single button or as a toggle bound to a property. ShowMenu clears the
 * one-shot flags, and the next frame builds every row from scratch. Button clicks run the
 * setting's own handler first and then SettingChanged, which only raises m_UpdatePanelPending.
 * Update turns that flag into an in-place refresh while the screen is active. The remaining public
 * callbacks are the handlers that settings rows point at, covering audio, Facebook, purchase
 * restore, tutorial reset, achievements and other popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsScreen : UISingletonScreen<SettingsScreen>, IMessageManagerSpace
{
	/// <summary>
	/// Inspector-configured description of one settings row; the same instance is passed back to
	/// SettingChanged when its row is clicked.
	/// </summary>
	[Serializable]
	public class SettingInfo
	{
		public string iconName;

		[UILocalisation(null)]
		public string settingName;

		[UILocalisation(null)]
		public string buttonNameEnabled;

		[UILocalisation(null)]
		public string buttonNameDisabled;

		/// <summary>
		/// A one-shot setting can be pressed once per opening of the screen; after that its button
		/// is disabled, dimmed and ticked.
		/// </summary>
		public bool oneShot;

		public EventDelegate onClick;

		/// <summary>
		/// Read as a bool to pick the enabled or disabled look; when it is not valid the row always
		/// uses the fixed one-shot colours.
		/// </summary>
		public PropertyReference currentValue;

		public bool availableInPause;

		public bool m_ChinaBuild;

		public bool m_Disabled;

		/// <summary>
		/// Runtime-only state set by SettingChanged and cleared by ShowMenu, so it never survives
		/// reopening the menu.
		/// </summary>
		[HideInInspector]
		public bool oneShotActivated;
	}

	public GameObject m_settingPrefab;

	public UITable m_table;

	public Color m_enabledColour;

	public Color m_disabledColour;

	public Color m_toggleColour;

	private UILabel m_facebookSetting;

	public SettingInfo[] AllSettings;

	[SerializeField]
	private UILabel m_VersionLabel;

	[SerializeField]
	private UILabel m_UIDLabel;

	[SerializeField]
	private UIScrollView m_ScrollView;

	private List<UIPanel> restorePanels;

	/// <summary>
	/// Raised by clicks and async results and consumed by Update, which batches any number of
	/// requests into one UpdateSettingsPanels(false) call.
	/// </summary>
	private bool m_UpdatePanelPending;

	/// <summary>
	/// Public so other code can start the iOS restore; Update polls the plugin while this is set.
	/// </summary>
	public bool m_RestoringiOSTransactions;

	protected override string m_ScreenName
	{
		get
		{
			return "Settings";
		}
	}

	/// <summary>
	/// Settings opts into message manager messages under the "SubMenuInterstitials" space.
	/// </summary>
	public bool AllowMessageManagerMessages
	{
		get
		{
			return true;
		}
	}

	public string MessageManagerSpaceName
	{
		get
		{
			return "SubMenuInterstitials";
		}
	}

	public override void ShowMenu()
	{
		// Reset one-shot flags before the base show so every one-shot button is usable again on
		// this opening.
		for (int i = 0; i < AllSettings.Length; i++)
		{
			SettingInfo settingInfo = AllSettings[i];
			settingInfo.oneShotActivated = false;
		}
		base.ShowMenu();
		ShowOneTimeOpeningAdvert(null);
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		// A full rebuild is forced here because HideMenu destroyed the rows; the table is
		// repositioned before the scroll reset is queued.
		UpdateSettingsPanels(true);
		m_table.Reposition();
		this.InvokeFrameFF("ResetScroll");
	}

	public void ResetScroll()
	{
		m_ScrollView.ResetPosition();
	}

	public override void HideMenu()
	{
		base.HideMenu();
		// Rows are removed on hide, so the next show always starts from an empty table.
		Generic.DestroyChildren(m_table.gameObject);
	}

	public void UpdateSettingsPanels(bool rebuild)
	{
		// Reusing rows by child index only lines up if there is exactly one row per setting; any
		// mismatch forces a rebuild.
		if (m_table.transform.childCount != AllSettings.Length)
		{
			rebuild = true;
		}
		if (rebuild)
		{
			Generic.DestroyChildren(m_table.gameObject);
		}
		for (int i = 0; i < AllSettings.Length; i++)
		{
			SettingInfo settingInfo = AllSettings[i];
			GameObject gameObject;
			if (rebuild)
			{
				gameObject = UnityEngine.Object.Instantiate(m_settingPrefab);
				Generic.ObjectAttach(gameObject.transform, m_table.transform);
			}
			else
			{
				gameObject = m_table.transform.GetChild(i).gameObject;
			}
			bool lVisible = !settingInfo.m_Disabled;
			// Outside the main menu, such as while paused, only settings flagged availableInPause
			// stay visible.
			if (SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.MainMenu && !settingInfo.availableInPause)
			{
				lVisible = false;
			}
			// All three achievement icon names collapse to the Google Play badge permanently on
			// the SettingInfo, and the label switches between "LogOut" and "Login" to follow the
			// current sign-in state.
			if (settingInfo.iconName == "##GAMECENTER##" || settingInfo.iconName == "ButtonIcon_GooglePlayBadge" || settingInfo.iconName == "ButtonIcon_GameCenter")
			{
				settingInfo.iconName = "ButtonIcon_GooglePlayBadge";
				if (SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn)
				{
					settingInfo.settingName = "LogOut";
				}
				else
				{
					settingInfo.settingName = "Login";
				}
			}
			gameObject.SetActive(lVisible);
			SettingsPanel component = gameObject.GetComponent<SettingsPanel>();
			component.mainName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(settingInfo.settingName);
			SingletonMonoBehaviour<UI>.Instance.SetSprite(component.mainIcon, settingInfo.iconName);
			// The click target gets this SettingInfo as its argument, so SettingChanged knows
			// which row fired.
			EventDelegate eventDelegate = new EventDelegate(this, "SettingChanged");
			eventDelegate.parameters[0].value = settingInfo;
			// Both click lists are cleared first because refreshes reuse rows and would otherwise
			// stack duplicate handlers.
			component.toggleButton.onClick.Clear();
			component.buttonMain.onClick.Clear();
			// Differing enabled and disabled labels mark the row as a toggle; equal labels make it
			// a plain button.
			if (settingInfo.buttonNameDisabled != settingInfo.buttonNameEnabled)
			{
				if (settingInfo.currentValue == null)
				{
					Debug.LogError("Setting doesn't have currentValue setup to get and set it's current state. Setting:" + settingInfo.settingName);
				}
				component.buttonMain.gameObject.SetActive(false);
				component.toggleContainer.gameObject.SetActive(true);
				// The setting's own handler is added before SettingChanged, so the value has
				// already changed when the refresh is requested.
				component.toggleButton.onClick.Add(settingInfo.onClick);
				component.toggleButton.onClick.Add(eventDelegate);
			}
			else
			{
				component.buttonMain.gameObject.SetActive(true);
				component.toggleContainer.gameObject.SetActive(false);
				component.buttonMain.onClick.Add(settingInfo.onClick);
				component.buttonMain.onClick.Add(eventDelegate);
				component.buttonMain.enabled = !settingInfo.oneShotActivated;
			}
			// An activated one-shot row is drawn at half alpha with its tick showing.
			component.buttonAlpha.alpha = ((!settingInfo.oneShotActivated) ? 1f : 0.5f);
			component.buttonTick.SetActive(settingInfo.oneShotActivated);
			if (settingInfo.currentValue.isValid && (bool)settingInfo.currentValue.Get())
			{
				component.buttonBackground.color = (component.mainBackground.color = m_enabledColour);
				component.buttonLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(settingInfo.buttonNameEnabled);
				// Freshly built rows assign the slider value directly, while refreshed rows go
				// through SetValue.
				if (rebuild)
				{
					component.toggleSlider.value = 1f;
				}
				else
				{
					component.toggleSlider.SetValue(1f);
				}
			}
			else
			{
				component.buttonBackground.color = (component.mainBackground.color = m_disabledColour);
				component.buttonLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(settingInfo.buttonNameDisabled);
				if (rebuild)
				{
					component.toggleSlider.value = 0f;
				}
				else
				{
					component.toggleSlider.SetValue(0f);
				}
			}
			// One-shot rows and rows without a valid property ignore the on/off colours and always
			// use the enabled background with the toggle button colour.
			if (settingInfo.oneShot || !settingInfo.currentValue.isValid)
			{
				component.mainBackground.color = m_enabledColour;
				component.buttonBackground.color = m_toggleColour;
			}
		}
		if (m_VersionLabel != null)
		{
			string data = BuildConfig.GetData("AppVersion");
			string data2 = BuildConfig.GetData("BuildNumber");
			// The label only shows when both build values exist; for example AppVersion "2.1" and
			// BuildNumber "45" give "v2.1.45".
			if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(data2))
			{
				m_VersionLabel.gameObject.SetActive(false);
			}
			else
			{
				m_VersionLabel.gameObject.SetActive(true);
				m_VersionLabel.text = string.Format("v{0}.{1}", data, data2);
			}
		}
		if (m_UIDLabel != null)
		{
			string anonymousIdentifier = FuzzNetClient.AnonymousIdentifierManager.AnonymousIdentifier;
			m_UIDLabel.text = anonymousIdentifier;
		}
	}

	private void SettingChanged(SettingInfo setting)
	{
		// This only sets flags; Update does the rebuild next frame while the screen is active, so
		// several changes in one frame lead to one refresh.
		if (setting.oneShot)
		{
			setting.oneShotActivated = true;
		}
		m_UpdatePanelPending = true;
	}

	public bool SignedInToFacebook
	{
		get
		{
			// Requires both an online connection and a Facebook login.
			return FuzzNetClient.ConnectivityMonitor.Primary.CurrentlyOnline && FacebookLoginManager.Singleton.IsLoggedIn();
		}
	}

	public void SettingsFacebookCallback()
	{
		if (!FacebookLoginManager.Singleton.IsLoggedIn())
		{
			MetricsManager.LogEvent("Settings_Facebook_Login");
			// After a successful login the rows are refreshed at once rather than through the
			// pending flag.
			UiInstance.MainMenuFacebookCallback(delegate(FuzzNetClient.Facebook.SignIn.ConnectFacebook lConnectFacebookRequest)
			{
				if (lConnectFacebookRequest.fuzznetError == null)
				{
					UpdateSettingsPanels(false);
					MetricsManager.LogEvent("Settings_Facebook_LoggedIn");
				}
			});
		}
		else
		{
			MetricsManager.LogEvent("Settings_Facebook_Logout");
			FacebookLoginManager.Singleton.DisconnectFacebook(SingletonMonoBehaviour<GameController>.Instance.fuzzNetter, delegate(bool success)
			{
				if (success)
				{
					MetricsManager.LogEvent("Settings_Facebook_LoggedOut");
					// The logout path defers its refresh to Update, then tells the challenge
					// manager about the logout.
					m_UpdatePanelPending = true;
					UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Facebook), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.LoggedOut));
					SingletonMonoBehaviour<ChallengeManager>.Instance.RespondToFacebookLogout();
				}
				else
				{
					UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Facebook));
				}
			});
		}
	}

	public void SettingsSoundCallback()
	{
		SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled = !SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled;
	}

	public void SettingsMusicCallback()
	{
		SingletonMonoBehaviour<AudioController>.Instance.musicEnabled = !SingletonMonoBehaviour<AudioController>.Instance.musicEnabled;
	}

	public void SettingsRestoreCallback()
	{
		// The wait panel offers a cancel button; both the cancel and result handlers are
		// subscribed before the restore starts so neither can be missed.
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(true);
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += p_CancelButtonCallback;
		Unibiller.onTransactionsRestored += p_RestorePurchaseCallback;
		Unibiller.restoreTransactions();
	}

	private void p_RestorePurchaseCallback(bool lResult)
	{
		// Each exit path unsubscribes both handlers and hides the wait panel, so a later restore
		// does not fire these handlers twice.
		Unibiller.onTransactionsRestored -= p_RestorePurchaseCallback;
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= p_CancelButtonCallback;
		if (lResult)
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RestorePurchases), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Restore_Successful));
		}
		else
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RestorePurchases), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Restore_Failed));
		}
	}

	private void p_CancelButtonCallback()
	{
		// Cancelling only stops listening and closes the wait panel; nothing here stops the
		// restore itself.
		Unibiller.onTransactionsRestored -= p_RestorePurchaseCallback;
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= p_CancelButtonCallback;
	}

	private void Update()
	{
		// While the screen is inactive, a pending refresh waits until it becomes active again.
		if (!IsScreenActive)
		{
			return;
		}
		if (m_UpdatePanelPending)
		{
			UpdateSettingsPanels(false);
			m_UpdatePanelPending = false;
		}
		if (m_RestoringiOSTransactions)
		{
			// Polled every frame; clearing the flag on completion or failure makes sure the result
			// message appears only once.
			if (FFInAppPurchaseIOS.HasRestorePurchasesCompleted())
			{
				m_RestoringiOSTransactions = false;
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RestorePurchases), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Finished));
				SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Wait");
			}
			else if (FFInAppPurchaseIOS.HasRestorePurchasesFailed())
			{
				m_RestoringiOSTransactions = false;
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.NeedConnection));
				SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Wait");
			}
		}
	}

	public void SettingsCreditsCallback()
	{
	}

	public void SettingsSuggestionCallback()
	{
	}

	public void SettingsTutorialCallback()
	{
		// A reset is only possible once the tutorial has been completed; otherwise the click does
		// nothing.
		if (SingletonMonoBehaviour<GameController>.Instance.tutorialComplete)
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting("Tutorial_Tilt", 0);
			SingletonMonoBehaviour<GameController>.Instance.ResetTutorial();
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TutorialTitle), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TutorialReset));
			UiInstance.FrontendCharacterUpdate();
		}
	}

	public void SettingsStatsCallback()
	{
		if (!SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn)
		{
			// Sign-in reports back through FFAchievementManagerCallback, which schedules a refresh
			// whatever the result so the Login/LogOut label can update.
			SingletonMonoBehaviour<FFAchievementManager>.Instance.SignIn(FFAchievementManagerCallback);
		}
		else
		{
			SingletonMonoBehaviour<FFAchievementManager>.Instance.SignOut();
		}
	}

	public void FFAchievementManagerCallback(bool Result)
	{
		Debug.Log("FFAchievementManagerCallback = " + Result);
		m_UpdatePanelPending = true;
	}

	public void SettingsLanguageCallback()
	{
		UISingletonScreen<LanguagePopup>.Instance.ShowMenu();
	}

	public void SettingsDebugCallback()
	{
		MoonBug.Show();
	}

	public void ButtonOpenRedeemCode()
	{
		UISingletonScreen<RedeemCodePanel>.Instance.ShowMenu();
	}

	public void ChangeCountryCallback()
	{
		UISingletonScreen<FlagSelection>.Instance.ShowMenu();
	}
}
