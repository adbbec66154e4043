using UnityEngine;

/// <summary>
/// How a layer authored along a straight length is laid along a dynamic track's path.
/// </summary>
public static class DeformToSpline
{
	public enum Mode
	{
		/// <summary>The layer is laid once, unscaled.</summary>
		OnceNoScale,
		/// <summary>The layer is repeated as often as it fits and scaled to fill the path exactly.</summary>
		RepeatAndScale,
		/// <summary>The layer is laid once and scaled to the path's length.</summary>
		ScaleToFill,
	}

	/// <summary>
	/// For example a path of 120 and a layer of 50 give scale 1 and 1 iteration (OnceNoScale),
	/// scale 1.2 and 2 iterations (RepeatAndScale), or scale 2.4 and 1 iteration (ScaleToFill).
	/// </summary>
	public static void CalculateScaleAndIterations(Mode pMode, float pPathLength, float pLayerLength, out float pScale, out int pIterations)
	{
		switch (pMode)
		{
			case Mode.RepeatAndScale:
				pIterations = Mathf.Max(1, Mathf.FloorToInt(pPathLength / pLayerLength));
				pScale = pPathLength / (pIterations * pLayerLength);
				break;
			case Mode.ScaleToFill:
				pIterations = 1;
				pScale = pPathLength / pLayerLength;
				break;
			default:
				pIterations = 1;
				pScale = 1f;
				break;
		}
	}
}
