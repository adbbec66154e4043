using UnityEngine;

/// <summary>
/// The player's target speed over the time of a run.
/// </summary>
[System.Serializable]
public class SpeedTimeCurve
{
	/// <summary>
	/// Speed (value) against seconds into the run (time).
	/// </summary>
	public AnimationCurve speedOverTime = new AnimationCurve();

	/// <summary>
	/// Integrates the speed over the curve's time span in pSamples steps and returns the same
	/// speeds keyed by the distance travelled when they are reached. For example a constant speed
	/// of 10 over 60 seconds gives 10 at every distance from 0 to 600.
	/// </summary>
	public AnimationCurve CreateSpeedDistanceCurve(int pSamples)
	{
		AnimationCurve lCurve = new AnimationCurve();
		Keyframe[] lKeys = speedOverTime.keys;
		if (lKeys.Length == 0)
		{
			return lCurve;
		}

		float lStart = lKeys[0].time;
		float lStep = (lKeys[lKeys.Length - 1].time - lStart) / pSamples;
		float lDistance = 0f;
		float lSpeed = speedOverTime.Evaluate(lStart);
		lCurve.AddKey(0f, lSpeed);
		for (int i = 1; i <= pSamples && lStep > 0f; i++)
		{
			float lNextSpeed = speedOverTime.Evaluate(lStart + i * lStep);
			lDistance += 0.5f * (lSpeed + lNextSpeed) * lStep;
			lSpeed = lNextSpeed;
			lCurve.AddKey(lDistance, lSpeed);
		}
		return lCurve;
	}
}
