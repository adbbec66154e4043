using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ScoringTests
{
	/// <summary>
	/// A run whose HUD floats hit texts (a pool of BallHitText prefabs over the game camera) and
	/// whose 10-point targets are tinted red.
	/// </summary>
	static RunScene Run()
	{
		RunScene lScene = RunScene.Create(s =>
		{
			s.Camera.mainCamera.gameObject.tag = "MainCamera";
			GameObject lText = EngineLoop.CreatePrefab("TargetHitText");
			SceneBuilder.Add<BallHitText>(lText, t =>
			{
				UILabel lLabel = SceneBuilder.Add<UILabel>("Hit", lText.transform);
				SceneBuilder.Set(t, "m_HitLabel", lLabel);
				SceneBuilder.Set(t, "m_ColourWidgets", new UIWidget[] { lLabel });
				SceneBuilder.Set(t, "m_MovementTweens", new TweenPosition[] { SceneBuilder.Add<TweenPosition>("Float", lText.transform) });
				Type lData = typeof(BallText).GetNestedType("MovementData", BindingFlags.NonPublic);
				SceneBuilder.Set(t, "m_MovementDatas", Array.CreateInstance(lData, 1));
			});
			Type lPoolType = typeof(GenericTextPage).GetNestedType("GenericTextPool", BindingFlags.NonPublic);
			Array lPools = Array.CreateInstance(lPoolType, 1);
			object lPool = Activator.CreateInstance(lPoolType);
			SceneBuilder.Set(lPool, "m_Type", GenericTextPage.eGenericTextType.TargetHit);
			SceneBuilder.Set(lPool, "m_Prefab", lText);
			lPools.SetValue(lPool, 0);
			SceneBuilder.Add<GenericTextPage>("GenericText", s.UiRoot, p => SceneBuilder.Set(p, "m_Pools", lPools));
			SceneBuilder.Add<TieredTargetController>("TieredTargets", null, c => SceneBuilder.Set(c, "m_TieredColours", new[] { new TieredTargetController.TieredTargetColour { m_AwardedPoints = 10, m_Colour = Color.red } }));
		});
		lScene.StartRun();
		EngineLoop.Step();
		return lScene;
	}

	static BallHitText[] Shown()
	{
		return Array.FindAll(GenericTextPage.Instance.GetComponentsInChildren<BallHitText>(true), t => t.gameObject.activeSelf);
	}

	static UILabel Label(BallHitText pText)
	{
		return (UILabel)SceneBuilder.Get(pText, "m_HitLabel");
	}

	[Fact]
	public void TenHitsInARowRaiseTheMultiplierAndEachHitFloatsItsPoints()
	{
		RunScene lScene = Run();
		int lScore = (int)lScene.Ui.m_Score;

		for (int i = 0; i < 10; i++)
			lScene.Pickups.OnPickup(null, "Pickup_PointsLarge", true);
		BallHitText[] lTexts = Shown();
		Assert.Equal(8, lTexts.Length);
		Assert.All(lTexts, t => Assert.Equal("+10", Label(t).text));
		Assert.All(lTexts, t => Assert.Equal(Color.red, Label(t).color));
		EngineLoop.StepSeconds(1.5f);
		Assert.Empty(Shown());

		lScene.Pickups.OnPickup(null, "Pickup_PointsLarge", true);

		Assert.Equal(10 * 10 + 20, GamePoints.points);
		Assert.Equal(2, GamePoints.pointsMultiplier);
		Assert.Equal(11, GamePoints.pointsRaw);
		Assert.True((int)lScene.Ui.m_Score >= lScore + 120);
		Assert.Equal(11, GameStats.Get(GameStats.eGameStat.TotalTargetsHit));
		Assert.Equal("+20", Label(Assert.Single(Shown())).text);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void MultiplierStopsAtTenAndALostComboFallsBackToTheScoreBoostsFloor()
	{
		RunScene lScene = Run();

		for (int i = 0; i < 120; i++)
			GamePoints.AddPoints(1);
		Assert.Equal(10, GamePoints.pointsMultiplier);
		Assert.Equal(10, GamePoints.pointsConcurrent);

		GamePoints.SetMinMultiplier(5);
		GamePoints.LoseMultiplier();

		Assert.Equal(5, GamePoints.pointsMultiplier);
		Assert.Equal(0, GamePoints.pointsConcurrent);
		Assert.Equal(1, GamePoints.pointsMultiplierRaw);
	}

	[Fact]
	public void RunEndAddsToTheLifetimeStatsAndKeepsTheBestRun()
	{
		RunScene lScene = RunScene.Create();
		User.Instance.SetSetting("GameStat_TopRun", 100000);
		User.Instance.SetSetting("GameStat_TotalRunsCompleted", 4);
		lScene.StartRun();
		EngineLoop.StepSeconds(2.0f);
		int lDistance = (int)lScene.Ui.m_Distance;

		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step(3);

		Assert.Equal(5, GameStats.Get(GameStats.eGameStat.TotalRunsCompleted));
		Assert.Equal(100000, GameStats.Get(GameStats.eGameStat.TopRun));
		int lStored;
		User.Instance.GetSetting("GameStat_TotalDistance", out lStored);
		Assert.Equal(lDistance, lStored);
		Assert.True(lDistance > 10);
	}
}
