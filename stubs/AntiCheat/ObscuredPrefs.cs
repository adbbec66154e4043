// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs: the game's save store, kept through the
// engine's PlayerPrefs (no encryption is needed here). Bools are kept as 1/0 ints, doubles as
// round-trip text.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static bool HasKey(string pKey)
		{
			// The key is passed to PlayerPrefs as given, while the Anti-Cheat Toolkit's
			// ObscuredPrefs stores keys encrypted as well as values.
			return PlayerPrefs.HasKey(pKey);
		}

		public static int GetInt(string pKey)
		{
			return PlayerPrefs.GetInt(pKey);
		}

		public static float GetFloat(string pKey)
		{
			return PlayerPrefs.GetFloat(pKey);
		}

		public static string GetString(string pKey)
		{
			return PlayerPrefs.GetString(pKey);
		}

		public static bool GetBool(string pKey)
		{
			return PlayerPrefs.GetInt(pKey) != 0;
		}

		public static double GetDouble(string pKey)
		{
			double lValue;
			double.TryParse(PlayerPrefs.GetString(pKey), NumberStyles.Float, CultureInfo.InvariantCulture, out lValue);
			return lValue;
		}

		public static void SetInt(string pKey, int pValue)
		{
			PlayerPrefs.SetInt(pKey, pValue);
		}

		public static void SetFloat(string pKey, float pValue)
		{
			PlayerPrefs.SetFloat(pKey, pValue);
		}

		public static void SetString(string pKey, string pValue)
		{
			PlayerPrefs.SetString(pKey, pValue);
		}

		public static void SetBool(string pKey, bool pValue)
		{
			PlayerPrefs.SetInt(pKey, pValue ? 1 : 0);
		}

		public static void SetDouble(string pKey, double pValue)
		{
			PlayerPrefs.SetString(pKey, pValue.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void DeleteKey(string pKey)
		{
			PlayerPrefs.DeleteKey(pKey);
		}

		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
