/*
 * Shows a metric trigger in the editor: both gizmo callbacks draw the base trigger gizmos plus a
 * solid green sphere of radius 1 at the object's position.
 */
using UnityEngine;

public class MetricTriggerLayerView : TriggerObjectLayerView
{
    public MetricTriggerData data { get { return (MetricTriggerData)base.data; } }

    protected override string GetTrackObjectTypeName()
    {
        return "Metric";
    }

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

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    #region Editor
    protected override void DrawGizmos(bool selected)
    {
        base.DrawGizmos(selected);
        Gizmos.color = Color.green;
        // The identity matrix makes the sphere use the world position, whatever matrix the base
        // drawing left set.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.DrawSphere(transform.position, 1f);
    }
    #endregion
}
