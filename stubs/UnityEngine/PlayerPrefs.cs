// Stand-in for UnityEngine.PlayerPrefs: kept in the file PlayerPrefs.txt in the folder named by the
// environment variable GAME_PREFS_DIR, else in a PlayerPrefs folder beside the program; written on Save, as the engine does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_Folder;

		internal static string Folder
		{
			get
			{
				if (s_Folder == null)
				{
					string lFolder = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
					UseFolder(string.IsNullOrEmpty(lFolder) ? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs") : lFolder);
				}
				return s_Folder;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					Load(Folder);
				}
				return s_Values;
			}
		}

		internal static void UseFolder(string pFolder)
		{
			s_Folder = pFolder;
			Directory.CreateDirectory(pFolder);
			Load(pFolder);
		}

		static void Load(string pFolder)
		{
			s_Values = new Dictionary<string, object>();
			string lPath = Path.Combine(pFolder, "PlayerPrefs.txt");
			if (!File.Exists(lPath))
			{
				return;
			}
			foreach (string lLine in File.ReadAllLines(lPath))
			{
				string[] lParts = lLine.Split('\t');
				if (lParts.Length != 3)
				{
					continue;
				}
				string lKey = Uri.UnescapeDataString(lParts[1]);
				string lValue = Uri.UnescapeDataString(lParts[2]);
				switch (lParts[0])
				{
					case "i":
						s_Values[lKey] = int.Parse(lValue, CultureInfo.InvariantCulture);
						break;
					case "f":
						s_Values[lKey] = float.Parse(lValue, CultureInfo.InvariantCulture);
						break;
					default:
						s_Values[lKey] = lValue;
						break;
				}
			}
		}

		/// <summary>
		/// Only this method writes the file. Unity also writes preferences when the application
		/// quits, so values set after the last Save are kept there but lost here.
		/// </summary>
		public static void Save()
		{
			StringBuilder lText = new StringBuilder();
			foreach (KeyValuePair<string, object> lPair in Values)
			{
				string lType = lPair.Value is int ? "i" : (lPair.Value is float ? "f" : "s");
				string lValue = Convert.ToString(lPair.Value, CultureInfo.InvariantCulture);
				lText.Append(lType).Append('\t').Append(Uri.EscapeDataString(lPair.Key)).Append('\t').Append(Uri.EscapeDataString(lValue)).Append('\n');
			}
			File.WriteAllText(Path.Combine(Folder, "PlayerPrefs.txt"), lText.ToString());
		}

		static void Set(string pKey, object pValue)
		{
			Values[pKey] = pValue;
		}

		public static void SetInt(string pKey, int pValue)
		{
			Set(pKey, pValue);
		}

		public static void SetFloat(string pKey, float pValue)
		{
			Set(pKey, pValue);
		}

		public static void SetString(string pKey, string pValue)
		{
			Set(pKey, pValue ?? "");
		}

		public static int GetInt(string pKey, int pDefault = 0)
		{
			object lValue;
			return Values.TryGetValue(pKey, out lValue) && lValue is int ? (int)lValue : pDefault;
		}

		public static float GetFloat(string pKey, float pDefault = 0f)
		{
			object lValue;
			return Values.TryGetValue(pKey, out lValue) && lValue is float ? (float)lValue : pDefault;
		}

		public static string GetString(string pKey, string pDefault = "")
		{
			object lValue;
			return Values.TryGetValue(pKey, out lValue) && lValue is string ? (string)lValue : pDefault;
		}

		public static bool HasKey(string pKey)
		{
			return Values.ContainsKey(pKey);
		}

		public static void DeleteKey(string pKey)
		{
			if (Values.Remove(pKey))
			{
				}
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}
	}
}
