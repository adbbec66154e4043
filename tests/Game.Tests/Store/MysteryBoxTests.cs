/*
 * Checks the mystery box's draw, its payout and the gift page against the started game. Box swaps
 * in a prize table, runs the manager's Start on it and seeds Unity's random generator, so every
 * later draw in a test repeats from run to run. Draw tallies prize ids over many draws. The
 * assertions then compare those tallies with the weights and check what paying out or collecting a
 * prize adds to the player's balances.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The mystery box: a prize drawn by the weights of its rarities and prizes, and paid out; a
/// friend's gift opened on the gift page.
/// </summary>
public class MysteryBoxTests
{
	/// <summary>
	/// Builds one prize whose weight sits in probability and whose awarded quantity is drawn
	/// between pMin and pMax.
	/// </summary>
	static MysteryBoxPrizeDistribution.MysteryBoxPrize Prize(string pId, float pWeight, int pMin, int pMax)
	{
		return new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = pId, probability = pWeight, quantityMin = pMin, quantityMax = pMax };
	}

	/// <summary>
	/// Builds one rarity tier with its own weight. The tier holds the given prizes in order.
	/// </summary>
	static MysteryBoxPrizeDistribution.Rarities Rarity(float pWeight, params MysteryBoxPrizeDistribution.MysteryBoxPrize[] pPrizes)
	{
		return new MysteryBoxPrizeDistribution.Rarities { probability = pWeight, prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>(pPrizes) };
	}

	/// <summary>
	/// The started game's mystery box with the given standard table, normalised as at its start.
	/// </summary>
	static MysteryBoxManager Box(params MysteryBoxPrizeDistribution.Rarities[] pRarities)
	{
		// The boot has to come first, because the manager instance and its prize table only exist
		// once the game has started.
		GameControllerTests.Boot();
		MysteryBoxManager lBox = MysteryBoxManager.Instance;
		// The whole rarity list is replaced, so only the tiers passed in can be drawn.
		lBox.mysteryBoxPrizes.m_rarities = new List<MysteryBoxPrizeDistribution.Rarities>(pRarities);
		// Start runs after the table is swapped so that it prepares this table rather than the
		// bundled one.
		lBox.Start();
		// Seeding after Start makes the sequence of draws fixed, which keeps the range assertions
		// stable across runs.
		Random.InitState(7);
		return lBox;
	}

	static Dictionary<string, int> Draw(MysteryBoxManager pBox, int pCount)
	{
		Dictionary<string, int> lDrawn = new Dictionary<string, int>();
		for (int i = 0; i < pCount; i++)
		{
			string lId = pBox.GenerateRandomPrize().m_Id;
			// A prize that is never drawn gets no key, so indexing the result by its id throws
			// rather than giving zero.
			lDrawn[lId] = (lDrawn.ContainsKey(lId) ? lDrawn[lId] : 0) + 1;
		}
		return lDrawn;
	}

	[Fact]
	public void APrizeIsDrawnByItsWeightsAndPaidOut()
	{
		// The tier weights are 3 and 1, so the coin tier should come up 3/4 of the time, which is
		// 600 of 800 draws. The gem tier should come up 1/4, which is 200 draws, and its two
		// prizes of weight 4 each split that to about 100. The coin's own weight of 2 has no
		// effect because it is the only prize in its tier.
		MysteryBoxManager lBox = Box(Rarity(3f, Prize("MysteryBox_Coin", 2f, 100, 200)), Rarity(1f, Prize("MysteryBox_Gem", 4f, 1, 3), Prize("MysteryBox_StartBoost", 4f, 1, 2)));

		Dictionary<string, int> lDrawn = Draw(lBox, 800);
		Assert.InRange(lDrawn["MysteryBox_Coin"], 540, 660);
		Assert.InRange(lDrawn["MysteryBox_Gem"], 60, 140);
		Assert.InRange(lDrawn["MysteryBox_StartBoost"], 60, 140);

		MysteryBoxPrizeDistribution.MysteryBoxPrize lPrize;
		// Draws until a coin prize turns up. With the coin tier at 3/4 and a fixed seed, this loop
		// ends after a few draws.
		do
		{
			lPrize = lBox.GenerateRandomPrize();
		}
		while (lPrize.m_Id != "MysteryBox_Coin");
		// The upper bound is 199, not the table's 200, so the test expects quantityMax itself
		// never to be awarded.
		Assert.InRange(lPrize.quantityAwarded, 100, 199);
		lBox.RewardPlayerForPrize(lPrize);
		// The game starts with zero coins, so after the payout the balance equals exactly the
		// awarded quantity.
		Assert.Equal(lPrize.quantityAwarded, SocialWorld.Balance("Currency_Coins"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ATokenPrizeIsDrawnAgainOnceTheCharacterHoldsAllTheTokens()
	{
		MysteryBoxManager lBox = Box(Rarity(1f, Prize("MysteryBox_Token", 1f, 1, 2), Prize("MysteryBox_Coin", 1f, 10, 20)));
		// Before the character holds any tokens, at least one of 100 draws gives the token prize.
		Assert.True(Draw(lBox, 100).ContainsKey("MysteryBox_Token"));

		// Setting the character's token count to MaxTokens makes token draws get redrawn. After
		// that, the coin is the only id that can come out.
		User.Instance.SetSetting("Tokens_" + CharacterManager.Instance.CharacterName, CharacterManager.Instance.MaxTokens);
		Assert.Equal(new[] { "MysteryBox_Coin" }, new List<string>(Draw(lBox, 100).Keys).ToArray());
	}

	[Fact]
	public void AFriendsGiftIsOpenedOnTheGiftPageAndItsPrizeCollected()
	{
		GameControllerTests.Boot();
		// A gift bulletin as the server would send it. Its GiftType names a mystery-box prize id
		// and its Quantity is what collecting pays.
		FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin lGift = new FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin { Identifier = "gift1", GiftType = "MysteryBox_Coin", Quantity = 300 };
		lGift.Sender.DisplayName = "Alex";

		GiftBoxRewardPage.OpenMenu(new List<FuzzNetClient.HugoTrollRace2.Gifting.GiftBulletin> { lGift });
		// The page needs a few frames to build before its labels are filled.
		EngineLoop.Step(5);
		GiftBoxRewardPage lPage = UI.Instance.GetPanel("GiftBoxReward").GetComponent<GiftBoxRewardPage>();
		Assert.Equal("Alex", lPage.senderName.text);
		UIScene.Click(lPage.transform.Find("ManagedSprite GiftBoxRewardCollect Reward").GetComponent<UIButton>());
		// Collecting takes time to complete, so the balance is read only after 1.5 seconds of game
		// time.
		EngineLoop.StepSeconds(1.5f);
		Assert.Equal(300, SocialWorld.Balance("Currency_Coins"));

		// Tapping to continue closes the gift page and brings the main menu back.
		UIScene.Click(lPage.transform.Find("ManagedSprite GiftBoxReward TapContinue").GetComponent<UIButton>());
		EngineLoop.Step(2);
		Assert.False(lPage.gameObject.activeSelf);
		Assert.True(MainMenuScreen.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
