using UnityEngine;

/// <summary>
/// Tweens the game's time scale from "from" to "to" over its duration. It runs in unscaled time (the
/// default of its tweener), so the time scale it moves does not hold it back; the "Resume" panel's
/// ResumeTimeController times it, so that a resume brings the run back to normal speed.
/// </summary>
public class TweenTimeScale : UITweener
{
	public float from = 0f;
	public float to = 1f;

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		Time.timeScale = Mathf.Lerp(from, to, pFactor);
	}

	/// <summary>
	/// Stopped before its end (its panel hidden early, as a tutorial respawn hides it), it leaves the
	/// time scale where it was bringing it.
	/// </summary>
	private void OnDisable()
	{
		Time.timeScale = to;
	}
}
