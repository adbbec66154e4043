/*
 * Obsolete track object data whose destroyOnBoostEnd always reports true.
 */
using System;
using UnityEngine;

[Obsolete]
public class GrindObjectData : TrackObjectData
{
	public bool isTrickStartRail;

	public override bool destroyOnBoostEnd
	{
		get
		{
			return true;
		}
	}

	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
	}
}
