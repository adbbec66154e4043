using CodeStage.AntiCheat.Examples;
using UnityEngine;
using Xunit;

/// <summary>
/// The Anti-Cheat Toolkit's example rotator that ships with the game.
/// </summary>
public class ActRotatorExampleTests
{
	[Fact]
	public void TheRotatorTurnsItsObjectBySpeedDegreesASecond()
	{
		EngineLoop.Reset();
		ActRotatorExample lRotator = new GameObject("Rotator").AddComponent<ActRotatorExample>();
		lRotator.speed = 45;

		EngineLoop.StepSeconds(2f);

		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 90, 0), lRotator.transform.rotation), 1);
	}
}
