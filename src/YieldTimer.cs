using UnityEngine;

//when using these in a loop, should use a while(timer.shouldYield()){ loopAction(); } setup
public class YieldTimer
{
	/// <summary>
	/// Budgets below 0.05 s count as realtime.
	/// </summary>
	public const float realtimeThreshold = 0.05f;

	public float maxProcessTime;//in secs
	private float yieldResumedTime;//last time we were resumed from a yield
	
	public YieldTimer(float pMaxProcessTime)
	{
		maxProcessTime = pMaxProcessTime;
		// The timer's budget starts counting from construction.
		yieldResumedTime = Time.realtimeSinceStartup;
	}

	public static float NeverYieldTime { get { return float.MaxValue; } }
	public static YieldTimer NeverYield { get { return new YieldTimer(NeverYieldTime); } }

	public static YieldTimer AlwaysYield { get { return new YieldTimer(0f); } }

	public bool IsRealtime { get { return maxProcessTime < realtimeThreshold; } }

	public float processTime { get { return Time.realtimeSinceStartup - yieldResumedTime; } }

	//checks to see if we should yield based on the time processed since the last resume
	public bool ShouldYield()
	{
		// Zero marks a forced yield; see ForceYield.
		if(yieldResumedTime == 0.0F)
		{
			return true;
		}

		return processTime >= maxProcessTime;
	}

	/// <summary>
	/// A positive offset moves the baseline later and gives more time before the next yield.
	/// </summary>
	public void OffsetLastYieldTime(float pOffset)
	{
		yieldResumedTime = yieldResumedTime + pOffset;
	}

	public void ForceYield()//once called, ShouldYield will always return true until the next time ResumedFromYield is called
	{
		yieldResumedTime = 0.0f;
	}

	public void ResumedFromYield() //called to set a new baseline
	{
		yieldResumedTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Keeps the baseline, including a forced-yield zero.
	/// </summary>
	public YieldTimer Copy()
	{
		return new YieldTimer(maxProcessTime)
		{
			yieldResumedTime = this.yieldResumedTime,
		}; 
	}
}
