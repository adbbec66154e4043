/*
 * Previews a pickup path in the editor. RefreshData samples the path from layerSplineDist over
 * zoneLength at pathData.spacing steps into parent-local poses. BuildVisualisation builds a
 * square-tube line mesh along the spline and a mesh visualiser for the model prefab.
 * DrawVisualisation and DrawGizmos then draw the pickup model at each sampled pose. DrawGizmos
 * expects RefreshData to have filled targetLayerPos before it runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPathLayerView : TrackObjectLayerView
{
    public PickupPathData pathData { get { return (PickupPathData)data; } }
    
    protected override string GetTrackObjectTypeName()
    {
        // Sky paths get their own type name; all other paths are "Path".
        if(pathData.skyPickup)
        {
            return "PathSky";
        }
        return "Path";
    }

    public override System.Type GetExpectedModelType()
    {
        return null;
    }

    public override System.Type GetExpectedCollisionType()
    {
        return null;
    }

    #region Unity Events 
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

    [HideInInspector]
    public List<Vector3> targetLayerPos = null; //target but in the local space of the parent.
    [HideInInspector]
    public List<Quaternion> targetLayerRot = null; //target but in the local space of the parent.

    public override void Update()
    {
        base.Update();
    }

    protected override void RefreshData()
    {
        base.RefreshData();

        // Poses are recomputed only when both a parent and a local spline exist; otherwise the
        // previous lists stay as they are.
        if (parent != null && FindCachedLocalSpline() != null)
        {
            UpdateTargetPositions(transform, FindCachedLocalSpline(), parent.transform.localToWorldMatrix);
        }
    }

   
    private void UpdateTargetPositions(Transform targetTransform, ICurvyBaked spline, Matrix4x4 splineTransform)
    {
        targetLayerPos = new List<Vector3>();
        targetLayerRot = new List<Quaternion>();

        float startDist = pathData.layerSplineDist;
        float splineOffset = 0f;
        // The path is cut at the spline's end. For example, layerSplineDist 10, zoneLength 5 and
        // spacing 2 give samples at 10, 12 and 14, since 16 is past 15, with offsets 0, 2 and 4. A
        // start past Length gives no samples.
        float finalDist = Mathf.Min(spline.Length, startDist + pathData.zoneLength);

        while (startDist <= finalDist)
        {
                float tf = spline.DistanceToTF(startDist);
                Vector3 targetPoint = spline.InterpolateFast(tf);
                // The point goes from spline-local to world through splineTransform, then into the
                // parent's local space, matching how the draw methods map it back.
                targetPoint = splineTransform.MultiplyPoint(targetPoint);
                targetPoint = parent.transform.InverseTransformPoint(targetPoint);
                Quaternion targetRot = Quaternion.Inverse(parent.transform.rotation) * Matrix44_GetRotation.GetRotation(splineTransform) * spline.GetOrientationFast(tf);

                //We must fetch the spline offsets
                Vector3 fromOffset;
                Quaternion fromRot;
                pathData.GetPickupSplineOffset(splineOffset, out fromOffset, out fromRot);

                // The pickup offset is expressed in the spline's frame at this sample, so it is
                // rotated by targetRot before being added.
                Vector3 pos = targetPoint + targetRot * fromOffset;
      
                targetLayerPos.Add(pos);
                targetLayerRot.Add(targetRot * fromRot);
            


            //update spline points
            splineOffset += pathData.spacing;
            startDist += pathData.spacing;

            //cap the number of models if we have too many

            if (pathData.spacing < 0.1f)
            {
                break;
            }
        }
    }

    public override void GetObjectPosition(out Vector3 pos, out Quaternion rot, out Vector3 scale)
    {
        // Uses the offset at the path's start, distance 0, mapped to world through this object's
        // transform; scale is always one.
        pathData.GetPickupSplineOffset(0f, out pos, out rot);
        pos = transform.localToWorldMatrix.MultiplyPoint(pos);
        rot = Matrix44_GetRotation.GetRotation(transform.localToWorldMatrix) * rot;
        scale = Vector3.one;
    }

   
    #region Visualisation
    private Mesh lineVisualisation;
    private MeshVisualiser pickupVisualiser;

    public override void DestroyVisualisation()
    {
        base.DestroyVisualisation();

        if (lineVisualisation != null)
        {
            // Clear empties the mesh but keeps the Mesh object. This matters because
            // UpdateLineVisualisation appends to whatever the mesh already holds, so without
            // clearing, rebuilds would pile up geometry.
            lineVisualisation.Clear();
        }

        if (pickupVisualiser != null)
        {
            pickupVisualiser.DestroyMeshes();
        }
    }

    public override void BuildVisualisation()
    {
        ICurvyBaked localSpline = FindCachedLocalSpline();
        if (localSpline == null)
            return;

        if (parent == null)
        {
            return;
        }

        
        float minTF = localSpline.DistanceToTF(pathData.layerSplineDist);
        float maxTF = localSpline.DistanceToTF(pathData.layerSplineDist + pathData.zoneLength);

        if (lineVisualisation == null)
        {
            lineVisualisation = new Mesh();
        }

        // Both calls append to the same mesh. The first follows the pickup offset at 5 samples per
        // metre, rounded up; the second traces the bare spline at 2. For zoneLength 3.2, that is
        // 20 and 8 samples, giving 21 and 9 rings.
        UpdateLineVisualisation(lineVisualisation, localSpline, parent.transform.localToWorldMatrix,
            minTF, maxTF, Mathf.CeilToInt(pathData.zoneLength) * 5, 0.05f, true);

        UpdateLineVisualisation(lineVisualisation, localSpline, parent.transform.localToWorldMatrix,
            minTF, maxTF, Mathf.CeilToInt(pathData.zoneLength) * 2, 0.05f, false);

        GameObject pickupModelPrefab = GetModelPrefab();
        if (pickupModelPrefab != null)
        {
            if (pickupVisualiser == null)
            {
                pickupVisualiser = new MeshVisualiser();
            }
            pickupVisualiser.BuildGameObject(pickupModelPrefab, pickupModelPrefab.transform.worldToLocalMatrix);
        }
    }

    protected override void DrawVisualisation()
    {
        base.DrawVisualisation();
        if (targetLayerPos == null || parent == null)
        {
            return;
        }

        if (pickupVisualiser != null)
        {
            for (int i = 0; i < targetLayerPos.Count; i++)
            {
                // Poses are parent-local, so the parent's matrix places each model in world space.
                Matrix4x4 mat = parent.transform.localToWorldMatrix * Matrix4x4.TRS(targetLayerPos[i], targetLayerRot[i], Vector3.one);
                pickupVisualiser.DrawMeshes(mat);
            }
        }

        if (lineVisualisation != null)
        {
            DrawMesh(lineVisualisation, parent.transform.localToWorldMatrix);
        }
    }

    protected override void DrawGizmos(bool selected)
    {
        base.DrawGizmos(selected);

        if(pickupVisualiser == null || parent == null)
        {
            return;
        }

        for (int i = 0; i < targetLayerPos.Count; i++)
        {
            Matrix4x4 mat = parent.transform.localToWorldMatrix * Matrix4x4.TRS(targetLayerPos[i], targetLayerRot[i], Vector3.one);
            pickupVisualiser.DrawGizmos(mat);
        }
    }

    /// <summary>
    /// Issues one draw call per submesh index, on layer 0, for all cameras.
    /// </summary>
    void DrawMesh(Mesh mesh, Matrix4x4 transform)
    {
        for (int i = 0; i < mesh.subMeshCount; i++)
        {
            Graphics.DrawMesh(mesh, transform, null, 0, null, i);
        }
    }

    //Updates a mesh (Not a MonoBehaviour mesh, straight out of scripting space)
    void UpdateLineVisualisation(Mesh mesh, ICurvyBaked spline, Matrix4x4 splineTransform, float startTf, float endTf, int samples, float width, bool useOffset)
    {
        if (samples == 0)
        {
            return;
        }
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector3> normals = new List<Vector3>();

        vertices.AddRange(mesh.vertices);
        normals.AddRange(mesh.normals);
        if (mesh.vertexCount > 0)
        {
            triangles.AddRange(mesh.GetTriangles(0));
        }

        Vector3[] cornerVertices = new Vector3[4]{
            new Vector3(-width / 2f, -width / 2f, 0f),
            new Vector3(-width / 2f, width / 2f, 0f),
            new Vector3(width / 2f, width / 2f, 0f),
            new Vector3(width / 2f, -width / 2f, 0f),
        };
        int[] prevIDs = null;

        float startDist = spline.TFToDistance(startTf);

        for (int i = 0; i <= samples; i++)
        {
            // Samples are spaced evenly in TF rather than in distance. For example, startTf 0.2,
            // endTf 0.4 and 4 samples give 0.2, 0.25, 0.3, 0.35 and 0.4.
            float sampleTf = ((endTf - startTf) * ((float)i / (float)samples)) + startTf;
            float sampleDist = spline.TFToDistance(sampleTf);
            Vector3 targetPoint = spline.InterpolateFast(sampleTf);
            targetPoint = (parent.transform.worldToLocalMatrix * splineTransform).MultiplyPoint(targetPoint);

            Quaternion targetRot = Matrix44_GetRotation.GetRotation(parent.transform.worldToLocalMatrix) * Matrix44_GetRotation.GetRotation(splineTransform) * spline.GetOrientationFast(sampleTf);

            Vector3 sampleOffset;
            Quaternion rot;

            if (useOffset)
            {
                // The offset is taken at the distance from the segment start, the same measure as
                // splineOffset in UpdateTargetPositions, so the line runs through the pickup
                // poses.
                pathData.GetPickupSplineOffset(sampleDist - startDist, out sampleOffset, out rot);
            }
            else
            {
                sampleOffset = Vector3.zero;
                rot = Quaternion.identity;
            }

            Vector3[] cornerVerts = new Vector3[4];
            int[] ids = new int[4];

            for (int j = 0; j < 4; j++)
            {
                // The pickup offset is added to the corner before rotating, so the tube follows
                // the offset path. The rotation returned with the offset is not applied to the
                // corners.
                cornerVerts[j] = targetPoint + targetRot * (cornerVertices[j] + sampleOffset);
                ids[j] = vertices.Count;
                vertices.Add(cornerVerts[j]);
                // These normals are temporary; RecalculateNormals below replaces them.
                normals.Add(new Vector3(0f, 0f, 1f));
            }

            triangles.Add(ids[2]); triangles.Add(ids[1]); triangles.Add(ids[0]);
            triangles.Add(ids[0]); triangles.Add(ids[3]); triangles.Add(ids[2]);

            if (prevIDs != null)
            {
                // Each pair of triangles fills one side of the tube between matching corners of
                // this ring and the previous one.
                triangles.Add(ids[1]); triangles.Add(prevIDs[1]); triangles.Add(prevIDs[0]);
                triangles.Add(ids[0]); triangles.Add(ids[1]); triangles.Add(prevIDs[0]);

                triangles.Add(ids[2]); triangles.Add(prevIDs[3]); triangles.Add(prevIDs[2]);
                triangles.Add(ids[2]); triangles.Add(ids[3]); triangles.Add(prevIDs[3]);

                triangles.Add(ids[1]); triangles.Add(prevIDs[2]); triangles.Add(prevIDs[1]);
                triangles.Add(ids[1]); triangles.Add(ids[2]); triangles.Add(prevIDs[2]);

                triangles.Add(ids[0]); triangles.Add(prevIDs[0]); triangles.Add(prevIDs[3]);
                triangles.Add(ids[3]); triangles.Add(ids[0]); triangles.Add(prevIDs[3]);
            }

            prevIDs = ids;
        }
        // Vertices are assigned before SetTriangles, since Unity rejects indices beyond the
        // current vertex count.
        mesh.vertices = vertices.ToArray();
        mesh.SetTriangles(triangles.ToArray(), 0);
        mesh.normals = normals.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
    #endregion

}
