/*
 * Holds candidate pickup model paths plus a fallback path; each is registered once for pooling and
 * swapped for its mirrored path when the object is mirrored about the spline.
 */
using UnityEngine;
using BrivaRo.PickupManager;
using ResourceMan;
using System.Collections.Generic;

public class PlaceholderPickupData : TrackObjectData {

    [ResManAssetAttribute("Prefabs/Pickups/", ".prefab")]
    public string fallbackPickupModel;

    [ResManAssetAttribute("Prefabs/Pickups/", ".prefab")]
    public List<string> validPickupModels = new List<string>();

    public float pickupSelectionRange = 60f;

    public override bool visibleDuringBoost  {
        get {
            return false;
        }
    }

    public override bool destroyOnBoostEnd {
        get {
            return false;
        }
    }

    public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance) {
        for (int i = 0; i < validPickupModels.Count; i++) {
            pAssetCounts.Add(validPickupModels[i]);
        }
        pAssetCounts.Add(fallbackPickupModel);
    }

    public override void MirrorAboutSpline() {
        base.MirrorAboutSpline();
        for (int i = 0; i < validPickupModels.Count; i++) {
            string newPath;
            // The out value is stored whatever TryMirrorAssetPath returns.
            TrackSystemHelper.TryMirrorAssetPath(validPickupModels[i], out newPath);
            validPickupModels[i] = newPath;
        }
        TrackSystemHelper.TryMirrorAssetPath(fallbackPickupModel, out fallbackPickupModel);
    }

}
