/*
 * Keeps the online store's storefront list in player prefs and hands the freshest acceptable copy
 * to a callback. GetCachedStoreData first seeds the prefs from shipped files when their revision
 * is newer, then asks the server for its version. If that version is newer than the stored
 * revision and its critical version is not beyond the shipped one, it fetches the storefronts,
 * validates them and saves them with that revision. Every failure or rejection falls back to
 * whatever the prefs hold, which is null if nothing was stored. The storefront JSON and its
 * revision are always written or cleared together under two fixed keys.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Store.Cache;
using FuzzNetClient.Store.Core;
using BrivaRo;
using MiniJSON;
using UnityEngine;

/// <summary>
/// This is a singleton utility class used for managing the caching of online store data
/// </summary>
public class StoreDataCacheManager
{
	/// <summary>
	/// A missing version reads as -1, below any non-negative revision, so the shipped copy is taken
	/// on first run.
	/// </summary>
	private const string CACHED_STORE_DATA_STOREFRONTS_KEY = "CachedStoreData_GetStoreFrontsResponse";
	private const string CACHED_STORE_DATA_VERSION_KEY = "CachedStoreData_Version";

	/// <summary>
	/// Names of the bundled copies, loaded through CacheManager.LoadCachedFile.
	/// </summary>
	public const string CACHED_STORE_DATA_STOREFRONTS_TEXT = "PreCached_StoreFronts";
	public const string CACHED_STORE_DATA_VERSION_TEXT = "PreCached_StoreVersion";

	/// <summary>
	/// Clears the cached data.
	/// </summary>
	public static void ClearCachedStoreFronts(IPlayerPrefsAdaptor lPlayerPrefs)
	{
		// Removing the version as well means the next seeding pass reads -1 and restores the
		// shipped data.
		lPlayerPrefs.DeleteKey(CACHED_STORE_DATA_STOREFRONTS_KEY);
		lPlayerPrefs.DeleteKey(CACHED_STORE_DATA_VERSION_KEY);
	}
	
	private static void InitialisedShippedVersionOfCache(IPlayerPrefsAdaptor lPlayerPrefs)
	{
		var shippedVersion = CacheManager.Instance.LoadCachedFile(CACHED_STORE_DATA_VERSION_TEXT);

		if(shippedVersion == null)
		{
			Debug.LogError("No Precache Available!");
			return;
		}

		var deserialised = Json.Deserialize(shippedVersion.text) as Dictionary<string, object>;

		var newVersionResponse = new GetStoreDataVersionResponse();
		newVersionResponse.Deserialise(deserialised);

		// Seeds only on a strictly newer shipped revision. A stored 3 and shipped 5 overwrite the
		// prefs, while a stored 5 and shipped 5 leave them alone, so newer downloaded data is not
		// replaced by an older bundle.
		int currentCachedVersion = lPlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
		int shippedVersionI = newVersionResponse.RevisionNumber;

		if(shippedVersionI > currentCachedVersion)
		{
			var shippedText = CacheManager.Instance.LoadCachedFile(CACHED_STORE_DATA_STOREFRONTS_TEXT);
			lPlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, shippedText.text);
			lPlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, shippedVersionI);
			lPlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns null when no storefront JSON is stored; callers pass that straight to the callback,
	/// which must cope with it.
	/// </summary>
	private static GetStoreFrontsResponse FetchCurrentlyCachedGetStoreFrontsResponse(IPlayerPrefsAdaptor lPlayerPrefs)
	{
		int cachedVersionNumber = lPlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);

		Debug.Log("[StoreDataCacheManager] Using locally cached content at version " + cachedVersionNumber);

		var cachedSerialisedFrontsJSON = lPlayerPrefs.GetString(CACHED_STORE_DATA_STOREFRONTS_KEY, string.Empty);
		
		if (string.IsNullOrEmpty(cachedSerialisedFrontsJSON))
		{
			Debug.LogError("Failed To Find Storefront Data!");
			return null;
		}
			
		var toDeserialise = Json.Deserialize(cachedSerialisedFrontsJSON) as Dictionary<string, object>;
		var cachedStorefronts = new GetStoreFrontsResponse();
		cachedStorefronts.Deserialise(toDeserialise);

		return cachedStorefronts;
	}

	private static bool UpdateCurrentlyCachedGetStoreFrontsResponse(IPlayerPrefsAdaptor lPlayerPrefs, GetStoreFrontsResponse response, int versionNumber)
	{
		// Validation runs in full before anything is written. The first bad entry logs and returns
		// false, so a rejected response never touches the cache.
		if (response == null)
		{
			Debug.LogError("[StoreDataCacheManager] StoreFrontResponse was null when trying to update the store data cache.");
			return false;
		}

		if (response.StoreFronts == null)
		{
			Debug.LogError("[StoreDataCacheManager] StoreFrontResponse contained no null store fronts.");
			return false;
		}

		if (response.StoreFronts.Length == 0)
		{
			Debug.LogError("[StoreDataCacheManager] StoreFrontResponse contained empty store fronts array.");
			return false;
		}

		// Storefronts and their items must be non-empty. The cost, alt cost and reward arrays only
		// need to be non-null with non-null entries, so empty ones pass.
		foreach (var storeFront in response.StoreFronts)
		{
			if (storeFront == null)
			{
				Debug.LogError("[StoreDataCacheManager] StoreFrontResponse contained a null store front.");
				return false;
			}

			if (string.IsNullOrEmpty(storeFront.Name))
			{
				Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front contained null or empty name.");
				return false;
			}

			if (storeFront.Items == null)
			{
				Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " contained null items.");
				return false;
			}

			if (storeFront.Items.Length == 0)
			{
				Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " items array is empty.");
				return false;
			}

			foreach (var item in storeFront.Items)
			{
				if (item == null)
				{
					Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " contains a null store item.");
					return false;
				}

				if (string.IsNullOrEmpty(item.Name))
				{
					Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " contins a store item with in invalid name.");
					return false;
				}

				if (item.Costs == null)
				{
					Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " contians a null cost array.");
					return false;
				}

				foreach (var cost in item.Costs)
				{
					if (cost == null)
					{
						Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " cost array contains a null item.");
						return false;
					}
				}

				if (item.CostsAlt == null)
				{
					Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " contians a null costalt array.");
					return false;
				}

				foreach (var cost in item.CostsAlt)
				{
					if (cost == null)
					{
						Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " costalt array contains a null item.");
						return false;
					}
				}

				if (item.Rewards == null)
				{
					Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " contians a null rewards array.");
					return false;
				}

				foreach (var reward in item.Rewards)
				{
					if (reward == null)
					{
						Debug.LogError("[StoreDataCacheManager] StoreFrontResponse store front " + storeFront.Name + " store item " + item.Name + " rewards array contains a null item.");
						return false;
					}
				}
			}
		}

		Debug.Log("[StoreDataCacheManager] StrongFrontResponse was validated, saving to store data cache.");

		// The revision saved is the one passed in, so the JSON and its version number change
		// together.
		var serialisedResponse = response.Serialise();
		lPlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, serialisedResponse);
		lPlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, versionNumber);
		lPlayerPrefs.Save();

		return true;
	}

	private static bool CheckOnlineVersionIsNewerAndAcceptable(IPlayerPrefsAdaptor lPlayerPrefs, GetStoreDataVersionResponse onlineVersions)
	{
		// Without a shipped version file, no online data is accepted.
		var shippedVersion = CacheManager.Instance.LoadCachedFile(CACHED_STORE_DATA_VERSION_TEXT);

		if(shippedVersion != null)
		{
			var deserialised = Json.Deserialize(shippedVersion.text) as Dictionary<string, object>;

			var newVersionResponse = new GetStoreDataVersionResponse();
			newVersionResponse.Deserialise(deserialised);

			int shippedCriticalVersion = newVersionResponse.CriticalVersion;
			int onlineCriticalVersion = onlineVersions.CriticalVersion;

			if(onlineCriticalVersion > shippedCriticalVersion)
			{
				// We really really need a new version to be acceptable, the 
				// client will force the use of the bundled file which might
				// not be able to support whatever new features are needed
				return false;
			}

			int currentCachedVersion = lPlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
			int onlineCachedVersion = onlineVersions.RevisionNumber;

			// The online revision must be strictly above the stored one: a stored 7 with an online
			// 7 is rejected, while an online 8 is accepted.
			return currentCachedVersion < onlineCachedVersion;
		}

		return false;
	}

	/// <summary>
	/// Every branch below ends in exactly one call to callback, with either the fresh response or
	/// the stored fallback.
	/// </summary>
	public static void GetCachedStoreData(IPlayerPrefsAdaptor lPlayerPrefs, BasicFuzzNetter fuzzNetter, Action<GetStoreFrontsResponse> callback)
	{
		// Always check our initial cache is current
		InitialisedShippedVersionOfCache(lPlayerPrefs);

		var versionRequest = new GetStoreDataVersion();

		// Without a networker, the call stays offline and answers synchronously from the prefs.
		if (fuzzNetter != null)
		{
			fuzzNetter.Send(versionRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
		}
		else
		{
			callback(FetchCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs));
			return;
		}


		// Runs when the version request completes; any fuzznetError means falling back to the
		// cache.
		versionRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest cacheRequest)
		{
			if (cacheRequest.fuzznetError != null)
			{
				Debug.LogError("[StoreDataCacheManager] Error when requesting latest online store version, falling back to last valid cache.");
				callback(FetchCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs));
				return;
			}

			// The cast assumes the completed request carries a GetStoreDataVersionResponse.
			var versionResponse = (GetStoreDataVersionResponse) cacheRequest.fuzznetResponse;

			if (!CheckOnlineVersionIsNewerAndAcceptable(lPlayerPrefs, versionResponse))
			{
				Debug.Log("[StoreDataCacheManager] Recived store data but version does not increase on current, falling back to last valid cache.");
				callback(FetchCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs));
				return;
			}

			var getStoreFrontsRequest = new GetStoreFronts();
			fuzzNetter.Send(getStoreFrontsRequest, new BasicFuzzNetter.Options{ networkErrorAsFuzzNetError = true});
			getStoreFrontsRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest req)
			{
				if (req.fuzznetError != null)
				{
					Debug.LogError("[StoreDataCacheManager] Error when requesting store data, falling back to last valid cache.");
					callback(FetchCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs));
					return;
				}

				var response = (GetStoreFrontsResponse) req.fuzznetResponse;

				// versionResponse is captured from the outer handler, so the revision saved is the
				// one that passed the newer-version check.
				if (UpdateCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs, response, versionResponse.RevisionNumber))
				{
					callback(response);
				}
				else
				{
					Debug.LogError("[StoreDataCacheManager] Requested store data failed validation check, falling back to last valid cache.");
					callback(FetchCurrentlyCachedGetStoreFrontsResponse(lPlayerPrefs));
				}
			};
		};
	}
}
