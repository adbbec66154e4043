/*
 * Drives the settings screen end to end from a booted game. OpenSettings waits for the main menu,
 * clicks its Settings button and returns the row table, and ClickRow clicks whichever control a
 * row shows. Each test checks one row by its fixed index (0 sound, 2 Facebook, 3 game services, 4
 * restore, 5 tutorial, 7 country, 8 redeem code). The checks cover audio flags, stored user
 * settings, login state, the message screen and the text labels. A last test opens the same screen
 * from the pause menu during a run.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The settings screen of the host's scene, opened by the main menu's Settings button: a row for
/// each of its handlers, each row's click doing its job.
/// </summary>
public class SettingsScreenTests
{
	/// <summary>Starts the program, clicks the main menu's Settings button and gives the rows.</summary>
	internal static Transform OpenSettings()
	{
		BootTests.Start();
		// The wait is on the controller state rather than a fixed frame count, so the test does
		// not depend on how many frames the boot takes.
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		UIScene.Click(UI.Instance.GetButton("SettingsButton"));
		// Two steps pass before the table is read so that the screen has built its rows.
		EngineLoop.Step(2);
		return UISingletonScreen<SettingsScreen>.Instance.m_table.transform;
	}

	/// <summary>Clicks the row's plain button (or its toggle) and steps a frame.</summary>
	internal static void ClickRow(Transform pRows, int pIndex)
	{
		SettingsPanel lRow = pRows.GetChild(pIndex).GetComponent<SettingsPanel>();
		// Toggle rows have buttonMain inactive, so activeSelf selects the toggle for those rows.
		UIScene.Click(lRow.buttonMain.gameObject.activeSelf ? lRow.buttonMain : lRow.toggleButton);
		EngineLoop.Step();
	}

	static string MessageText()
	{
		return UI.Instance.GetLabel("ManagedLabel MessageMessage").text;
	}

	[Fact]
	public void SettingsButtonListsARowPerSettingAndTheSoundToggleTurnsSoundOff()
	{
		Transform lRows = OpenSettings();

		Assert.True(UISingletonScreen<SettingsScreen>.Instance.IsScreenActive);
		Assert.Equal(UISingletonScreen<SettingsScreen>.Instance.AllSettings.Length, lRows.childCount);
		SettingsPanel lSound = lRows.GetChild(0).GetComponent<SettingsPanel>();
		Assert.Equal("Sound", lSound.mainName.text);
		Assert.Equal("Yes", lSound.buttonLabel.text);
		Assert.True(lSound.toggleContainer.activeSelf);
		// Rows are laid out downward, so the second row has a smaller local y than the first.
		Assert.True(lRows.GetChild(1).localPosition.y < lRows.GetChild(0).localPosition.y);

		// The sound toggle turns off only sound effects: music stays enabled, and the off state is
		// also stored as the "Sound" user setting.
		ClickRow(lRows, 0);

		Assert.False(SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled);
		bool lStored;
		Assert.True(User.Instance.GetSetting("Sound", out lStored));
		Assert.False(lStored);
		Assert.True(SingletonMonoBehaviour<AudioController>.Instance.musicEnabled);
		Assert.Equal("No", lSound.buttonLabel.text);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheGameServicesRowSignsInAndThenShowsLogOut()
	{
		Transform lRows = OpenSettings();
		SettingsPanel lRow = lRows.GetChild(3).GetComponent<SettingsPanel>();
		Assert.Equal("Login", lRow.mainName.text);

		ClickRow(lRows, 3);
		// An extra step gives the sign-in answer a frame to arrive before the row's label is read.
		EngineLoop.Step();

		Assert.True(SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn);
		Assert.Equal("Log Out", lRow.mainName.text);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheRestoreRowWaitsForTheBillingAnswerAndTellsWhetherItRestored()
	{
		Transform lRows = OpenSettings();

		// The first restore runs with no payment queued. Billing restores nothing, so the failure
		// message shows, and the wait panel is already hidden when the answer appears.
		ClickRow(lRows, 4);

		Assert.Same(UISingletonScreen<Message>.Instance, UIScreenBase.TopScreen);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Restore_Failed), MessageText());
		Assert.False(UI.Instance.GetPanel("Wait").gameObject.activeSelf);
		// The message is dismissed so that the second click starts from the settings screen again.
		UIScene.Answer("Tick");

		// PayNext queues a purchase for the next billing request, which turns the same click into
		// the success message.
		Unibiller.PayNext();
		ClickRow(lRows, 4);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Restore_Successful), MessageText());
		Assert.False(UI.Instance.GetPanel("Wait").gameObject.activeSelf);
	}

	[Fact]
	public void TheTutorialRowResetsTheTutorialOnceItIsDone()
	{
		Transform lRows = OpenSettings();
		// The row is tested from the completed state, so the flag is set true before the click.
		GameController.Instance.tutorialComplete = true;

		ClickRow(lRows, 5);

		Assert.False(GameController.Instance.tutorialComplete);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.TutorialReset), MessageText());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheCountryRowListsTheFlagsByCountryNameAndSavesThePickedOne()
	{
		Transform lRows = OpenSettings();

		ClickRow(lRows, 7);
		// Three steps let the flag screen open and fill its table.
		EngineLoop.Step(3);

		FlagSelection lFlags = UISingletonScreen<FlagSelection>.Instance;
		Assert.True(lFlags.IsScreenActive);
		// There are eight flags, and their label texts must already be in the order that OrderBy
		// gives with the default string comparer.
		Assert.Equal(8, lFlags.m_table.transform.childCount);
		string[] lNames = System.Array.ConvertAll(lFlags.m_table.GetComponentsInChildren<UILabel>(), l => l.text);
		Assert.Equal(System.Linq.Enumerable.OrderBy(lNames, n => n), lNames);
		// France is found by its localised "country_fr" name, so the pick does not depend on where
		// that name sorts.
		UILabel lFrance = System.Array.Find(lFlags.m_table.GetComponentsInChildren<UILabel>(), l => l.text == LocalisationManager.Instance.GetLocalisation("country_fr"));
		// Each flag's button is a sibling of its label under the same parent.
		UIScene.Click(lFrance.transform.parent.GetComponentInChildren<UIButton>());

		string lFlag;
		Assert.True(User.Instance.GetSetting("Flag", out lFlag));
		// The pick saves the two-letter code under "Flag", swaps the shown texture and closes the
		// screen.
		Assert.Equal("fr", lFlag);
		Assert.Equal("fr", lFlags.m_CurrentFlagTexture.name);
		Assert.False(lFlags.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheRedeemCodeRowsPanelRedeemsACodeOnceRefusingAnEmptyOrUnknownCode()
	{
		Transform lRows = OpenSettings();
		ClickRow(lRows, 8);
		Assert.True(UI.Instance.GetPanel("RedeemCode").gameObject.activeSelf);
		UIInput lInput = UI.Instance.GetPanel("RedeemCode").GetComponentInChildren<UIInput>();
		UILabel lAnswer = UI.Instance.GetLabel("RedeemCodeAnswer");
		int lCoins = SocialWorld.Balance("Currency_Coins");
		// Each call sets the input, clicks the Redeem button, waits three frames and returns the
		// answer label, so it is one full round trip.
		System.Func<string, string> lRedeem = pCode =>
		{
			lInput.value = pCode;
			UIScene.Click(UI.Instance.GetButton("RedeemCodeButton"));
			EngineLoop.Step(3);
			return lAnswer.text;
		};

		// A whitespace-only code gets no answer at all: the label stays empty.
		Assert.Equal(string.Empty, lRedeem(" "));
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_Accepted), lRedeem("WELCOME"));
		Assert.Equal(lCoins + 500, SocialWorld.Balance("Currency_Coins"));
		// WELCOME grants 500 coins only the first time. The repeat and the unknown NOCODE are both
		// refused, so the balance stays at its starting value plus 500.
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_AlreadyRedeemed), lRedeem("WELCOME"));
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_DoesNotExist), lRedeem("NOCODE"));
		Assert.Equal(lCoins + 500, SocialWorld.Balance("Currency_Coins"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheFacebookRowLogsInAndThenOffersToLogOut()
	{
		Transform lRows = OpenSettings();
		// The connectivity monitor must report online before the row is clicked, so the test waits
		// for that state first.
		BootTests.StepUntil(() => FuzzNetClient.ConnectivityMonitor.Primary.CurrentlyOnline);
		SettingsPanel lRow = lRows.GetChild(2).GetComponent<SettingsPanel>();
		Assert.Equal("Login", lRow.buttonLabel.text);

		ClickRow(lRows, 2);
		EngineLoop.Step(3);

		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());
		Assert.Equal("Log Out", lRow.buttonLabel.text);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ThePauseMenusSettingsListOnlyTheRowsAvailableInARun()
	{
		GameController lGame = GameControllerTests.Boot();
		GameControllerTests.Play(lGame);

		EngineLoop.StepSeconds(0.5f);
		UIScene.Click(UI.Instance.GetButton("PauseButton"));
		UIScene.Click(UI.Instance.GetButton("PauseSettingsButton"));
		EngineLoop.Step(2);

		Transform lRows = UISingletonScreen<SettingsScreen>.Instance.m_table.transform;
		Assert.Equal(UISingletonScreen<SettingsScreen>.Instance.AllSettings.Length, lRows.childCount);
		Assert.True(lRows.GetChild(0).gameObject.activeSelf);
		Assert.True(lRows.GetChild(1).gameObject.activeSelf);
		// All rows exist, but only two are active. GetComponentsInChildren skips inactive objects
		// by default, so it counts 2.
		Assert.Equal(2, lRows.GetComponentsInChildren<SettingsPanel>().Length);
		// Time stays frozen while the pause menu's settings are open.
		Assert.Equal(0f, Time.timeScale);
	}
}
