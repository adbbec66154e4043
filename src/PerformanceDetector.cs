using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Rates the device so that costly effects are only turned on where they run well. The levels are
/// ordered, so a level can be compared with a minimum (level &gt;= MEDIUM).
/// </summary>
public class PerformanceDetector : SingletonMonoBehaviour<PerformanceDetector>
{
	public enum PerformanceLevel
	{
		UNKNOWN,
		LOW,
		MEDIUM,
		HIGH,
	}

	public PerformanceLevel performanceLevel = PerformanceLevel.UNKNOWN;

	public bool isComplete { get; private set; }

	/// <summary>
	/// Rates the device from its memory and processor count: HIGH from 2 GB and 4 cores, MEDIUM
	/// from 1 GB, else LOW.
	/// </summary>
	public void calculatePerformanceLevel()
	{
		int lMemory = SystemInfo.systemMemorySize;
		if (lMemory >= 2048 && SystemInfo.processorCount >= 4)
		{
			performanceLevel = PerformanceLevel.HIGH;
		}
		else if (lMemory >= 1024)
		{
			performanceLevel = PerformanceLevel.MEDIUM;
		}
		else
		{
			performanceLevel = PerformanceLevel.LOW;
		}
		isComplete = true;
		Debug.Log("[PerformanceDetector] " + performanceLevel);
	}

	/// <summary>
	/// The Android API level read from the operating system text ("Android OS 7.0 / API-24 ..."),
	/// or 0 off Android.
	/// </summary>
	public int androidApiVersion()
	{
		Match lMatch = Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)");
		return lMatch.Success ? int.Parse(lMatch.Groups[1].Value) : 0;
	}
}
