/*
 * Maps an awarded point value to an object pool and a colour, each found by a linear search over
 * inspector-set arrays for the first entry with equal points.
 */
using UnityEngine;

public class TieredTargetController : SingletonMonoBehaviour<TieredTargetController>
{
	[System.Serializable]
	public class TieredTargetPool
	{
		[SerializeField]
		public Pool      m_Pool;
		[SerializeField]
		public int       m_AwardedPoints = 1;
	}
	[SerializeField]
	TieredTargetPool[]	m_TieredTargets;
	
	[System.Serializable]
	public class TieredTargetColour
	{
		[SerializeField]
		public int       m_AwardedPoints = 1;
		[SerializeField]
		public Color     m_Colour        = Color.white;
	}
	[SerializeField]
	TieredTargetColour[] m_TieredColours;
	
	public Transform GetTarget(int lAwardedPoints, Transform lParent)
	{
		TieredTargetPool lPool = FindPool(lAwardedPoints);
		if(lPool != null)
		{
			// Takes a target from the matching pool, passing lParent with zero position, identity
			// rotation and unit scale; no matching pool gives null.
			return lPool.m_Pool.Take(lParent, Vector3.zero, Quaternion.identity, Vector3.one);
		}
		return null;
	}
	
	public void ReturnTarget(int lAwardedPoints, Transform lTarget)
	{
		if(lTarget != null)
		{
			TieredTargetPool lPool = FindPool(lAwardedPoints);
			lPool.m_Pool.Return(lTarget);
		}
	}
	
	public Color GetTargetColour(int lAwardedPoints)
	{
		TieredTargetColour lTC = FindColour(lAwardedPoints);
		// A missing colour falls back to white after the lookup logs an error.
		return (lTC == null ? Color.white : lTC.m_Colour);
	}
	
	TieredTargetPool FindPool(int lAwardedPoints)
	{
		if(m_TieredTargets != null && m_TieredTargets.Length > 0)
		{
			TieredTargetPool lPool = null;
			for(int i = 0; i < m_TieredTargets.Length; ++i)
			{
				lPool = m_TieredTargets[i];

				// Null entries and entries without a pool are skipped, so the first usable entry
				// with matching points wins.
				if(lPool != null && lPool.m_Pool != null && lPool.m_AwardedPoints == lAwardedPoints)
				{
					return lPool;
				}
			}
		}
		else
		{
			// An empty or missing array logs this message and then the not-found message as well,
			// before returning null.
			Debug.LogError("[TieredTargets] No targets could be found");
		}
		Debug.LogError("[TieredTargets] Could not find pool for score of " + lAwardedPoints);
		return null;
	}
	
	TieredTargetColour FindColour(int lAwardedPoints)
	{
		if(m_TieredColours != null && m_TieredColours.Length > 0)
		{
			TieredTargetColour lTC = null;
			for(int i = 0; i < m_TieredColours.Length; ++i)
			{
				lTC = m_TieredColours[i];
				
				if(lTC != null && lTC.m_AwardedPoints == lAwardedPoints)
				{
					return lTC;
				}
			}
		}
		else
		{
			Debug.LogError("[TieredTargets] No colours could be found");
		}
		Debug.LogError("[TieredTargets] Could not find colour for score of " + lAwardedPoints);
		return null;
	}
}
