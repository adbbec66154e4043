using UnityEngine;
using BrivaRo;

/// <summary>
/// Maps the IPlayerPrefsAdaptor interface onto the UserBase singleton so that code written against
/// it reads and writes the same obscured storage.
/// </summary>
public class UserBasePlayerPrefsAdaptor<T> : IPlayerPrefsAdaptor where T : UserBase<T>
{
	#region public properties

	/// <summary>
	/// Gets or sets a value indicating whether force save.
	/// </summary>
	/// <value><c>true</c> if force save; otherwise, <c>false</c>.</value>
	public bool ForceSave 
	{ 
		// Stored only; no method in this adaptor reads it.
		get; 
		set; 
	}

	#endregion
	#region public methods

	/// <summary>
	/// Deletes all values.
	/// </summary>
	public void DeleteAll() 
	{ 
		user.DeleteAll(); 
	}

	/// <summary>
	/// Deletes the value specified by key.
	/// </summary>
	/// <param name="key">Key.</param>
	public void DeleteKey(string key) 
	{ 
		user.DeleteKey(key); 
	}

	/// <summary>
	/// Gets the bool specified by key.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public bool GetBool(string key, bool defaultValue)
	{
		bool tempValue = false;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the boolean specified by key.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name="key">Key.</param>
	public bool GetBool(string key)
	{
		return GetBool(key, false);
	}

	/// <summary>
	/// Gets the double specified by key.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public double GetDouble(string key, double defaultValue)
	{
		// The initial value is overwritten by GetSetting either way; only the return value decides
		// whether the default is used.
		double tempValue = -1;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the double specified by key.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="key">Key.</param>
	public double GetDouble(string key)
	{
		// Passes 0 explicitly, so a missing double reads as 0 here, not the -1 that UserBase
		// gives.
		return GetDouble(key, 0);
	}

	/// <summary>
	/// Gets the float specified by key.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public float GetFloat(string key, float defaultValue)
	{
		float tempValue = -1;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the float specified by key.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="key">Key.</param>
	public float GetFloat(string key)
	{
		return GetFloat(key, 0.0f);
	}

	/// <summary>
	/// Gets the int specified by key.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public int GetInt(string key, int defaultValue)
	{
		int tempValue = 0;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the int specified by key.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="key">Key.</param>
	public int GetInt(string key)
	{
		return GetInt(key, 0);
	}

	/// <summary>
	/// Gets the long specified by key.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public long GetLong(string key, long defaultValue)
	{
		long tempValue = -1;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the long specified by key.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="key">Key.</param>
	public long GetLong(string key)
	{
		return GetLong(key, 0);
	}

	/// <summary>
	/// Gets the string specified by key.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public string GetString(string key, string defaultValue)
	{
		
		string tempValue = string.Empty;
		
		if(user.GetSetting(key, out tempValue))
		{
			return tempValue;
		}
		else
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Gets the string specified by key.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="key">Key.</param>
	public string GetString(string key)
	{
		// A missing string comes back as null through this overload, whereas UserBase itself would
		// give an empty string.
		return GetString(key, null);
	}

	/// <summary>
	/// Determines whether this instance has key.
	/// </summary>
	/// <returns><c>true</c> if this instance has key the specified key; otherwise, <c>false</c>.</returns>
	/// <param name="key">Key.</param>
	public bool HasKey(string key) 
	{ 
		return user.HasKey(key); 
	}

	/// <summary>
	/// Save values.
	/// </summary>
	public void Save() 
	{ 
		// Saves only if something changed since the last commit, so calling it repeatedly is
		// cheap.
		user.TryCommitChanges(); 
	}

	/// <summary>
	/// Sets the bool.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetBool(string key, bool value) 
	{ 
		user.SetSetting(key, value); 
	}

	/// <summary>
	/// Sets the double.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetDouble(string key, double value) 
	{ 
		user.SetSetting(key, value); 
	}

	/// <summary>
	/// Sets the float.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetFloat(string key, float value) 
	{ 
		user.SetSetting(key, value); 
	}

	/// <summary>
	/// Sets the int.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetInt(string key, int value) 
	{ 
		user.SetSetting(key, value); 
	}

	/// <summary>
	/// Sets the long.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetLong(string key, long value) 
	{ 
		user.SetSetting(key, value); 
	}

	/// <summary>
	/// Sets the string.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetString(string key, string value) 
	{ 
		user.SetSetting(key, value); 
	}
	#endregion
	#region private members

	/// <summary>
	/// User.
	/// </summary>
	private T user = SingletonMonoBehaviour<T>.Instance;

	#endregion
} // class UserBasePlayerPrefsAdaptor
