/*
 * Drives the Fyber advert provider through the engine loop. Each test resets the loop, creates and
 * initialises the provider, lets about ten seconds pass so adverts can be fetched, then checks
 * availability and the result passed to the show callback.
 */
using System.Collections.Generic;
using BrivaRo.Adverts;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's Fyber advert provider, with the advert service's stand-in behind it.
/// </summary>
public class FFFyberTests
{
	static FFFyber StartProvider()
	{
		EngineLoop.Reset();
		FFFyber lFyber = FFFyber.GetOrCreateGameObject(null);
		lFyber.init(new Dictionary<string, object> { { "appId", "app" }, { "securityToken", "token" } }, new string[0]);
		return lFyber;
	}

	[Fact]
	public void ARewardedVideoIsFetchedShownAndWatchedToTheEnd()
	{
		FFFyber lFyber = StartProvider();
		// Ten and a half seconds is enough for the first rewarded video to arrive. Before that,
		// showAd reports NotReady, as the second test shows.
		EngineLoop.StepSeconds(10.5f);
		Assert.True(lFyber.isAvailable(FFAdSector.AdType.RewardedVideo, "SaveMe"));

		List<AdvertDisplayResult> lResults = new List<AdvertDisplayResult>();
		lFyber.showAd(FFAdSector.AdType.RewardedVideo, "SaveMe", lResults.Add);
		EngineLoop.Step(2);

		Assert.Equal(new[] { AdvertDisplayResult.Complete }, lResults);
		// The advert is still available straight after a completed showing.
		Assert.True(lFyber.isAvailable(FFAdSector.AdType.RewardedVideo, "SaveMe"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void NoAdvertIsShownBeforeOneIsFetchedOrWhileTheGameLocksAdverts()
	{
		FFFyber lFyber = StartProvider();
		List<AdvertDisplayResult> lResults = new List<AdvertDisplayResult>();

		lFyber.showAd(FFAdSector.AdType.Interstitial, "Menu", lResults.Add);
		EngineLoop.StepSeconds(10.5f);
		lFyber.setGameLock(true);
		// The advert is fetched but the game has locked adverts, so this call is refused just like
		// the first, unfetched one.
		lFyber.showAd(FFAdSector.AdType.Interstitial, "Menu", lResults.Add);

		Assert.Equal(new[] { AdvertDisplayResult.NotReady, AdvertDisplayResult.NotReady }, lResults);
		lFyber.setGameLock(false);
		Assert.True(lFyber.isAvailable(FFAdSector.AdType.Interstitial, "Menu"));
	}
}
