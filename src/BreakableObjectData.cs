/*
 * Track object data that fails validation, after the base checks, unless both its model and
 * collision prefab paths are set.
 */
using UnityEngine;

public class BreakableObjectData : TrackObjectData
{
	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
	}

	public override void RunValidation()
	{
		base.RunValidation();
		if (string.IsNullOrEmpty(modelPrefabPath))
		{
			throw new ValidationException("Expected a modelPrefabPath", base.gameObject);
		}
		if (string.IsNullOrEmpty(collisionPrefabPath))
		{
			throw new ValidationException("Expected a collisionPrefabPath", base.gameObject);
		}
	}
}
