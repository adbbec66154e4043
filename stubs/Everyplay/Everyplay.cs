// Stand-in for the Everyplay video-recording SDK, a recording and sharing service: it records what
// it is given (recording state, metadata, views shown). It is ready to record once initialised;
// the sharing view closes at once and no video is uploaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public static event Action<bool> ReadyForRecording;
	public static event Action WasClosed;
	public static event Action<int> UploadDidComplete;

	public static bool IsRecording { get; private set; }
	public static bool IsPaused { get; private set; }
	public static bool DisableSingleCoreDevices { get; private set; }
	public static int MaxRecordingMinutesLength { get; private set; }
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	public static readonly List<string> ViewsShown = new List<string>();

	static Everyplay()
	{
		EngineLoop.Resetting += Reset;
	}

	/// <summary>
	/// Starts afresh when the engine stand-in resets (between tests).
	/// </summary>
	private static void Reset()
	{
		ReadyForRecording = null;
		WasClosed = null;
		UploadDidComplete = null;
		IsRecording = false;
		IsPaused = false;
		DisableSingleCoreDevices = false;
		MaxRecordingMinutesLength = 0;
		Metadata.Clear();
		ViewsShown.Clear();
	}

	public static void Initialize()
	{
		ReadyForRecording?.Invoke(true);
	}

	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static void SetDisableSingleCoreDevices(bool pDisable)
	{
		DisableSingleCoreDevices = pDisable;
	}

	public static void SetMaxRecordingMinutesLength(int pMinutes)
	{
		MaxRecordingMinutesLength = pMinutes;
	}

	public static void StartRecording()
	{
		IsRecording = true;
		IsPaused = false;
	}

	public static void PauseRecording()
	{
		IsPaused = true;
	}

	public static void ResumeRecording()
	{
		IsPaused = false;
	}

	public static void StopRecording()
	{
		IsRecording = false;
		IsPaused = false;
	}

	public static void SetMetadata(string pKey, object pValue)
	{
		Metadata[pKey] = pValue;
	}

	public static void ShowSharingModal()
	{
		ViewsShown.Add("sharing");
		WasClosed?.Invoke();
	}

	public static void ShowWithPath(string pPath)
	{
		ViewsShown.Add(pPath);
		WasClosed?.Invoke();
	}

	public static void AddTestButtons(GameObject pObject)
	{
		ViewsShown.Add("test buttons");
	}

	public static void RemoveTestButtons(GameObject pObject)
	{
		ViewsShown.Remove("test buttons");
	}
}

/// <summary>
/// The Everyplay settings asset (Resources/EveryplaySettings.asset): recording is used when it is
/// enabled and valid.
/// </summary>
public class EveryplaySettings : UnityEngine.Object
{
	public bool IsEnabled;
	public bool IsValid;
}
