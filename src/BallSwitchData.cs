/*
 * Track object data carrying a serialized point award, default 1, exposed read-only; its pool
 * requirements come straight from the base class.
 */
using UnityEngine;

public class BallSwitchData : TrackObjectData
{
	[SerializeField]
	private int m_AwardedPoints = 1;

	public int awardedPoints
	{
		get
		{
			return m_AwardedPoints;
		}
	}

	public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
	{
		base.AddAssetPoolRequirements(pAssetCounts, pMaxViewableDistance);
	}
}
