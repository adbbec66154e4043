using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The debug console and crash log. It sits on the GameController object; its static calls log
/// through the engine's Debug and keep the debug menu's functions and toggles, the custom text
/// lines and the application data that a crash report carries.
/// </summary>
public class MoonBug : MonoBehaviour
{
	/// <summary>
	/// What the console does when it is opened.
	/// </summary>
	public enum eBehaviors
	{
		AddFunction,
	}

	/// <summary>
	/// Application data slots of the crash report.
	/// </summary>
	public enum DataType
	{
		BuildNumber,
		Config,
	}

	/// <summary>
	/// Feature groups of the debug toggles.
	/// </summary>
	public enum eFeature
	{
		HappyEnd,
	}

	/// <summary>
	/// Debug menus that hold toggles.
	/// </summary>
	public enum Menu
	{
		CHARACTER,
	}

	/// <summary>
	/// Function keys that debug functions are bound to.
	/// </summary>
	public enum Function
	{
		F7,
	}

	/// <summary>
	/// Tabs of the debug function list.
	/// </summary>
	public enum DebugFunctionTab
	{
		Generic,
	}

	/// <summary>
	/// A debug menu function or toggle. Its key is the first argument it was added with (an id, key,
	/// tab, menu or user group); removing by a key removes every entry added with it.
	/// </summary>
	private class Entry
	{
		public object m_Key;
		public string m_Name;
		public Action m_Function;
		public bool m_State;
		public Action<bool> m_Toggle;
	}

	public eBehaviors m_State;

	private static MoonBug s_Instance;
	private static List<Entry> s_Entries = new List<Entry>();
	private static Dictionary<int, string> s_CustomText = new Dictionary<int, string>();
	private static Dictionary<int, string> s_ApplicationData = new Dictionary<int, string>();

	void Awake()
	{
		s_Instance = this;
	}

	/// <summary>
	/// Opens the console: the component on the GameController object is enabled again.
	/// </summary>
	public static void Show()
	{
		if (s_Instance != null)
		{
			s_Instance.enabled = true;
		}
	}

	/// <summary>
	/// Every line goes to the engine's log; pToConsole only asked for an echo there, which this
	/// console always gives.
	/// </summary>
	public static void Log(string pMessage, bool pToConsole = false)
	{
		Debug.Log(pMessage);
	}

	public static void LogWarning(string pMessage, bool pToConsole = false)
	{
		Debug.LogWarning(pMessage);
	}

	public static void LogError(string pMessage, bool pToConsole = false)
	{
		Debug.LogError(pMessage);
	}

	public static void LogException(Exception pException, bool pToConsole = false)
	{
		Debug.LogException(pException);
	}

	public static void ApplicationData(DataType pType, string pData)
	{
		ApplicationData((int)pType, pData);
	}

	public static void ApplicationData(int pSlot, string pData)
	{
		s_ApplicationData[pSlot] = pData;
	}

	/// <summary>
	/// Sets one line of the console's custom text, e.g. live values of the run.
	/// </summary>
	public static void CustomText(int pLine, string pText)
	{
		s_CustomText[pLine] = pText;
	}

	public static void AddToggle(int pId, string pName, bool pState, Action<bool> pToggle)
	{
		Add(pId, pName, null, pState, pToggle);
	}

	public static void AddToggle(eFeature pFeature, string pName, bool pState, Action<bool> pToggle)
	{
		Add(pFeature, pName, null, pState, pToggle);
	}

	public static void AddToggle(Menu pMenu, string pName, bool pState, Action<bool> pToggle)
	{
		Add(pMenu, pName, null, pState, pToggle);
	}

	public static void AddFunction(int pId, string pName, Action pFunction)
	{
		Add(pId, pName, pFunction, false, null);
	}

	public static void AddFunction(Function pKey, string pName, Action pFunction)
	{
		Add(pKey, pName, pFunction, false, null);
	}

	public static void AddFunction(DebugFunctionTab pTab, string pName, Action pFunction)
	{
		Add(pTab, pName, pFunction, false, null);
	}

	public static void AddFunction(UserGroup pGroup, string pName, Action pFunction)
	{
		Add(pGroup, pName, pFunction, false, null);
	}

	public static void RemoveFunction(int pId)
	{
		s_Entries.RemoveAll(lEntry => lEntry.m_Key.Equals(pId));
	}

	public static void RemoveFunction(Function pKey)
	{
		s_Entries.RemoveAll(lEntry => lEntry.m_Key.Equals(pKey));
	}

	private static void Add(object pKey, string pName, Action pFunction, bool pState, Action<bool> pToggle)
	{
		s_Entries.Add(new Entry { m_Key = pKey, m_Name = pName, m_Function = pFunction, m_State = pState, m_Toggle = pToggle });
	}
}

/// <summary>
/// Who may see a debug function.
/// </summary>
public enum UserGroup
{
	CoderAndAbove,
}
