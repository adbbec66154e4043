using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using MessageScreens;
using UnityEngine;
using Xunit;

/// <summary>
/// The message manager: the messages the game queues (an event's prizes, a flash sale) shown on the
/// main menu one at a time, most important first, within the menu's limit, each kept back by its own
/// rules (the tutorial, the runs played, the hours since it was last closed).
/// </summary>
public class MessageQueueTests
{
	private readonly MessageManager.MessageTypeData m_Prizes;
	private readonly MessageManager.MessageTypeData m_Sale;
	private readonly EventPrizePopup m_PrizePopup;
	private readonly FlashSalePopup m_SalePopup;
	private readonly FlashSaleMgr m_Sales;

	public MessageQueueTests()
	{
		SocialWorld.Boot();
		// The prizes before the sale, both on the main menu, which shows up to five messages a
		// visit; the menu's other messages turned off here.
		foreach (MessageManager.MessageTypeData lType in MessageManager.Instance.MessagePriorities)
		{
			lType.disabled = lType.typeName != "EventPrizePopup" && lType.typeName != "FlashSale";
		}
		m_Prizes = MessageManager.Instance.MessagePriorities.Find(t => t.typeName == "EventPrizePopup");
		m_Sale = MessageManager.Instance.MessagePriorities.Find(t => t.typeName == "FlashSale");
		m_Sale.displayBlackout = 24;
		m_PrizePopup = UISingletonScreen<EventPrizePopup>.Instance;
		m_SalePopup = UISingletonScreen<FlashSalePopup>.Instance;
		m_Sales = FlashSaleMgr.Instance;
		// The player has left the menu.
		MainMenuScreen.Instance.HideMenu();
		User.Instance.SetSetting("Currency_Coins", 0);
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The event's prizes arrive and a flash sale starts while the player is away from the menu.
	/// </summary>
	private void PrizesAndSale()
	{
		m_PrizePopup.AddPrizes(new List<ItemRewarder.RewardData> { new ItemRewarder.RewardData { m_RewardType = ItemRewarder.REWARD.Coin, m_Amount = 300 } });
		m_Sales.OnBulletin(new SalesBulletin { Identifier = "sale1", TimeWindow = 60 * 60 * 1000 });
	}

	private static void BackToTheMenu()
	{
		MainMenuScreen.Instance.ShowMenu();
		EngineLoop.Step(2);
	}

	[Fact]
	public void QueuedMessagesAreShownOnTheMenuOneAtATimeMostImportantFirst()
	{
		GameController.Instance.tutorialComplete = true;
		PrizesAndSale();
		EngineLoop.Step(2);
		Assert.False(m_PrizePopup.IsScreenActive);

		BackToTheMenu();
		Assert.True(m_PrizePopup.IsScreenActive);
		Assert.False(m_SalePopup.IsScreenActive);
		Assert.Equal(300, SocialWorld.Balance("Currency_Coins"));

		m_PrizePopup.HideMenu();
		EngineLoop.Step(2);
		Assert.True(m_SalePopup.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void MessagesWaitForTheTutorialAndForTheRunsTheirTypeAsksFor()
	{
		m_Sale.firstShownRuns = 2;
		PrizesAndSale();
		BackToTheMenu();
		Assert.False(m_PrizePopup.IsScreenActive);

		m_Prizes.allowBeforeTutorial = true;
		BackToTheMenu();
		Assert.True(m_PrizePopup.IsScreenActive);
		m_PrizePopup.HideMenu();

		// A run before the tutorial's end does not count; two after it do.
		MessageManager.Instance.OnNewRunStarted();
		GameController.Instance.tutorialComplete = true;
		MessageManager.Instance.OnNewRunStarted();
		BackToTheMenu();
		Assert.False(m_SalePopup.IsScreenActive);
		MessageManager.Instance.OnNewRunStarted();
		BackToTheMenu();
		Assert.True(m_SalePopup.IsScreenActive);
	}

	[Fact]
	public void ClosedMessageIsNotShownAgainWithinItsBlackout()
	{
		GameController.Instance.tutorialComplete = true;
		m_Sales.OnBulletin(new SalesBulletin { Identifier = "sale1", TimeWindow = 60 * 60 * 1000 });
		BackToTheMenu();
		m_SalePopup.HideMenu();
		EngineLoop.Step(2);

		m_Sales.OnBulletin(new SalesBulletin { Identifier = "sale2", TimeWindow = 60 * 60 * 1000 });
		BackToTheMenu();
		Assert.False(m_SalePopup.IsScreenActive);

		// As if it had been closed 25 hours ago.
		long lClosed;
		User.Instance.GetSetting("MM_FlashSale", out lClosed);
		User.Instance.SetSetting("MM_FlashSale", lClosed - 25L * 60 * 60 * 1000);
		BackToTheMenu();
		Assert.True(m_SalePopup.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void MessageWaitsForTheHoursSinceTheFirstPlay()
	{
		GameController.Instance.tutorialComplete = true;
		m_Sale.firstShownHours = 2;
		long lNow = FuzzNetClient.FuzzNetTime.DateTimeToEpoch(System.DateTime.Now, true);
		long lThreeHoursAgo = lNow - 3L * 60 * 60 * 1000;
		m_Sales.OnBulletin(new SalesBulletin { Identifier = "sale1", TimeWindow = 60 * 60 * 1000 });
		User.Instance.SetSetting("FirstPlayedDate", lNow);
		BackToTheMenu();
		Assert.False(m_SalePopup.IsScreenActive);
		User.Instance.SetSetting("FirstPlayedDate", lThreeHoursAgo);
		EngineLoop.Step(2);
		Assert.True(m_SalePopup.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void DelayedMessageShowsAfterItsDelayAndWaitsForTheMenuWhenLeftMeanwhile()
	{
		GameController.Instance.tutorialComplete = true;
		m_Sale.screenData[0].showDelay = 2.0f;
		m_Sales.OnBulletin(new SalesBulletin { Identifier = "sale1", TimeWindow = 60 * 60 * 1000 });
		BackToTheMenu();
		MainMenuScreen.Instance.HideMenu();
		EngineLoop.StepSeconds(3.0f);
		Assert.False(m_SalePopup.IsScreenActive);

		BackToTheMenu();
		Assert.False(m_SalePopup.IsScreenActive);
		EngineLoop.StepSeconds(3.0f);
		Assert.True(m_SalePopup.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	/// <summary>
	/// The server's settings of a message type: shown from the first run and hour, no blackout.
	/// </summary>
	private static Dictionary<string, object> ServerType(string pName)
	{
		return new Dictionary<string, object> { { "MessageType", pName }, { "MinHours", 0L }, { "MinRuns", 0L }, { "FrequencyHours", 0L } };
	}

	[Fact]
	public void ServersMessageSettingsReorderTheMessagesAndLimitTheMenu()
	{
		GameController.Instance.tutorialComplete = true;
		// A newer global configuration: the sale before the prizes, one message a visit.
		Dictionary<string, object> lConfig = Server.Current.GenericConfiguration;
		lConfig["$timestamp"] = (long)lConfig["$timestamp"] + 1;
		lConfig["MessageManagement"] = new Dictionary<string, object>
		{
			{ "MessageSpaceData", new List<object> { new Dictionary<string, object> { { "SpaceName", "MainMenu" }, { "MaxMessagesPerSpace", 1L } } } },
			{ "MessageData", new List<object> { ServerType("FlashSale"), ServerType("EventPrizePopup") } }
		};
		HTR2GlobalConfig.Instance.UpdateGlobalConfig();
		EngineLoop.Step(2);
		PrizesAndSale();

		BackToTheMenu();
		Assert.True(m_SalePopup.IsScreenActive);
		m_SalePopup.HideMenu();
		EngineLoop.Step(2);
		Assert.False(m_PrizePopup.IsScreenActive);

		BackToTheMenu();
		Assert.True(m_PrizePopup.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void BulletinsReachTheirManagersAndAGiftSentTwiceIsKeptOnce()
	{
		GameController.Instance.tutorialComplete = true;
		BulletinManager lBulletins = BulletinManager.Instance;
		bool lLoaded = false;
		lBulletins.OnBulletinsLoaded += () => lLoaded = true;
		FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin lGift = new FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin { Identifier = "gift1" };

		lBulletins.HandleBulletins(new FuzzNetClient.Bulletin.Core.Bulletin[] { lGift, new SalesBulletin { Identifier = "sale1", TimeWindow = 60 * 60 * 1000 }, null, new FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin { Identifier = "gift1" } });
		BackToTheMenu();

		SocialWorld.NoExceptions();
		Assert.True(lLoaded);
		Assert.Same(lGift, Assert.Single(lBulletins.giftList));
		Assert.True(m_SalePopup.IsScreenActive);
	}
}
