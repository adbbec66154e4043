/*
 * Runs the landing scene. On Awake it shows the world splash texture on the screen UITexture and,
 * when preallocateMegabytes is positive, grows the Mono heap up front. On Start it logs a block of
 * SystemInfo values and then loads the RaceTrack scene by name. OnPotatoDevicePopupDismissed is a
 * second route to the same scene load: it hides the low-end device popup and loads the scene after
 * a half-second delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;
using System.Collections.Generic;
using System;
using System.Text;

public class LandingSceneController : MonoBehaviour {
	/// <summary>
	/// Target Mono heap size in megabytes; a value of zero or less skips preallocation in Awake.
	/// </summary>
	public int preallocateMegabytes;
	#region Inspector parameters
	[Header("~ Android Expansion OBB Setup~ ")]
	[Tooltip("List assets here that should be in the APK instead of the OBB. This can ensure the OBB is as small as possible. \nNOTE: No streaming assets allowed, they will stop it from building, this includes streaming audio.")]
	public UnityEngine.Object[] APKResources;

	[Header("-= Screen =-")]
	[SerializeField]
	UITexture m_ScreenTexture;
	[SerializeField]
	Texture2D m_WorldScreen;
	[SerializeField]
	Texture2D m_ChinaScreen;

	[Header("-= Low-end Device Warning =-")]
	[SerializeField ]
	int m_MaxPopupDisplayCount;
	[SerializeField, Tooltip("System ram won't be as big as the ram size on the spec sheet, because some is taken up with graphics memory")]
	int m_MinimumRamRequired;
	[SerializeField]
	GameObject m_PotatoPopup;
	#endregion

	public int raceTrackSceneIndex = 1;

	// Use this for initialization
	void Awake () {
		m_ScreenTexture.mainTexture = m_WorldScreen;

		if (preallocateMegabytes > 0) {
			PreallocateMonoHeap();
		}

	}

	/// <summary>
	/// Grows the heap by allocating one byte array the size of the gap, dropping the reference and
	/// then collecting, so the grown heap is left as free space. Example: a 64 MB target with 20 MB
	/// in use gives a 44 MB array. If the heap is already at or above the target, the delta is not
	/// positive and only a warning is logged.
	/// </summary>
	void PreallocateMonoHeap () {
		// Pre-allocating is far more effective than the sledge-hammer garbage collector.
		int currentMonoSize = (int) Profiler.GetMonoHeapSize();
		int targetSize = preallocateMegabytes * 1024 * 1024;
		int deltaSize = targetSize - currentMonoSize;
		if (deltaSize > 0) {
			byte[] byteArray = new byte[deltaSize];
			byteArray = null;
			int resultSize = (int) Profiler.GetMonoHeapSize();
			Debug.Log ("[LandingScene] Preallocating mono heap to Target Size: " + formatMegabytes(targetSize) + "\n Before:" + formatMegabytes(currentMonoSize) + "\n Delta:" + formatMegabytes(deltaSize) + "\n Resulting: " + formatMegabytes(resultSize) + "\n Error:" + formatMegabytes(resultSize - targetSize));
			GC.Collect();
		} else {
			Debug.LogWarning("[LandingScene] Skipped Preallocating mono heap to Target Size: " + formatMegabytes(targetSize) + " as it was already: " + formatMegabytes(currentMonoSize) + ". Preallocation size may need to be increased for this platform?");
		}
	}
	/// <summary>
	/// Converts bytes to megabytes with two decimals, so 1572864 becomes "1.50mb".
	/// </summary>
	string formatMegabytes(int pBytes) {
		return ((float) pBytes / 1024 / 1024).ToString("f2")+"mb";
	}


	void Start () {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("SystemInfo: ");
		sb.AppendLine (" systemMemorySize: " + SystemInfo.systemMemorySize);
		sb.AppendLine (" systemMemorySize: " + SystemInfo.systemMemorySize);
		sb.AppendLine (" graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
		sb.AppendLine (" graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
		sb.AppendLine (" graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
		sb.AppendLine (" npotSupport: " + SystemInfo.npotSupport);
		sb.AppendLine (" graphicsDeviceType: " + SystemInfo.graphicsDeviceType);
		sb.AppendLine (" graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
		sb.AppendLine (" graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
		sb.AppendLine (" operatingSystem: " + SystemInfo.operatingSystem);
		sb.AppendLine (" processorCount: " + SystemInfo.processorCount);
		sb.AppendLine (" processorType: " + SystemInfo.processorType);

		Debug.Log (sb.ToString ());

		LoadNextLevel ();
	}

	#region Event handlers
	public void OnPotatoDevicePopupDismissed() {
		m_PotatoPopup.SetActive ( false );

		// Invoke finds the method by its string name, so renaming LoadNextLevel would break this
		// call without a compile error; the 0.5 s delay starts after the popup is hidden.
		Invoke ( "LoadNextLevel", 0.5f );
	}
	#endregion

	void LoadNextLevel() {
		SceneManager.LoadScene ( "RaceTrack" );
	}

}
