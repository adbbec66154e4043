/*
 * Runs the game's advert wrapper after a boot. Adverts need about 12 seconds after boot to become
 * available, so each test waits first. The first test checks that sound effects are off while the
 * completion callback runs, and that afterwards they are back to whatever they were before. The
 * second checks that the waterfall sector is unavailable for the whole of a run.
 */
using BrivaRo.Adverts;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's advert wrapper around the ad manager: what it does to the game around an advert.
/// </summary>
public class AdvertTests
{
	[Fact]
	public void AnAdvertSilencesTheSoundWhileItPlaysAndThenGivesBackTheSettingItFound()
	{
		GameControllerTests.Boot();
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);
		AdvertDisplayResult lResult = AdvertDisplayResult.Unknown;
		bool lSoundDuring = true;

		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.WATERFALL, r => { lResult = r; lSoundDuring = AudioController.Instance.sfxEnabled; });
		EngineLoop.Step(3);

		Assert.Equal(AdvertDisplayResult.Complete, lResult);
		Assert.False(lSoundDuring);
		Assert.True(AudioController.Instance.sfxEnabled);

		// With sound already off before the advert, it stays off afterwards.
		AudioController.Instance.sfxEnabled = false;
		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.WATERFALL);
		EngineLoop.Step(3);
		Assert.False(AudioController.Instance.sfxEnabled);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AdvertsAreLockedForTheWholeRunAndFreedWhenItEnds()
	{
		GameController lGame = GameControllerTests.Boot();
		BootTests.StepUntil(() => MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.WATERFALL), 12f);
		Assert.True(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.WATERFALL));

		GameControllerTests.Play(lGame);
		Assert.False(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.WATERFALL));

		PlayerController.Instance.Death();
		Assert.True(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.WATERFALL));
		Assert.Empty(RunScene.Exceptions());
	}
}
