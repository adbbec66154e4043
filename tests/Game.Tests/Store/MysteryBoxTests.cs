using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The mystery box: a prize drawn by the weights of its rarities and prizes, and paid out.
/// </summary>
public class MysteryBoxTests
{
	static MysteryBoxPrizeDistribution.MysteryBoxPrize Prize(string pId, float pWeight, int pMin, int pMax)
	{
		return new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = pId, probability = pWeight, quantityMin = pMin, quantityMax = pMax };
	}

	static MysteryBoxPrizeDistribution.Rarities Rarity(float pWeight, params MysteryBoxPrizeDistribution.MysteryBoxPrize[] pPrizes)
	{
		return new MysteryBoxPrizeDistribution.Rarities { probability = pWeight, prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>(pPrizes) };
	}

	/// <summary>
	/// The scene's mystery box with the given standard table, and the current character (who
	/// may hold at most 5 tokens).
	/// </summary>
	static MysteryBoxManager Box(params MysteryBoxPrizeDistribution.Rarities[] pRarities)
	{
		StoreScene.Build();
		CharacterManager lCharacters = SceneBuilder.Add<CharacterManager_Welrovio>("CharacterManager");
		lCharacters.enabled = false;
		SceneBuilder.Set(lCharacters, "m_CurrentCharacter", new CharacterManager.CharacterData { m_Name = "Hugo", m_MaxTokens = 5 });
		MysteryBoxManager lBox = SceneBuilder.Add<MysteryBoxManager>("MysteryBox");
		lBox.mysteryBoxPrizes.m_rarities = new List<MysteryBoxPrizeDistribution.Rarities>(pRarities);
		EngineLoop.Step();
		Random.InitState(7);
		return lBox;
	}

	static Dictionary<string, int> Draw(MysteryBoxManager pBox, int pCount)
	{
		Dictionary<string, int> lDrawn = new Dictionary<string, int>();
		for (int i = 0; i < pCount; i++)
		{
			string lId = pBox.GenerateRandomPrize().m_Id;
			lDrawn[lId] = (lDrawn.ContainsKey(lId) ? lDrawn[lId] : 0) + 1;
		}
		return lDrawn;
	}

	[Fact]
	public void APrizeIsDrawnByItsWeightsAndPaidOut()
	{
		MysteryBoxManager lBox = Box(Rarity(3f, Prize("MysteryBox_Coin", 2f, 100, 200)), Rarity(1f, Prize("MysteryBox_Gem", 4f, 1, 3), Prize("MysteryBox_StartBoost", 4f, 1, 2)));

		Dictionary<string, int> lDrawn = Draw(lBox, 800);
		Assert.InRange(lDrawn["MysteryBox_Coin"], 540, 660);
		Assert.InRange(lDrawn["MysteryBox_Gem"], 60, 140);
		Assert.InRange(lDrawn["MysteryBox_StartBoost"], 60, 140);

		MysteryBoxPrizeDistribution.MysteryBoxPrize lPrize;
		do
		{
			lPrize = lBox.GenerateRandomPrize();
		}
		while (lPrize.m_Id != "MysteryBox_Coin");
		Assert.InRange(lPrize.quantityAwarded, 100, 199);
		lBox.RewardPlayerForPrize(lPrize);
		Assert.Equal(lPrize.quantityAwarded, SocialWorld.Balance("Currency_Coins"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ATokenPrizeIsDrawnAgainOnceTheCharacterHoldsAllTheTokens()
	{
		MysteryBoxManager lBox = Box(Rarity(1f, Prize("MysteryBox_Token", 1f, 1, 2), Prize("MysteryBox_Coin", 1f, 10, 20)));
		Assert.True(Draw(lBox, 100).ContainsKey("MysteryBox_Token"));

		User.Instance.SetSetting("Tokens_Hugo", 5);
		Assert.Equal(new[] { "MysteryBox_Coin" }, new List<string>(Draw(lBox, 100).Keys).ToArray());
	}
}
