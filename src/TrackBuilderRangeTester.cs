/*
 * Drives a TrackBuilder from this object's position, in edit mode as well as play mode. Each
 * Update copies the radii into the builder's ranges, makes the lane node nearest this transform
 * current, and updates the layers from the distance travelled in that node's track. Gizmos show
 * the projected point on the nearest spline, with wire spheres for the object radius (yellow) and
 * the asset radius (green).
 */
using UnityEngine;

// Test utility for generating track layers and visualising distances
[ExecuteInEditMode]
public class TrackBuilderRangeTester : MonoBehaviour
{
    public TrackBuilder target;
    public float objectRadius;
    public float assetRadius;

    void Start()
    {

    }
    void Update()
    {
        if (target)
        {
            // The asset range is capped by the object radius. For example, assetRadius 30 with
            // objectRadius 20 gives asset ranges of 20, and a negative assetRadius gives 0.
            target.assetRangeBehind = Mathf.Clamp(assetRadius, 0, objectRadius);
            target.assetRangeAhead = Mathf.Clamp(assetRadius, 0, objectRadius);
            target.objectRangeAhead = objectRadius;
            target.objectRangeBehind = objectRadius;

            ClosestSplineResult cs;
            // cs receives the closest spline hit. Its tf is used below to find the point on that
            // spline.
            target.SetCurrentNode(target.FindClosestNodeOnLanes(transform.position, out cs), int.MaxValue);
            if (target.currentNode != null)
            {
                ICurvyBaked sp = target.currentNode.trackInstance.GetCachedSpline((CurvySpline)cs.spline);
                // The interpolated spline point is turned into distance travelled inside the
                // current node's track, and that distance drives the layer update.
                float travel = target.currentNode.GetApproximateTravelInTrack(sp.Interpolate(cs.tf));
                target.UpdateFromCurrentNode(travel, TrackNode.LayerMgrFlags.All);
            }
        }
    }


    void OnDrawGizmos()
    {
        DoGizmos(false);
    }

    void OnDrawGizmosSelected()
    {
        DoGizmos(true);
    }

    void DoGizmos(bool selected)
    {
        Gizmos.matrix = Matrix4x4.identity;

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 2f);

        

        // Stays at the object's own position when there is no target or no hit, so the radius
        // spheres are still drawn.
        Vector3 projectedPos = transform.position;

        if (target != null)
        {
            ClosestSplineResult closest;
            target.FindClosestNodeOnLanes(transform.position, out closest);
            if (closest.HasResult())
            {
                projectedPos = closest.spline.InterpolateFast(closest.tf);
                Gizmos.color = Color.yellow;
                Gizmos.DrawRay(transform.position, projectedPos - transform.position);
            }
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(projectedPos, objectRadius);

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(projectedPos, assetRadius);
        Gizmos.matrix = Matrix4x4.identity;
    }
}
