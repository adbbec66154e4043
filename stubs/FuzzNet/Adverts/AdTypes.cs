// Stand-in for the studio's advert library (BrivaRo.Adverts) that the game server client
// library's advert manager is built on: the result of showing an advert, the provider and manager
// interfaces, and the advert sector.
using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	/// <summary>
	/// How showing an advert ended. The game's files name the end "watched to the end" in several
	/// ways; they are one value.
	/// </summary>
	public enum AdvertDisplayResult
	{
		Complete,
		Skipped,
		Failed,
		NotReady,
		Unknown,
		Success = Complete,
		FINISHED = Complete,
		Completed = Complete,
		SHOWN = Complete,
		AVAILABLE = Complete
	}

	/// <summary>
	/// An advert network's plug-in.
	/// </summary>
	public interface IAdProvider
	{
		void init(Dictionary<string, object> lInitData, string[] lTags);

		string getName();

		bool isAvailable(FFAdSector.AdType type, string tag);

		bool isEnabled();

		void setGameLock(bool lLock);

		void showAd(FFAdSector.AdType type, string tag, Action<AdvertDisplayResult> callback);
	}

	public interface IAdManager
	{
		void showAd(string lSectorName, Action<AdvertDisplayResult> lCallback);

		bool isAdSectorAvailable(string lSectorName);

		void setGameLock(bool lLock);

		void handleActiveStateChange(bool lPaused);
	}

	/// <summary>
	/// A place in the game where adverts show: which kind, through which provider, with which tag.
	/// </summary>
	public class FFAdSector
	{
		public enum AdType
		{
			Interstitial,
			RewardedVideo
		}

		public string Name;
		public AdType Type;
		public string Provider;
		public string Tag;
		public FuzzNetClient.AdPriority.AdPriority.AdSectorMetaData MetaData;
	}
}
