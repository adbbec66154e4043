using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host runs it: the landing scene, the RaceTrack scene's objects, the boot.
/// </summary>
public class BootTests
{
	static void Start()
	{
		EngineLoop.Reset();
		EngineLoop.SceneLoader = Program.LoadScene;
		Program.OpenLandingScene();
	}

	[Fact]
	public void StartReachesTheMainMenuOnTheBuiltTrack()
	{
		Start();

		EngineLoop.StepSeconds(3f);

		Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
		Assert.True(UISingletonScreen<MainMenuScreen>.Instance.IsScreenActive);
		Assert.False(UISingletonScreen<LoadingScreen>.Instance.IsScreenActive);
		Assert.NotEmpty(GameController.Instance.endlessController.builder.activeTracks);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}
}
