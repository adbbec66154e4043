/*
 * Reads one track object's authored settings: its group, boost and sky behaviour, config and
 * quality flags, spline and pooling range. It also has hooks that add its needs to asset and
 * object count builders, and one that mirrors it about its spline.
 */
using UnityEngine;

/// <summary>
/// The authored data of one track object in a layer.
/// </summary>
public interface ITrackObjectData
{
	string name { get; set; }
	GameObject gameObject { get; }
	Transform transform { get; }

	string contiguousGroup { get; }
	bool contiguousChild { get; }
	bool indestructable { get; }
	eTrackObjectSkyMode skyMode { get; }
	bool visibleDuringBoost { get; }
	bool destroyOnBoostEnd { get; }

	int activeConfigs { get; set; }
	DecorationLevelFlags activeQualityFlags { get; }
	string splineName { get; }
	float layerSplineDist { get; }
	float poolingRangeMin { get; }
	float poolingRangeMax { get; }

	/// <summary>
	/// pMaxViewableDistance is handed through to the asset-count calculation.
	/// </summary>
	void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance);
	void AddObjectTypeRequirements(IObjectRequirementBuilder pObjectCounts);
	void MirrorAboutSpline();
}
