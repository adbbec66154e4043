/*
 * A generic singleton base that wraps ObscuredPrefs with typed getters and setters. Every write
 * marks the m_Save flag, and LateUpdate calls TryCommitChanges, which saves to disk at most once
 * per frame. Getters return false and a type default when the key is missing. Colors are stored as
 * Color32 strings and longs as decimal strings.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UserBase<T> : SingletonMonoBehaviour<T> where T : UserBase<T>
{
#region monobehaviour functions
	public override void Awake()
	{
		base.Awake();
	}

	public virtual void LateUpdate()
	{
		TryCommitChanges();
	}
#endregion

#region public functions
	public virtual void TryCommitChanges()
	{
		// Clearing the flag before saving means many writes in one frame lead to a single
		// ObscuredPrefs.Save.
		if(m_Save)
		{
			m_Save = false;
			ObscuredPrefs.Save();
		}
	}

	public bool GetSetting(string lKey, out int lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = ObscuredPrefs.GetInt(lKey);
			return true;
		}
		else
		{
			lValue = 0;
			return false;
		}
	}

	public bool GetSetting(string lKey, out string lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = ObscuredPrefs.GetString(lKey);
			return true;
		}
		else
		{
			lValue = string.Empty;
			return false;
		}
	}
	
	public bool GetSetting(string lKey, out float lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = ObscuredPrefs.GetFloat(lKey);
			return true;
		}
		else
		{
			lValue = 0.0f;
			return false;
		}
	}

	public bool GetSetting(string lKey, out Color lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = StringToColor(ObscuredPrefs.GetString(lKey));
			return true;
		}
		else
		{
			lValue = Color.white;
			return false;
		}
	}

	public bool GetSetting(string lKey, out bool lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = ObscuredPrefs.GetBool(lKey);
			return true;
		}
		else
		{
			lValue = false;
			return false;
		}
	}

	/// <summary>
	/// Longs are stored as text; an unparsable string yields 0 and false, the same as a missing
	/// key.
	/// </summary>
	public bool GetSetting(string lKey, out long lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			string setting = ObscuredPrefs.GetString(lKey);

			if(long.TryParse(setting, out lValue))
			{
				return true;
			}
			else
			{
				lValue = 0;
				return false;
			}
		}
		else
		{
			lValue = 0;
			return false;
		}
	}

	public bool GetSetting(string lKey, out double lValue)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			lValue = ObscuredPrefs.GetDouble(lKey);
			return true;
		}
		else
		{
			// The missing-key default for doubles is -1.0, not 0 as in the other overloads.
			lValue = -1.0;
			return false;
		}
	}

	public void SetSetting(string lKey, string lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetString(lKey, lValue);
	}
	
	public void SetSetting(string lKey, int lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetInt(lKey, lValue);	
	}
	
	public void SetSetting(string lKey, float lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetFloat(lKey, lValue);
	}

	public void SetSetting(string lKey, Color lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetString(lKey, ColorToString(lValue));
	}

	public void SetSetting(string lKey, bool lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetBool(lKey, lValue);
	}

	public void SetSetting(string lKey, long lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetString(lKey, lValue.ToString());
	}

	public void SetSetting(string lKey, double lValue)
	{
		m_Save = true;
		ObscuredPrefs.SetDouble(lKey, lValue);
	}

	public void DeleteKey(string lKey)
	{
		m_Save = true;
		ObscuredPrefs.DeleteKey(lKey);
	}

	public void DeleteAll()
	{
		m_Save = true;
		ObscuredPrefs.DeleteAll();
	}

	public bool HasKey(string lKey)
	{
		return ObscuredPrefs.HasKey(lKey);
	}

	/// <summary>
	/// A missing key counts as 0, so the first IncrementSetting(k) stores 1.
	/// </summary>
	public int IncrementSetting(string lKey, int lValue = 1)
	{
		int value = 0;
		GetSetting(lKey, out value);

		value += lValue;
		SetSetting(lKey, value);

		return value;
	}

	/// <summary>
	/// A result below zero is not written, and -1 is returned; for example, stored 3 with lValue 5
	/// returns -1 and keeps 3.
	/// </summary>
	public int DecrementSetting(string lKey, int lValue)
	{
		int value = 0;
		GetSetting(lKey, out value);

		value -= lValue;

		if(value >= 0)
		{
			SetSetting(lKey, value);
			return value;
		}
		else
		{
			return -1;
		}
	}
	
	/// <summary>
	/// Clamps to lFloor and always writes; for example, stored 3 with lValue 5 and floor 0 stores
	/// and returns 0.
	/// </summary>
	public int DecrementSetting(string lKey, int lValue, int lFloor)
	{
		int value = 0;
		GetSetting(lKey, out value);
		
		value -= lValue;

		if(value < lFloor)
			value = lFloor;

		SetSetting(lKey, value);

		return value;
	}
	#endregion
	
	#region helper functions
	/// <summary>
	/// Converting to Color32 turns the channels into 0–255 bytes, so Color32.ToString gives the
	/// "RGBA(r, g, b, a)" text that StringToColor parses.
	/// </summary>
	public string ColorToString(Color lColor)
	{
		return ((Color32)lColor).ToString();
	}

	/// <summary>
	/// Strips the "RGBA(" wrapper and spaces, then splits on commas. Alpha from the string is
	/// ignored and set to 255. int.Parse throws on malformed text, and too few fields throw an
	/// index exception.
	/// </summary>
	public Color StringToColor(string lString)
	{
		// get values
		string[] values = lString.Replace("RGBA(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Split(',');
		// setup color
		Color32 colorResult = (Color32)Color.white;
		colorResult.r = (byte)int.Parse(values[0]);
		colorResult.g = (byte)int.Parse(values[1]);
		colorResult.b = (byte)int.Parse(values[2]);
		colorResult.a = byte.MaxValue;

		return colorResult;
	}

	
	/// <summary>
	/// Unlike DeleteKey, the save flag is set only when the key existed.
	/// </summary>
	public bool ClearSetting(string lKey)
	{
		if(ObscuredPrefs.HasKey(lKey))
		{
			ObscuredPrefs.DeleteKey(lKey);
			m_Save = true;
			return true;
		}
		
		return false;
	}
	#endregion

	#region private members
	private bool m_Save = false;
	#endregion
}
