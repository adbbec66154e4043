/*
 * Shows a lane-walker track object in the editor. It routes both Unity gizmo callbacks into
 * DrawGizmos. That method draws the spline offset curve and, when the object is directly selected,
 * a wall-sized activator box and a thin start marker at their spline distances. PolygoonLayerView
 * derives from this class and calls this DrawGizmos before its own drawing.
 */
using UnityEngine;

/// <summary>
/// Unity runs this component's callbacks in edit mode as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class LaneWalkerLayerView : TrackObjectLayerView
{
    public LaneWalkerData data { get { return (LaneWalkerData)base.data; } }

    protected override string GetTrackObjectTypeName()
    {
        return "Walker";
    }

    public override System.Type GetExpectedModelType()
    {
        return typeof(LaneWalkerModel);
    }

    public override System.Type GetExpectedCollisionType()
    {
        return typeof(TrackObjectCollision);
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

    public override void Update()
    {
        base.Update();
    }

    #region Editor
    protected override void DrawGizmos(bool selected)
    {
        base.DrawGizmos(selected);

        if (parent == null || parent.refTrack == null || parent.hideGizmos)
        {
            return;
        }

        ICurvyBaked localSpline = FindCachedLocalSpline();
        if (localSpline == null)
            return;

        // Despite the TF names, both values are distances along the spline. For example,
        // layerSplineDist 100, startOffset 20 and an activator offset of -30 give endTF 120 and
        // activatorTF 90. They become TF values only through DistanceToTF below.
        float endTF = data.layerSplineDist + data.startOffset;
        float activatorTF = endTF + data.CalculateActivatorOffsetFromStart();

        Gizmos.color = selected ? Color.blue : new Color(1, 1, 1, 0.25f);

        data.DrawGizmoSplineOffsetCurve(localSpline, parent.transform.localToWorldMatrix);

        Color transluscentGreen = new Color(0.0f, 1.0f, 0.0f, 0.1f);

        if (selected && IsSelectedDirectly())
        {

            DrawHandle(transform.localToWorldMatrix, selected, transform.up * LaneWalkerData.kDefaultActivatorSize.y * 0.5f, "Intersection");

            float activatorTFDist = localSpline.DistanceToTF(activatorTF);
            float endTFDist = localSpline.DistanceToTF(endTF);

            //Activator 
            float activateExtended = 0;
            // Any part beyond the spline ends is kept as a signed overshoot: negative before 0,
            // positive past Length, and 0 inside. With Length 200 and activatorTF 230, the
            // overshoot is 30. It is added along the parent's rotated Z axis.
            if (activatorTF < 0.0f)
            {
                activateExtended = activatorTF;
            }
            else if (activatorTF > localSpline.Length)
            {
                activateExtended = activatorTF - localSpline.Length;
            }

            //Rough size of the wall
            Vector3 activatorSize = new Vector3(15f, 1f, 0.05f);

            Gizmos.matrix = Matrix4x4.TRS(GetPosition(activatorTFDist) + parent.transform.rotation * new Vector3(0, 0, activateExtended),
                                                                 GetRot(activatorTFDist), Vector3.one);
            
            Gizmos.color = transluscentGreen;
            Gizmos.DrawCube(Vector3.zero, activatorSize);

            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            Gizmos.DrawWireCube(Vector3.zero, activatorSize);

            DrawHandle(Gizmos.matrix, selected, Vector3.up + Vector3.up * activatorSize.y * 0.5f, "Activator");

            //Show the start of the track that has been extended.
            float endExtended = 0;
            if (endTF < 0.0f)
            {
                endExtended = endTF;
            }
            else if (endTF > localSpline.Length)
            {
                endExtended = endTF - localSpline.Length;
            }

            Gizmos.color = transluscentGreen;
            Gizmos.matrix = Matrix4x4.TRS(GetPosition(endTFDist) + parent.transform.rotation * new Vector3(0f, 0f, endExtended),
                                                            GetRot(endTFDist), Vector3.one);
            Gizmos.DrawCube(Vector3.zero, new Vector3(1.5f, 10f, 0.05f));
            DrawHandle(Gizmos.matrix, selected, Vector3.up + Vector3.up * activatorSize.y * 0.5f, "Start");

        }

        // Reset so that later gizmo drawing is not left in the start marker's frame.
        Gizmos.matrix = Matrix4x4.identity;

    }

    /// <summary>
    /// The body is empty, so the "Intersection", "Activator" and "Start" labels draw nothing here.
    /// </summary>
    public static void DrawHandle(Matrix4x4 mat, bool isSelected, Vector3 offset, string label)
    {
    }
    #endregion
}
