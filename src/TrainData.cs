/*
 * Describes a train of carriages as lane-walker data, where each Carriage entry names model,
 * collision and pickup prefabs and where its pickups sit along it. Asset pool counts are doubled
 * by kTrainObjectRequirementMultiplier, and the object requirements add one view of whatever type
 * TrackObjectTrackViewFactory maps this data to. Mirroring runs the base mirror and then swaps
 * every carriage's asset paths, and validation requires a model and a collision path on every
 * carriage.
 */
using UnityEngine;
using ResourceMan;


public class TrainData : LaneWalkerData
{
    // Local Data //
    [System.Serializable]
    public class Carriage
    {
        [ResManAsset(null, ".prefab")]
        public string carriageModel;
        [ResManAsset(null, ".collision.prefab")]
        public string carriageCollision;

        [ResManAsset("Prefabs/Pickups/", ".prefab")]
        public string pickupModel;
        public float pickupOffsetY;
        [Range(0, 1)]
        public float pickupStartTf = 0.3f;
        [Range(0, 1)]
        public float pickupEndTf = 0.9f;
        public int pickupCount = 2;

        /// <summary>
        /// Spreads pickups evenly between pickupStartTf and pickupEndTf of the length: with 0.3,
        /// 0.9, a count of 2 and length 10, pickup 0 sits at 3 and pickup 1 at 9.
        /// </summary>
        public float GetPickupOffsetZ(int pPickup, float pCarriagePickupLength)
        {
            float tf;
            // A single pickup would make the divisor zero, so it is placed at the midpoint
            // instead: 0.5 of 6 plus 3 gives 6 with the values above.
            if (pickupCount == 1)
            {
                tf = 0.5f;
            }
            else
            {
                tf = (float)pPickup / (pickupCount - 1);
            }
            float length = (pickupEndTf - pickupStartTf) * pCarriagePickupLength;
            return (tf * length) + (pickupStartTf * pCarriagePickupLength);
        }

        public Vector3 GetPickupOffset(int pPickup, float pCarriagePickupLength, float pGlobalOffsetY)
        {
            // x stays 0, and the height is the carriage's own offset plus the global one.
            return new Vector3(0, pickupOffsetY + pGlobalOffsetY, GetPickupOffsetZ(pPickup, pCarriagePickupLength));
        }
    }

    public Carriage[] carriageData;

    // Externals //
    public float kMaxCarriageLength = 10.0f;
    public const int kTrainObjectRequirementMultiplier = 2; // to allow 2 Trains on the screen at once

    public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
    {
        // A null array logs a warning and adds nothing; the base method is never called, so the
        // base model and collision paths are not counted here.
        if (carriageData == null)
        {
            Debug.LogWarning("OLd carriage data needs converting");
            return;
        }

        for (int i = 0; i < carriageData.Length; i++)
        {
            Carriage wCarriage = carriageData[i];
            pAssetCounts.Add(wCarriage.carriageModel, kTrainObjectRequirementMultiplier);
            pAssetCounts.Add(wCarriage.carriageCollision, kTrainObjectRequirementMultiplier);
            // Pickups are requested per carriage: a count of 2 adds 4 with the multiplier of 2.
            pAssetCounts.Add(wCarriage.pickupModel, wCarriage.pickupCount * kTrainObjectRequirementMultiplier);
        }
    }

    public override void AddObjectTypeRequirements(IObjectRequirementBuilder pObjectCounts)
    {
        base.AddObjectTypeRequirements(pObjectCounts);

        System.Type dataType = TrackObjectTrackViewFactory.Instance.ViewTypeForData(this);
        pObjectCounts.Add(dataType, 1);
    }

    public static float GetTotalTrainLength(TrainCarriageCollision[] pCarriages)
    {
        float lengthSum = 0.0f;
        // Null carriages are skipped, so an empty array or one holding only nulls gives 0.
        for (int i = 0; i < pCarriages.Length; i++)
        {
            if (pCarriages[i] == null)
            {
                continue;
            }

            lengthSum += pCarriages[i].carriageLength;
        }
        return lengthSum;
    }

    public float direction
    {
        // Follows the sign of speedFactor; zero counts as -1.
        get { return speedFactor > 0 ? 1.0f : -1.0f; }
    }

    #region Track Mirroring

    public override void MirrorAboutSpline()
    {
        base.MirrorAboutSpline();

        // Carriage is a class, so writing into the loop variable's fields updates the array's
        // entries.
        foreach(Carriage wCarriage in carriageData)
        {
            TrackSystemHelper.TryMirrorAssetPath(wCarriage.carriageModel, out wCarriage.carriageModel);
            TrackSystemHelper.TryMirrorAssetPath(wCarriage.carriageCollision, out wCarriage.carriageCollision);
            TrackSystemHelper.TryMirrorAssetPath(wCarriage.pickupModel, out wCarriage.pickupModel);
        }
    }
    #endregion

    public override void RunValidation()
    {
        base.RunValidation();

        if (carriageData != null)
        {
            for (int i = 0; i < carriageData.Length; i++)
            {
                if (string.IsNullOrEmpty(carriageData[i].carriageModel))
                {
                    // The index in the message identifies which carriage lacks its model path.
                    throw new ValidationException("Train carriage " + i + " has not had a model set", this);
                }

                if (string.IsNullOrEmpty(carriageData[i].carriageCollision))
                {
                    throw new ValidationException("Train carriage " + i + " has not had collision set", this);
                }
            }
        }
    }
}
