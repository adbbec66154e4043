using UnityEngine;
using Xunit;

/// <summary>
/// EffectsState's colour blend between two effect states, through hue (HSBColor) or straight RGB.
/// </summary>
public class EffectsColourTests
{
	static void AssertColour(Color pExpected, Color pActual)
	{
		Assert.Equal(pExpected.r, pActual.r, 3);
		Assert.Equal(pExpected.g, pActual.g, 3);
		Assert.Equal(pExpected.b, pActual.b, 3);
		Assert.Equal(pExpected.a, pActual.a, 3);
	}

	[Fact]
	public void AHueBlendGoesTheShortWayRoundAndKeepsTheBrightness()
	{
		AssertColour(new Color(1, 0, 1, 1), EffectsState.LerpColour(Color.red, Color.blue, 0.5f, true));
		AssertColour(new Color(0.5f, 0, 0.5f, 1), EffectsState.LerpColour(Color.red, Color.blue, 0.5f, false));
		AssertColour(Color.blue, EffectsState.LerpColour(Color.red, Color.blue, 1f, true));
	}
}
