// Stand-in for the game server client library's advert configuration messages (AdPriority): the
// sectors, providers and flags the server gives the advert manager.
using BrivaRo.Adverts;
using System.Collections.Generic;

namespace FuzzNetClient.AdPriority.AdPriority
{
	/// <summary>
	/// Extra settings of a sector that the game checks (e.g. "IGNORE_FIRST_REQUEST").
	/// </summary>
	public class AdSectorMetaData
	{
		public List<string> additionalMisc = new List<string>();
	}

	public class GetAdConfiguration : FuzzNetRequest
	{
		public string AppVersion;
		public int PerformanceLevel;
	}

	public class GetAdConfigurationResponse : FuzzNetClientSerialisable
	{
		public class ProviderData
		{
			public string Name;
			public string[] Tags;
		}

		public ProviderData[] Providers;
		public FFAdSector[] Sectors;
		/// <summary>
		/// Settings for the game, e.g. "REDUCED_ANALYTICS_IDX=2".
		/// </summary>
		public string[] Flags;
	}
}
