/*
 * Shows a jump-path track object in the editor and decides how its jump arc is previewed.
 * BuildVisualisation caches one mesh visualiser per coin-jump pickup prefab path and fills a
 * placeholder visualiser. DrawJumpVisualisation samples the jump arc along the local spline at a
 * preview velocity and draws a mesh or gizmo at each sample. For BoostJump, BuildVisualisation
 * must run before drawing, because the draw step looks up pickupVisualisers by path. The two
 * static preview fields are shared by every instance, so changing them changes every jump preview
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BrivaRo;

public class JumpPathLayerView : TrackObjectLayerView
{
#region Properties
    /// <summary>
    /// A direct cast: it throws InvalidCastException if data holds another type, and gives null
    /// when data is null.
    /// </summary>
    public JumpPathData jumpData { get { return (JumpPathData)data; } }
    /// <summary>
    /// Passed to GetCoinJumpPickup to pick which pickup path each boost-jump sample shows. It is
    /// static, so one value applies to all jump views.
    /// </summary>
    public static int viewCoinJumpUpgradeLevel = 0;

    /// <summary>
    /// Fraction between the player's MinVelocity and MaxVelocity used for the preview arc; 0.5 is
    /// the midpoint.
    /// </summary>
    public static float viewVelocityPercentage = 0.5f;

    public static float viewVelocity
    {
        get
        {
            // Mathf.Lerp clamps the fraction to 0..1. For example, min 10, max 30 and 0.5 give 20.
            // DrawJumpVisualisation repeats this calculation inline for non-sky jumps.
            return Mathf.Lerp(StaticTrackServiceProvider.Get().playerController.MinVelocity,
                              StaticTrackServiceProvider.Get().playerController.MaxVelocity,
                              viewVelocityPercentage);
        }
    }

#endregion

    protected override string GetTrackObjectTypeName()
    {
        // When jumpData is null, or the enum value is not listed, the code falls through to
        // "Jump".
        if (jumpData != null)
        {
            switch (jumpData.jumpType)
            {
                case JumpPathData.eJumpType.Standard:
                    return "Jump";
                case JumpPathData.eJumpType.BoostJump:
                    return "JumpBoost";
                case JumpPathData.eJumpType.SkyJump:
                    return "JumpSky";
            }
        }
        return "Jump";
    }

#region MonoBehaviours
    protected override void OnDestroy() 
    {
        base.OnDestroy();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }
#endregion

    public override void Update()
    {
        base.Update();
    }

#region Visualisation
    private MeshVisualiser placeholderPickupVisualiser;
    private Dictionary<string, MeshVisualiser> pickupVisualisers;

    /// <summary>
    /// Clearing the dictionary makes the next BuildVisualisation reload every path. The placeholder
    /// visualiser object is kept and only emptied, so it is reused.
    /// </summary>
    public override void DestroyVisualisation()
    {   
        base.DestroyVisualisation();

        if(pickupVisualisers != null)
        {
            foreach(KeyValuePair<string, MeshVisualiser> kvp in pickupVisualisers)
            {
                kvp.Value.DestroyMeshes();
            }
            pickupVisualisers.Clear();
        }
        if(placeholderPickupVisualiser != null)
        {
            placeholderPickupVisualiser.DestroyMeshes();
        }
    }

    public override void BuildVisualisation()
    {
        base.BuildVisualisation();

        // Keyed by prefab path; created lazily and kept across rebuilds.
        if(pickupVisualisers == null)
        {
            pickupVisualisers = new Dictionary<string, MeshVisualiser>();
        }

        var coinJumpPickupData = (StaticTrackServiceProvider.Get().pickupManager.GetPickup(typeof(CoinJumpPickup)));
        // The pickup manager must hold a CoinJumpPickup here; otherwise the `as` cast gives null
        // and the loop below throws.
        CoinJumpPickup coinJumpPickup = coinJumpPickupData.DataReference as CoinJumpPickup;

        foreach(var upgrade in coinJumpPickup.m_CoinJumpUpgrades)
        {
            foreach(string path in upgrade.m_Pickups.Select(level => level.m_PickupPath))
            {
                // The ContainsKey check loads a path only once when several upgrade levels share
                // it. Without a parent nothing is cached at all.
                if(parent && !pickupVisualisers.ContainsKey(path))
                {
                    GameObject pickup = parent.LoadThemedPrefab<GameObject>(path);

                    if (pickup == null)
                    {
                        // Failed loads are not cached, so they are retried and logged again on
                        // every build.
                        Debug.LogError("Couldn't load pickup:" + path, gameObject);
                        continue;
                    }
                    MeshVisualiser visualiser = new MeshVisualiser();
                    // Passing the prefab root's worldToLocalMatrix cancels the root's own
                    // transform, so the meshes sit relative to the root.
                    visualiser.BuildGameObject(pickup, pickup.transform.worldToLocalMatrix);
                    pickupVisualisers.Add(path, visualiser);
                }
            }
        }
        if(placeholderPickupVisualiser == null)
        {
            placeholderPickupVisualiser = new MeshVisualiser();
        }

        // The pickup cache above is filled only when there is a parent; the placeholder build needs
        // it too.
        if(!parent)
        {
            return;
        }

        // The fallback goes first, at index 0. The builder lifts each entry by its index, so the
        // fallback sits at height 0 and placeholders start at 1; with no fallback, the first
        // placeholder takes height 0.
        List<string> visPaths = new List<string>();
        if(!string.IsNullOrEmpty(jumpData.fallbackPlaceholderPickup))
        {
            visPaths.Add(jumpData.fallbackPlaceholderPickup);
        }
        visPaths.AddRange(jumpData.placeholderPickups);

        PlaceholderPickupLayerView.BuildPlaceholderPickupMeshVisualiser(placeholderPickupVisualiser, parent, visPaths);
    }

    protected override void DrawVisualisation()
    {
        DrawJumpVisualisation(true);
    }

    /// <summary>
    /// Selects DrawMeshes or DrawGizmos for every sample. It returns early when there is no parent,
    /// reference track or local spline.
    /// </summary>
    private void DrawJumpVisualisation(bool drawMeshNotGizmo)
    {
        if (parent == null || parent.refTrack == null)
        {
            return;
        }

        ICurvyBaked localSpline = FindCachedLocalSpline();
        if (localSpline == null)
            return;

        float viewVelocity;

        // Sky jumps preview at the rocket-boost base velocity; all other types use the lerped
        // preview velocity.
        if (jumpData.jumpType == JumpPathData.eJumpType.SkyJump) 
        {
            viewVelocity = StaticTrackServiceProvider.Get().playerController.rocketBoostBaseVelocity;
        } else 
        {
             viewVelocity = Mathf.Lerp(StaticTrackServiceProvider.Get().playerController.MinVelocity,
                              StaticTrackServiceProvider.Get().playerController.MaxVelocity,
                              viewVelocityPercentage);
        }

        List<Vector3> pos = new List<Vector3>();
        List<Quaternion> rot = new List<Quaternion>();

        // The range 0 to float.MaxValue leaves the end of the arc to CalcSplineJumpPositions,
        // whereas DrawGizmos passes localSpline.Length.
        jumpData.CalcSplineJumpPositions(ref pos, ref rot, viewVelocity, localSpline, 0f, float.MaxValue, 1f);
        for (int i = 0; i < pos.Count; i++)
        {
            // The sampled poses are treated as parent-local, so the parent's local-to-world matrix
            // puts them in world space.
            Matrix4x4 mat = parent.transform.localToWorldMatrix * Matrix4x4.TRS(pos[i], rot[i], Vector3.one);
            MeshVisualiser visualiser = null;

            // For BoostJump with 5 samples: i 0 to 2 draw coin pickups, i 3 gets no visualiser and
            // is skipped, and i 4 draws the placeholder. Every other jump type uses the base
            // visualiser for every sample.
            if(jumpData.jumpType == JumpPathData.eJumpType.BoostJump && i == (pos.Count - 1))
            {
                visualiser = this.placeholderPickupVisualiser;
            }
            if(jumpData.jumpType != JumpPathData.eJumpType.BoostJump)
            {
                visualiser = this.visualiser;
            }
            else if(i < (pos.Count - 2))
            {
                // The divisor is Count-1, but only i < Count-2 reaches here, so percent never
                // reaches 1. With 5 samples it takes 0, 0.25 and 0.5.
                float percent = i / (float)(pos.Count - 1);

                var coinJumpPickupData = StaticTrackServiceProvider.Get().pickupManager.GetPickup(typeof(CoinJumpPickup));
                CoinJumpPickup coinJumpPickup = coinJumpPickupData.DataReference as CoinJumpPickup;
            
                string path = coinJumpPickup.GetCoinJumpPickup(viewCoinJumpUpgradeLevel, percent);
                // An empty path leaves visualiser null, and that sample is skipped silently. A
                // path missing from the cache also leaves it null, but logs a warning.
                if(!string.IsNullOrEmpty(path) && !pickupVisualisers.TryGetValue(path, out visualiser))
                {
                    Debug.LogWarning("Expected pickup visualiser for pickup path: " + path, gameObject);
                }
            }
            
            if(visualiser != null)
            {
                if(drawMeshNotGizmo)
                {
                    visualiser.DrawMeshes(mat);
                }
                else
                {
                    visualiser.DrawGizmos(mat);
                }
            }

        }
    }
#endregion

#region Editor
    /// <summary>
    /// Sky jumps draw one green arc at rocket velocity. Other types draw green at min velocity, red
    /// at max and grey at the preview velocity. The jump meshes are then drawn as blue gizmos, with
    /// alpha 0.5 when selected and 0.01 otherwise.
    /// </summary>
    protected override void DrawGizmos(bool selected)
    {
        if (parent == null || parent.refTrack == null || parent.hideGizmos)
        {
            return;
        }

        ICurvyBaked localSpline = FindCachedLocalSpline();
        if (localSpline == null)
            return;

        List<Vector3> pos = new List<Vector3>();
        List<Quaternion> rot = new List<Quaternion>();

        if (jumpData.jumpType == JumpPathData.eJumpType.SkyJump)
        {
            Gizmos.matrix = parent.transform.localToWorldMatrix;
            Gizmos.color = Color.green;
            jumpData.CalcSplineJumpPositions(ref pos, ref rot, StaticTrackServiceProvider.Get().playerController.rocketBoostBaseVelocity,
                                             localSpline,
                                             0f, localSpline.Length, 1f);
            TrackLayer.GizmosDrawLine(pos);
        }
        else
        {
            float pickupMinMagnetSpeed = StaticTrackServiceProvider.Get().playerController.MinVelocity;
            float pickupMaxMagnetSpeed = StaticTrackServiceProvider.Get().playerController.MaxVelocity;

            Gizmos.matrix = parent.transform.localToWorldMatrix;
            Gizmos.color = Color.green;
            jumpData.CalcSplineJumpPositions(ref pos, ref rot, pickupMinMagnetSpeed, localSpline,
                                             0f, localSpline.Length, 1f);
            TrackLayer.GizmosDrawLine(pos);
            Gizmos.color = Color.red;
            jumpData.CalcSplineJumpPositions(ref pos, ref rot, pickupMaxMagnetSpeed, localSpline, 0f, localSpline.Length, 1f);
            TrackLayer.GizmosDrawLine(pos);
            Gizmos.color = Color.grey;
            jumpData.CalcSplineJumpPositions(ref pos, ref rot, Mathf.Lerp(pickupMinMagnetSpeed, pickupMaxMagnetSpeed, viewVelocityPercentage),
                                             localSpline, 0f, localSpline.Length, 1f);
            TrackLayer.GizmosDrawLine(pos);
            // Reset after the three arcs so later gizmos are not drawn in the parent's frame.
            Gizmos.matrix = Matrix4x4.identity;

        }
        
        Gizmos.color = selected ? new Color(0f, 0f, 1f, 0.5f) : new Color(0f, 0f, 1f, 0.01f);
        DrawJumpVisualisation(false);

        // The pooling range is shown only when this object itself is selected, not just one of its
        // relatives.
        if (selected && IsSelectedDirectly())
        {
            DrawPoolingRangeGizmos();
        }
    }
#endregion

}
