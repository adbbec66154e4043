// Stand-in for the game server client library's advert manager: it asks the server for the advert
// sectors and providers, creates the providers (the advert plug-ins the game holds, found by their
// static GetOrCreateGameObject(Transform)), and shows a sector's adverts through its provider.
using System;
using System.Collections.Generic;
using System.Reflection;
using FuzzNetClient;
using FuzzNetClient.AdPriority.AdPriority;
using UnityEngine;

namespace BrivaRo.Adverts
{
	public class FuzzNetAdManager : MonoBehaviour, IAdManager
	{
		public enum LoggingMode
		{
			Silent,
			Verbose
		}

		private static LoggingMode m_LoggingMode;

		private readonly Dictionary<string, IAdProvider> m_Providers = new Dictionary<string, IAdProvider>();

		private readonly Dictionary<string, FFAdSector> m_Sectors = new Dictionary<string, FFAdSector>();

		public static FuzzNetAdManager Instance { get; private set; }

		public static event Action<IAdProvider, string[]> OnPluginCreated;

		public static event Action<FFAdSector> OnPresentSector;

		public static event Action<string[]> OnProcessServerFlags;

		/// <summary>
		/// Asked whether a sector's metadata lets it show; a sector it refuses shows nothing.
		/// </summary>
		public static Func<string, AdSectorMetaData, bool> CustomMetaDataValidationMethod;

		static FuzzNetAdManager()
		{
			EngineLoop.Resetting += delegate
			{
				OnPluginCreated = null;
				OnPresentSector = null;
				OnProcessServerFlags = null;
				CustomMetaDataValidationMethod = null;
			};
		}

		public static IAdManager CreateInstance(LoggingMode pLoggingMode)
		{
			m_LoggingMode = pLoggingMode;
			if (Instance == null)
			{
				GameObject lObject = new GameObject("FuzzNetAdManager");
				DontDestroyOnLoad(lObject);
				Instance = lObject.AddComponent<FuzzNetAdManager>();
			}
			return Instance;
		}

		public static void DebugLog(string pMessage)
		{
			if (m_LoggingMode != LoggingMode.Silent)
			{
				Debug.Log(pMessage);
			}
		}

		/// <summary>
		/// Fetches the advert configuration for this client and sets up its providers and sectors.
		/// </summary>
		public void Init(AuthenticatedFuzzNetter pFuzzNetter, string pAppVersion, int pPerformanceLevel)
		{
			GetAdConfiguration lRequest = new GetAdConfiguration { AppVersion = pAppVersion, PerformanceLevel = pPerformanceLevel };
			lRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest pRequest)
			{
				GetAdConfigurationResponse lResponse = pRequest.fuzznetResponse as GetAdConfigurationResponse;
				if (lResponse == null)
				{
					DebugLog("[FuzzNetAdManager] No advert configuration: " + (pRequest.fuzznetError == null ? string.Empty : pRequest.fuzznetError.message));
					return;
				}
				if (OnProcessServerFlags != null)
				{
					OnProcessServerFlags(lResponse.Flags);
				}
				foreach (GetAdConfigurationResponse.ProviderData lData in lResponse.Providers)
				{
					IAdProvider lProvider = CreateProvider(lData.Name);
					if (lProvider != null && OnPluginCreated != null)
					{
						OnPluginCreated(lProvider, lData.Tags);
					}
				}
				m_Sectors.Clear();
				foreach (FFAdSector lSector in lResponse.Sectors)
				{
					m_Sectors[lSector.Name] = lSector;
				}
			};
			pFuzzNetter.Send(lRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
		}

		public FFAdSector FindSector(string pName)
		{
			FFAdSector lSector;
			return m_Sectors.TryGetValue(pName, out lSector) ? lSector : null;
		}

		public void showAd(string pSectorName, Action<AdvertDisplayResult> pCallback)
		{
			FFAdSector lSector = FindSector(pSectorName);
			IAdProvider lProvider = ProviderOf(lSector);
			if (lProvider == null || !IsValid(lSector))
			{
				pCallback(AdvertDisplayResult.NotReady);
				return;
			}
			if (OnPresentSector != null)
			{
				OnPresentSector(lSector);
			}
			lProvider.showAd(lSector.Type, lSector.Tag, pCallback);
		}

		public bool isAdSectorAvailable(string pSectorName)
		{
			FFAdSector lSector = FindSector(pSectorName);
			IAdProvider lProvider = ProviderOf(lSector);
			return lProvider != null && IsValid(lSector) && lProvider.isAvailable(lSector.Type, lSector.Tag);
		}

		public void setGameLock(bool pLock)
		{
			foreach (IAdProvider lProvider in m_Providers.Values)
			{
				lProvider.setGameLock(pLock);
			}
		}

		/// <summary>
		/// The providers keep no state that a pause or a resume changes.
		/// </summary>
		public void handleActiveStateChange(bool pPaused)
		{
		}

		private IAdProvider ProviderOf(FFAdSector pSector)
		{
			IAdProvider lProvider;
			return pSector != null && m_Providers.TryGetValue(pSector.Provider.ToLowerInvariant(), out lProvider) ? lProvider : null;
		}

		private static bool IsValid(FFAdSector pSector)
		{
			return CustomMetaDataValidationMethod == null || CustomMetaDataValidationMethod(pSector.Name, pSector.MetaData);
		}

		/// <summary>
		/// Creates the plug-in of that name: each advert plug-in class has a static
		/// GetOrCreateGameObject(Transform parent); the one whose getName() matches is kept.
		/// </summary>
		private IAdProvider CreateProvider(string pName)
		{
			string lKey = pName.ToLowerInvariant();
			IAdProvider lProvider;
			if (m_Providers.TryGetValue(lKey, out lProvider))
			{
				return lProvider;
			}
			foreach (Type lType in FuzzNetClientTools.LoadedTypes())
			{
				MethodInfo lCreate = lType.GetMethod("GetOrCreateGameObject", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(Transform) }, null);
				if (!typeof(IAdProvider).IsAssignableFrom(lType) || lCreate == null)
				{
					continue;
				}
				lProvider = lCreate.Invoke(null, new object[] { transform }) as IAdProvider;
				if (lProvider != null && lProvider.getName().ToLowerInvariant() == lKey)
				{
					m_Providers[lKey] = lProvider;
					return lProvider;
				}
			}
			DebugLog("[FuzzNetAdManager] No advert plug-in named " + pName);
			return null;
		}
	}
}
