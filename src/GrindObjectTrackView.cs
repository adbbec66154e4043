/*
 * Marked obsolete; it adds only gizmo drawing and the grind group prefix constant to the base
 * view.
 */
using System;
using UnityEngine;

[Obsolete]
public class GrindObjectTrackView : TrackObjectTrackView
{
    public const string kGrindGroupPrefix = "Grind:";

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    protected override void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }
}
