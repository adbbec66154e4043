/*
 * Tracks the current run's score as shared static state. Each AddPoints call with a positive
 * amount counts one raw hit, adds the amount times the effective multiplier (base multiplier ×
 * boost), and counts one concurrent hit toward the next multiplier step. Every ten concurrent hits
 * raise the base multiplier by one until it reaches ten, and LoseMultiplier drops it back to the
 * floor set by SetMinMultiplier. Changes are reported through public static delegate fields that
 * listeners assign. The fields start at zero, so the effective multiplier is 0 and AddPoints
 * scores nothing until Reset has run.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class GamePoints
{
	#region constants
	/// <summary>
	/// Number of concurrent hits needed for each one-step rise of the base multiplier.
	/// </summary>
	private const int POINTS_MULT_REQ = 10;
	/// <summary>
	/// Cap on the base multiplier reached through concurrent hits; the boost still multiplies on
	/// top, so the effective value can go higher.
	/// </summary>
	private const int POINTS_MAX_MULT = 10;
	#endregion

	#region public properties
	public static int pointsRaw
	{
		get { return m_PointsRaw; }
	}

	public static int points
	{
		get {return m_Points; }
	}
	
	public static int pointsMultiplier
	{
		get { return m_PointsMultiplier; }
	}
	
	public static int pointsMultiplierBoost
	{
		get { return m_PointsMultiplierBoost; }
	}
	
	public static int pointsConcurrent
	{
		get { return m_PointsConcurrent; }
	}

	/// <summary>
	/// Multiplier counted from the minimum, starting at 1; for example, minimum 3 and multiplier 5
	/// give 3.
	/// </summary>
	public static int pointsMultiplierRaw
	{
		get { return m_PointsMultiplier - m_PointsMultiplierMin + 1; }
	}

	/// <summary>
	/// For example, multiplier 4 and boost 2 make each point worth 8.
	/// </summary>
	static int pointsEffectiveMultiplier
	{
		get { return m_PointsMultiplier * m_PointsMultiplierBoost; }
	}
	public static int shinPadCharges
	{
		get { return m_ShinPadCharges;}
	}
	#endregion
	
	#region public functions
	
	public static void Reset()
	{
		m_PointsRaw = 0;
		m_Points = 0;
		m_PointsConcurrent = 0;
		m_PointsMultiplier = 1;
		m_PointsMultiplierBoost = 1;
		m_PointsMultiplierMin = 1;
		ResetShinPadCharges();
		
		// Reports effective multiplier 1 with a change of 0, then boost 1 with minimum 1.
		if(multiplierChanged != null) multiplierChanged(1, 0);
		if(boostChanged != null) boostChanged(1, 1);
		if(concurrentChanged != null) concurrentChanged(0);
		if(rawChanged != null) rawChanged(0, 0);
	}
	
	public static void LoseMultiplier()
	{
		// Kept before clearing so listeners learn how much progress toward the next step was
		// thrown away; SetPointsMultiplier(1) is raised to the minimum if that is higher.
		int lostMultiConcurrent = m_PointsConcurrent;
		m_PointsConcurrent = 0;
		SetPointsMultiplier(1);
		
		if(multiplierLost != null) multiplierLost(lostMultiConcurrent);
	}
	
	/// <summary>
	/// Non-positive amounts change nothing and return 0. Raw and concurrent counts always rise by
	/// one per call, whatever the amount. Points are added before the concurrent step, so a hit
	/// that raises the multiplier is still scored at the old one. For example, with multiplier 1
	/// and 9 concurrent, AddPoints(5) returns 5 and then the multiplier becomes 2.
	/// </summary>
	public static int AddPoints(int lAmount)
	{
		int initialPoints = m_Points;
		if(lAmount > 0)
		{
			// increment raw points
			int incrementAmount = 1;
			IncrementRawPoints(incrementAmount);
			// increment current points
			IncrementPoints(lAmount);
			
			// attempt to increment multiplier points
			IncrementConcurrentPoints(incrementAmount);
		}
		
		return m_Points - initialPoints;
	}
	
	public static void SetMinMultiplier(int lValue)
	{
		// flooring it to anything below 1 is invalid
		m_PointsMultiplierMin = Mathf.Max(1, lValue);
		// reapply current multiplier to bound it by the new minimum
		SetPointsMultiplier(m_PointsMultiplier);
		// The minimum is sent with the boost so listeners see the new floor.
		if(boostChanged != null) boostChanged(m_PointsMultiplierBoost, m_PointsMultiplierMin);
	}
	
	public static void SetBoostMultiplier(int lValue)
	{
		// flooring it to anything below 1 is invalid
		m_PointsMultiplierBoost = Mathf.Max(1, lValue);
		// reapply current multiplier to report the new effective multiplier
		SetPointsMultiplier(m_PointsMultiplier);
		if(boostChanged != null) boostChanged(m_PointsMultiplierBoost, m_PointsMultiplierMin);
	}
	#endregion
	
	#region private functions
	private static void IncrementRawPoints(int lAmount)
	{
		int previousRawPoints = m_PointsRaw;	
		m_PointsRaw += lAmount;
		// Increment returns the lifetime total, which serves as progress for the three achievement
		// ranks below.
		int totalRawPoints = GameStats.Increment(GameStats.eGameStat.TotalTargetsHit,lAmount);
		
		//check for targets hit achievements
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Sharpshooter_Rank1, totalRawPoints );
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Sharpshooter_Rank2, totalRawPoints );
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Sharpshooter_Rank3, totalRawPoints );
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore( Mission.EObjectiveType.k_targetsHit, lAmount );
		
		// The reported increment equals lAmount, which AddPoints always passes as 1.
		if(rawChanged != null) rawChanged(m_PointsRaw, m_PointsRaw - previousRawPoints);
	}
	private static void IncrementPoints(int lAmount)
	{
		// multiply amount by effective multiplier
		lAmount *= pointsEffectiveMultiplier;
		// increment
		m_Points += lAmount;
		// pass increment amount to UI for visual score tracking
		SingletonMonoBehaviour<UI>.Instance.AddScore(lAmount);
	}
	
	
	/// <summary>
	/// Worked case: multiplier 3 and concurrent 9 become concurrent 10, so the multiplier goes to 3
	/// + 10/10 = 4 and concurrent wraps to 10 % 10 = 0. Once the multiplier is at the cap, later
	/// calls skip everything, including the concurrentChanged event.
	/// </summary>
	private static void IncrementConcurrentPoints(int lAmount)
	{
		// no need to increment anything if max multiplier
		if(m_PointsMultiplier < POINTS_MAX_MULT)
		{
			// increment concurrent points
			m_PointsConcurrent += lAmount;
			
			// set points multiplier to new value by adding divided remainder (rounded down) to current points multiplier
			SetPointsMultiplier(m_PointsMultiplier + ((int)(m_PointsConcurrent / ((float)POINTS_MULT_REQ))));
			
			// check for max multiplier being reached
			if(m_PointsMultiplier >= POINTS_MAX_MULT)
			{
				// Pinned at a full step instead of wrapping, so a progress display stays full, and
				// LoseMultiplier reports this value as lost.
				m_PointsConcurrent = POINTS_MULT_REQ;
			}
			else
			{
				// use modulus to include remaining divided results
				m_PointsConcurrent %= POINTS_MULT_REQ;
			}
			
			if(concurrentChanged != null) concurrentChanged(m_PointsConcurrent);
		}

	}
	
	/// <summary>
	/// The previous value is the effective one, boost included. When SetBoostMultiplier calls this
	/// after changing the boost, that previous value already uses the new boost, so the reported
	/// change covers only the base multiplier.
	/// </summary>
	private static void SetPointsMultiplier(int lAmount)
	{
		// record current multiplier before increment
		int previousMultiplier = pointsEffectiveMultiplier;
		// set new multiplier after bounding it
		m_PointsMultiplier = Mathf.Max(m_PointsMultiplierMin, lAmount);
		
		if(multiplierChanged != null) multiplierChanged(pointsEffectiveMultiplier, pointsEffectiveMultiplier - previousMultiplier);
	}
	
	public static void ResetShinPadCharges()
	{
		// Charges come from an outfit power attribute, so Reset depends on the OutfitPowerManager
		// singleton existing.
		m_ShinPadCharges = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.PolygoonProtection);
	}

	public static void LoseShinPadCharge()
	{
		// The count floors at zero, and the event fires only when a charge was actually used, not
		// when none were left.
		--m_ShinPadCharges;

		if(m_ShinPadCharges < 0)
		{
			m_ShinPadCharges = 0;
		}
		else
		{
			if(shinPadChargesChanged != null) 
				shinPadChargesChanged();			
		}
	}

	#endregion
	
	#region public members
	public delegate void MultiplierChanged(int lMultiplier, int lIncrement);
	public delegate void BoostChanged(int lBoost, int lMin);
	public delegate void ConcurrentChanged(int lConcurrent);
	public delegate void MultiplierLost(int lConcurrentLost);
	public delegate void RawChanged(int lRaw, int lIncrement);
	public delegate void ShinPadChargeChanged();

	public static MultiplierChanged multiplierChanged = null;
	public static BoostChanged boostChanged = null;
	public static ConcurrentChanged concurrentChanged = null;
	public static MultiplierLost multiplierLost = null;
	public static RawChanged rawChanged = null;
	public static ShinPadChargeChanged shinPadChargesChanged = null;
	#endregion
	
	#region private members
	/// <summary>
	/// ObscuredInt keeps its value encoded in memory and converts implicitly to and from int.
	/// </summary>
	static ObscuredInt m_PointsRaw = 0;
	static ObscuredInt m_Points = 0;
	static ObscuredInt m_PointsConcurrent = 0;
	static ObscuredInt m_PointsMultiplier = 0;
	static ObscuredInt m_PointsMultiplierBoost = 0;
	static ObscuredInt m_PointsMultiplierMin = 0;
	static ObscuredInt m_ShinPadCharges = 0;
	#endregion
}
