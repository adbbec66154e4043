namespace BrivaRo
{
	/// <summary>
	/// Key-value storage in the shape of PlayerPrefs, so that library code can keep its data in the
	/// game's own save.
	/// </summary>
	public interface IPlayerPrefsAdaptor
	{
		int GetInt(string key, int defaultValue);

		string GetString(string key, string defaultValue);

		void SetInt(string key, int value);

		void SetString(string key, string value);

		void DeleteKey(string key);

		void Save();
	}
}
