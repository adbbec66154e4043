// Stand-in for the Google Cloud Messaging push plug-in: it records what it is given and answers a
// registration with a registration id for this device; no message arrives.
using System;
using System.Collections.Generic;

public static class GCM
{
	public static bool Initialized { get; private set; }
	public static bool NotificationsEnabled { get; private set; }
	public static string[] SenderIds { get; private set; }
	public static readonly List<string> Toasts = new List<string>();
	public static Action<string> ErrorCallback { get; private set; }
	public static Action<Dictionary<string, object>> MessageCallback { get; private set; }
	public static Action<string> RegisteredCallback { get; private set; }
	public static Action<string> UnregisteredCallback { get; private set; }
	public static Action<int> DeleteMessagesCallback { get; private set; }

	static GCM()
	{
		UnityEngine.EngineLoop.Resetting += Reset;
	}

	/// <summary>
	/// Starts afresh when the engine stand-in resets (between tests).
	/// </summary>
	private static void Reset()
	{
		Initialized = false;
		NotificationsEnabled = false;
		SenderIds = null;
		Toasts.Clear();
		ErrorCallback = null;
		MessageCallback = null;
		RegisteredCallback = null;
		UnregisteredCallback = null;
		DeleteMessagesCallback = null;
	}

	public static void Initialize()
	{
		Initialized = true;
	}

	public static void SetNotificationsEnabled(bool pEnabled)
	{
		NotificationsEnabled = pEnabled;
	}

	public static void ShowToast(string pMessage)
	{
		Toasts.Add(pMessage);
	}

	public static void SetErrorCallback(Action<string> pCallback)
	{
		ErrorCallback = pCallback;
	}

	public static void SetMessageCallback(Action<Dictionary<string, object>> pCallback)
	{
		MessageCallback = pCallback;
	}

	public static void SetRegisteredCallback(Action<string> pCallback)
	{
		RegisteredCallback = pCallback;
	}

	public static void SetUnregisteredCallback(Action<string> pCallback)
	{
		UnregisteredCallback = pCallback;
	}

	public static void SetDeleteMessagesCallback(Action<int> pCallback)
	{
		DeleteMessagesCallback = pCallback;
	}

	/// <summary>
	/// Registers this device with the given senders and answers with its registration id.
	/// </summary>
	public static void Register(string[] pSenderIds)
	{
		SenderIds = pSenderIds;
		RegisteredCallback?.Invoke("gcm-" + string.Join("-", pSenderIds));
	}
}
