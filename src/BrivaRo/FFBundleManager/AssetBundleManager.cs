using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Loads assets from the over-the-air asset bundles. No bundles are shipped here, so it works as
	/// the editor's simulation does: a bundle is the Resources folder of its name, loads finish in
	/// the next frame and their callbacks get no bundle object, and a load with no bundle named
	/// has nothing to do and returns null.
	/// </summary>
	public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
	{
		public enum ServerType
		{
			DevOTA,
		}

		public enum LoadedState
		{
			NotLoaded,
			Loaded,
			FAILED,
		}

		private class QueuedLoad
		{
			public AssetBundleLoadOperation m_Operation;
			public string m_Bundle;
			public int m_Priority;
			public Action<AssetBundleLoadedArgs> m_Callback;
		}

		public string OTAServerBaseUrl;

		private List<QueuedLoad> m_Queue = new List<QueuedLoad>();
		private HashSet<string> m_LoadedBundles = new HashSet<string>();

		public bool SimulateAssetBundleInEditor
		{
			get { return true; }
		}

		/// <summary>
		/// There is no manifest to fetch from the server.
		/// </summary>
		public void Initialize(ServerType pServerType, bool pLocalManifest)
		{
			Debug.Log("[AssetBundleManager] No bundles on " + pServerType + " (" + OTAServerBaseUrl + "): assets come from Resources");
		}

		public AssetBundleLoadOperation LoadAssetAsync(string pBundle, string pAsset, Type pType, int pPriority, Action<AssetBundleLoadedArgs> pCallback)
		{
			if (pBundle == null)
			{
				return null;
			}
			return Enqueue(new AssetBundleLoadAssetOperation(pBundle + "/" + pAsset, pType), pBundle, pPriority, pCallback);
		}

		public AssetBundleLoadOperation LoadAllAssetsAsync(string pBundle, Type pType, int pPriority, Action<AssetBundleLoadedArgs> pCallback)
		{
			return Enqueue(new AssetBundleLoadAllAssetsOperationFull(pBundle, pType), pBundle, pPriority, pCallback);
		}

		public UnityEngine.Object LoadAssetSync(string pBundle, string pAsset, Type pType)
		{
			return Resources.Load(pBundle + "/" + pAsset, pType);
		}

		/// <summary>
		/// Drops the loads of that priority that have not run yet; their callbacks are not called.
		/// </summary>
		public void CancelAllInQueue(int pPriority)
		{
			m_Queue.RemoveAll(lLoad => lLoad.m_Priority == pPriority);
		}

		public LoadedState GetLoadedState(string pBundle)
		{
			return m_LoadedBundles.Contains(pBundle) ? LoadedState.Loaded : LoadedState.NotLoaded;
		}

		/// <summary>
		/// Nothing is downloaded, so there is no download error.
		/// </summary>
		public string GetDownloadError(string pBundle)
		{
			return null;
		}

		public void UnloadAssetBundle(string pBundle)
		{
			m_LoadedBundles.Remove(pBundle);
		}

		private AssetBundleLoadOperation Enqueue(AssetBundleLoadOperation pOperation, string pBundle, int pPriority, Action<AssetBundleLoadedArgs> pCallback)
		{
			m_Queue.Add(new QueuedLoad { m_Operation = pOperation, m_Bundle = pBundle, m_Priority = pPriority, m_Callback = pCallback });
			return pOperation;
		}

		void Update()
		{
			List<QueuedLoad> lLoads = new List<QueuedLoad>(m_Queue);
			m_Queue.Clear();
			for (int i = 0; i < lLoads.Count; i++)
			{
				lLoads[i].m_Operation.Load();
				m_LoadedBundles.Add(lLoads[i].m_Bundle);
				lLoads[i].m_Callback(new AssetBundleLoadedArgs { operation = lLoads[i].m_Operation, bundleName = lLoads[i].m_Bundle });
			}
		}
	}
}
