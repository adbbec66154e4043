/*
 * Opens the landing scene and checks, after one step, for a SystemInfo line with the processor
 * count, one RaceTrack load and no errors.
 */
using UnityEngine;
using Xunit;

public class LandingSceneTests
{
	[Fact]
	public void LandingSceneLogsDeviceDetailsAndAsksForRaceTrack()
	{
		EngineLoop.Reset();
		Program.OpenLandingScene();

		EngineLoop.Step();

		Assert.Contains(EngineLoop.Logs, l => l.StartsWith("SystemInfo:") && l.Contains(" processorCount: " + SystemInfo.processorCount));
		Assert.Equal(new[] { "RaceTrack" }, EngineLoop.LoadedScenes);
		Assert.Empty(EngineLoop.Errors);
	}
}
