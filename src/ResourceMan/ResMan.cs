using System;
using System.Collections.Generic;
using BrivaRo.FFResourceAdapters;
using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// Loads themed assets through Resources. A theme is a folder of Resources, and its index, the
	/// text asset "&lt;theme&gt;/ResManIndex" with one path a line, lists the files the theme holds.
	/// Paths keep their extension ("Prefabs/Pickups/Coin.prefab") and are loaded without it, as
	/// Resources does ("&lt;theme&gt;/Prefabs/Pickups/Coin").
	/// </summary>
	public class ResMan
	{
		public const string kIndexName = "ResManIndex";

		/// <summary>
		/// A request for an asset that Resources has already loaded.
		/// </summary>
		private class LoadedRequest : IResourceAdapterRequest
		{
			private UnityEngine.Object m_Asset;

			public LoadedRequest(UnityEngine.Object pAsset)
			{
				m_Asset = pAsset;
			}

			public bool IsDone()
			{
				return true;
			}

			public UnityEngine.Object Asset
			{
				get { return m_Asset; }
			}
		}

		public static ResMan Instance { get; set; }

		private bool m_Verbose;
		private List<string> m_LoadedThemes = new List<string>();
		private Dictionary<string, string[]> m_ThemeFiles = new Dictionary<string, string[]>();

		/// <summary>
		/// pVerbose logs every load.
		/// </summary>
		public ResMan(bool pVerbose)
		{
			m_Verbose = pVerbose;
		}

		/// <summary>
		/// Reads the theme's index; a theme without one is loaded with no files listed.
		/// </summary>
		public void LoadThemeIndex(string pTheme)
		{
			TextAsset lIndex = Resources.Load(pTheme + "/" + kIndexName, typeof(TextAsset)) as TextAsset;
			string[] lFiles = lIndex == null ? new string[0] : lIndex.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			if (!m_ThemeFiles.ContainsKey(pTheme))
			{
				m_LoadedThemes.Add(pTheme);
			}
			m_ThemeFiles[pTheme] = lFiles;
		}

		public bool IsThemeLoaded(string pTheme)
		{
			return m_ThemeFiles.ContainsKey(pTheme);
		}

		public string[] GetListOfLoadedThemes()
		{
			return m_LoadedThemes.ToArray();
		}

		public bool TryGetLoadedThemeFiles(string pTheme, out string[] pFiles)
		{
			return m_ThemeFiles.TryGetValue(pTheme, out pFiles);
		}

		public bool HasFile(string pTheme, string pPath)
		{
			string[] lFiles;
			return m_ThemeFiles.TryGetValue(pTheme, out lFiles) && Array.IndexOf(lFiles, pPath) >= 0;
		}

		public bool HasFile(Context pContext, string pPath)
		{
			string lTheme;
			return FindTheme(pContext, pPath, out lTheme);
		}

		public T LoadObjectWithTheme<T>(string pTheme, string pPath) where T : UnityEngine.Object
		{
			return Load(pTheme, pPath, typeof(T)) as T;
		}

		/// <summary>
		/// Loads from the last theme of the context that has the file; when none lists it, from the
		/// last theme, so that missing art comes back as Resources' placeholder.
		/// </summary>
		public T LoadObjectWithContext<T>(Context pContext, string pPath) where T : UnityEngine.Object
		{
			string lTheme;
			FindTheme(pContext, pPath, out lTheme);
			return Load(lTheme, pPath, typeof(T)) as T;
		}

		public IResourceAdapterRequest LoadObjectWithThemeAsync(string pTheme, string pPath, Type pType)
		{
			return new LoadedRequest(Load(pTheme, pPath, pType));
		}

		/// <summary>
		/// Returns whether a theme of the context has the file; the request is given either way.
		/// </summary>
		public bool TryLoadObjectWithContextAsync(Context pContext, string pPath, Type pType, out IResourceAdapterRequest pRequest)
		{
			string lTheme;
			bool lFound = FindTheme(pContext, pPath, out lTheme);
			pRequest = new LoadedRequest(Load(lTheme, pPath, pType));
			return lFound;
		}

		/// <summary>
		/// The file name without its folder and extensions: "Prefabs/Foo.collision.prefab" gives "Foo".
		/// </summary>
		public static string PrettyAssetName(string pPath)
		{
			string lName = pPath.Substring(pPath.LastIndexOf('/') + 1);
			int lDot = lName.IndexOf('.');
			return lDot < 0 ? lName : lName.Substring(0, lDot);
		}

		private bool FindTheme(Context pContext, string pPath, out string pTheme)
		{
			pTheme = pContext.count > 0 ? pContext[pContext.count - 1] : null;
			for (int i = pContext.count - 1; i >= 0; i--)
			{
				if (HasFile(pContext[i], pPath))
				{
					pTheme = pContext[i];
					return true;
				}
			}
			return false;
		}

		private UnityEngine.Object Load(string pTheme, string pPath, Type pType)
		{
			if (pTheme == null)
			{
				return null;
			}
			string lPath = pTheme + "/" + pPath;
			int lDot = lPath.LastIndexOf('.');
			if (lDot > lPath.LastIndexOf('/'))
			{
				lPath = lPath.Substring(0, lDot);
			}
			if (m_Verbose)
			{
				Debug.Log("[ResMan] Load " + lPath);
			}
			return Resources.Load(lPath, pType);
		}
	}
}
