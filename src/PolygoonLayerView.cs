/*
 * A lane walker drawn with its own type name, model, collision types and prefab folder. DrawGizmos
 * first draws the lane-walker gizmos. When the object is directly selected, it adds red flat
 * boxes: one over the lane-switch stretch at the start lane, and one per valid lane from the
 * object's position up to the lane-switch start.
 */
using System;
using UnityEngine;

using BrivaRo;
using ResourceMan;


public class PolygoonLayerView : LaneWalkerLayerView
{
    public PolygoonData data { get { return (PolygoonData)base.data; } }

    protected override string GetTrackObjectTypeName()
    {
        return "Polygoon";
    }

    public override System.Type GetExpectedModelType()
    {
        return typeof(PolygoonModel);
    }

    public override System.Type GetExpectedCollisionType()
    {
        return typeof(PolygoonCollision);
    }

    public override ResManAsset GetModelPrefabPathAttrib()
    {
        // Directs model prefab selection to the obstacles prefab folder.
        return new ResManAsset(folder: "Prefabs/Obstacles");
    }


    #region Editor
    protected override void DrawGizmos(bool selected)
    {
        base.DrawGizmos(selected);

        if(parent == null || parent.refTrack == null || parent.hideGizmos)
        {
            return;
        }

        ICurvyBaked localSpline = FindCachedLocalSpline();
        if (localSpline == null)
            return;


        // Both are distances along the spline. For example, layerSplineDist 100, startOffset 40
        // and laneSwitchStartDistance 15 give 140 and 115.
        float endTF = data.layerSplineDist + data.startOffset;
        float laneOffsetStartTF = data.layerSplineDist + data.laneSwitchStartDistance;

        if (selected && IsSelectedDirectly())
        {
            //Draw start TF and end TF
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);


            float endTFDist = localSpline.DistanceToTF(endTF);
            float laneOffsetStartTFDist = localSpline.DistanceToTF(laneOffsetStartTF);

            // With the identity matrix, the positions below are used as world coordinates, and X
            // is overridden with the start lane's position.
            Gizmos.matrix = Matrix4x4.identity;

            Vector3 startPos = GetPosition(endTFDist);
            startPos.x = data.startLanePosition;

            Vector3 endPos = GetPosition(laneOffsetStartTFDist);
            endPos.x = data.startLanePosition;

            Vector3 startingTrackPos = transform.position;

            // The box is centred midway between the two points, at the start point's height, and
            // its depth is their Z difference.
            Vector3 extendSectionPos = endPos + (startPos - endPos) * 0.5f;
            extendSectionPos.y = startPos.y;

            Vector3 boundingBoxSize = new Vector3(3.0f, 0.1f, startPos.z - endPos.z );
            Gizmos.DrawCube(extendSectionPos, boundingBoxSize);

            extendSectionPos = startingTrackPos + (endPos - startingTrackPos) * 0.5f;
            extendSectionPos.y = startPos.y;
            boundingBoxSize = new Vector3(3.0f, 0.1f, endPos.z - startingTrackPos.z);
            
            // Draw all the valid lanes for the spawn.
            if (data.farLeftLaneValid) {
              extendSectionPos.x = -6;
              Gizmos.DrawCube(extendSectionPos, boundingBoxSize);
            }
            if (data.leftLaneValid) {
                extendSectionPos.x = -3;
                Gizmos.DrawCube(extendSectionPos, boundingBoxSize);
            }
            if (data.midLaneValid) {
                extendSectionPos.x = 0;
                Gizmos.DrawCube(extendSectionPos, boundingBoxSize);
            }
            if (data.rightLaneValid) {
                extendSectionPos.x = 3;
                Gizmos.DrawCube(extendSectionPos, boundingBoxSize);
            }
            if (data.farRightLaneValid) {
                extendSectionPos.x = 6;
                Gizmos.DrawCube(extendSectionPos, boundingBoxSize);
            }

        }
    }
    #endregion
}
