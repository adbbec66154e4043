// Stand-in for the engine's Resources and TextAsset: Resources.Load reads the repository's Resources
// folder (the environment variable GAME_RESOURCES_DIR, else the first "Resources" folder found
// looking upward from the program's folder). A data file becomes a TextAsset, but an asset file
// (".asset": the JSON of its serialized fields, "m_Script" naming its class as the engine's asset
// files name their script) becomes that asset; art that is missing becomes a blank placeholder of
// the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] pBytes)
		{
			m_Bytes = pBytes;
		}

		public TextAsset(string pText) : this(new UTF8Encoding(false).GetBytes(pText))
		{
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, List<Object>> s_Added = new Dictionary<string, List<Object>>();
		static string s_Folder;

		/// <summary>The Resources folder that Load reads, or null when there is none.</summary>
		public static string Folder
		{
			get
			{
				if (s_Folder == null)
				{
					s_Folder = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
					for (DirectoryInfo lDirectory = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(s_Folder) && lDirectory != null; lDirectory = lDirectory.Parent)
					{
						string lCandidate = Path.Combine(lDirectory.FullName, "Resources");
						if (Directory.Exists(lCandidate))
						{
							s_Folder = lCandidate;
						}
					}
				}
				return s_Folder;
			}
		}

		/// <summary>A data file at the path (any extension) as a TextAsset; null when there is none.</summary>
		public static Object Load(string pPath)
		{
			return Load(pPath, typeof(Object));
		}

		public static T Load<T>(string pPath) where T : Object
		{
			return (T)Load(pPath, typeof(T));
		}

		/// <summary>
		/// The asset at the path: a data file as a TextAsset when a TextAsset (or any Object) is asked for;
		/// for any other type a blank placeholder named after the path, since the game's art is not here.
		/// </summary>
		public static Object Load(string pPath, Type pType)
		{
			if (pPath == null)
			{
				return null;
			}
			Object lAsset;
			List<Object> lAdded;
			if (s_Added.TryGetValue(pPath, out lAdded))
			{
				lAsset = lAdded.Find(a => pType.IsInstanceOfType(a));
				if (lAsset == null && typeof(Component).IsAssignableFrom(pType))
				{
					lAsset = lAdded.Find(a => a is GameObject && ((GameObject)a).GetComponent(pType) != null);
					lAsset = lAsset == null ? null : ((GameObject)lAsset).GetComponent(pType);
				}
				return lAsset;
			}
			string lKey = pType.FullName + ":" + pPath;
			if (s_Loaded.TryGetValue(lKey, out lAsset))
			{
				return lAsset;
			}
			if (pType == typeof(Object) || pType == typeof(TextAsset))
			{
				string lFile = FindFile(pPath);
				if (lFile == null)
				{
					return null;
				}
				lAsset = lFile.EndsWith(".asset") ? ReadAsset(File.ReadAllText(lFile)) : new TextAsset(File.ReadAllBytes(lFile));
			}
			else
			{
				lAsset = Placeholder(pType);
			}
			lAsset.name = Path.GetFileName(pPath);
			s_Loaded[lKey] = lAsset;
			return lAsset;
		}

		/// <summary>The data files directly in the folder as TextAssets when TextAssets (or any Object) are asked for, and the assets added directly in it that are of the asked type; else none, since the art is not here.</summary>
		public static Object[] LoadAll(string pPath, Type pType)
		{
			List<Object> lAssets = new List<Object>();
			foreach (KeyValuePair<string, List<Object>> lAdded in s_Added)
			{
				if (Path.GetDirectoryName(lAdded.Key).Replace('\\', '/') == pPath.TrimEnd('/'))
				{
					lAssets.AddRange(lAdded.Value.FindAll(a => pType.IsInstanceOfType(a)));
				}
			}
			string lDirectory = Folder == null ? null : Path.Combine(Folder, pPath.Replace('/', Path.DirectorySeparatorChar));
			if ((pType == typeof(Object) || pType == typeof(TextAsset)) && lDirectory != null && Directory.Exists(lDirectory))
			{
				string[] lFiles = Directory.GetFiles(lDirectory);
				Array.Sort(lFiles, StringComparer.Ordinal);
				foreach (string lFile in lFiles)
				{
					lAssets.Add(Load(pPath.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(lFile), pType));
				}
			}
			return lAssets.ToArray();
		}

		static string FindFile(string pPath)
		{
			string lFolder = Folder;
			if (lFolder == null)
			{
				return null;
			}
			string lBase = Path.Combine(lFolder, pPath.Replace('/', Path.DirectorySeparatorChar));
			string lDirectory = Path.GetDirectoryName(lBase);
			if (!Directory.Exists(lDirectory))
			{
				return null;
			}
			if (File.Exists(lBase))
			{
				return lBase;
			}
			string[] lFiles = Directory.GetFiles(lDirectory, Path.GetFileName(lBase) + ".*");
			Array.Sort(lFiles, StringComparer.Ordinal);
			return lFiles.Length > 0 ? lFiles[0] : null;
		}

		/// <summary>An asset file's asset: an object of the class its "m_Script" names, with the fields the file gives.</summary>
		static Object ReadAsset(string pJson)
		{
			string lClass = (string)System.Text.Json.Nodes.JsonNode.Parse(pJson)["m_Script"];
			Type lType = null;
			foreach (System.Reflection.Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				lType = lType ?? lAssembly.GetType(lClass);
			}
			Object lAsset = typeof(ScriptableObject).IsAssignableFrom(lType) ? ScriptableObject.CreateInstance(lType) : (Object)Activator.CreateInstance(lType, true);
			JsonUtility.FromJsonOverwrite(pJson, lAsset);
			return lAsset;
		}

		static Object Placeholder(Type pType)
		{
			if (pType == typeof(GameObject))
			{
				return new GameObject("", false);
			}
			if (typeof(Component).IsAssignableFrom(pType))
			{
				return new GameObject("", false).AddComponent(pType);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(pType))
			{
				return ScriptableObject.CreateInstance(pType);
			}
			return (Object)Activator.CreateInstance(pType, true);
		}

		/// <summary>
		/// Stand-in control: makes Load of the path give this asset (or, for a component type, that component of it) until EngineLoop.Reset.
		/// As in a bundle, assets of different classes stand under one name (a model and its texture), each loaded by its type.
		/// </summary>
		public static void Add(string pPath, Object pAsset)
		{
			List<Object> lAdded;
			if (!s_Added.TryGetValue(pPath, out lAdded))
			{
				s_Added[pPath] = lAdded = new List<Object>();
			}
			lAdded.RemoveAll(a => a.GetType() == pAsset.GetType());
			lAdded.Add(pAsset);
		}

		internal static void Reset()
		{
			s_Added.Clear();
			s_Loaded.Clear();
		}

		public static void UnloadAsset(Object pAsset)
		{
			foreach (KeyValuePair<string, Object> lPair in new List<KeyValuePair<string, Object>>(s_Loaded))
			{
				if ((object)lPair.Value == pAsset)
				{
					s_Loaded.Remove(lPair.Key);
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine
{
	/// <summary>An asset bundle; the stand-in has none to load.</summary>
	public class AssetBundle : Object
	{
	}
}
