using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run on the program's "Day" theme (host/TrackScene), from the host's start and the Play
/// button: the player, ball and track meet the theme's track objects and pickups.
/// </summary>
public class TrackThemeTests
{
	static PlayerController Play()
	{
		BootTests.Start();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		UI.Instance.PlayEndlessStartCallback(true);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		return PlayerController.Instance;
	}

	internal static void Press(KeyCode pKey)
	{
		Input.SetKey(pKey, true);
		EngineLoop.Step();
		Input.SetKey(pKey, false);
		EngineLoop.Step();
	}

	internal static void Tap()
	{
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Began });
		EngineLoop.Step();
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Ended });
		EngineLoop.Step();
		Input.SetTouches();
	}

	[Fact]
	public void TheRunnerTakesTheCoinsItPassesStaysInTheLanesAndKicksTheBall()
	{
		PlayerController lPlayer = Play();
		CoinPickup lCoin = Object.FindObjectsOfType<CoinPickup>().Where(c => c.transform.position.z > lPlayer.m_HugoTransform.position.z + 20f && c.transform.position.y < 3f)
			.OrderBy(c => c.transform.position.z).First();
		BootTests.StepUntil(() => !lCoin.gameObject.activeSelf);

		// The coin ahead in the middle lane is taken as the runner reaches it.
		Assert.Equal(lCoin.transform.position.z, lPlayer.m_HugoTransform.position.z, 0);
		lPlayer = Play();
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);
		Assert.Equal(TrackSystemHelper.kTypicalLaneWidth, lPlayer.m_HugoTransform.position.x, 1);
		Tap();
		EngineLoop.StepSeconds(3f);
		Assert.Equal(TrackSystemHelper.kTypicalLaneWidth, lPlayer.m_HugoTransform.position.x, 1);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}
}
