/*
 * Gathers meshes from a GameObject hierarchy, each with its materials and a matrix relative to a
 * chosen root. It can then draw them through Graphics.DrawMesh, draw them as gizmo boxes, or
 * report their combined bounds. BuildGameObject takes mesh renderers, bakes skinned renderers into
 * new meshes and recurses into ProxyPrefab targets. DestroyMeshes frees only the baked meshes and
 * empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshVisualiser
{
    public struct Model
    {
        public Mesh mesh;
        public Matrix4x4 matrix;
        public List<Material> materials;
        /// <summary>
        /// True only for meshes this class created (baked skinned meshes), which DestroyMeshes
        /// destroys; shared meshes taken from MeshFilters are left alone.
        /// </summary>
        public bool destroyMesh;
    }

    private List<Model> models = new List<Model>(0);

    public int modelCount { get { return models.Count; } }

    public void AddModel(Model m)
    {
        models.Add(m);
    }

    /// <summary>
    /// Models are appended rather than replaced, so repeated calls accumulate. Disabled renderers
    /// are skipped, but inactive GameObjects are still visited because includeInactive is true.
    /// Each model matrix is worldToLocalMatrix times the renderer's localToWorldMatrix.
    /// </summary>
    public void BuildGameObject(GameObject source, Matrix4x4 worldToLocalMatrix)
    {
        foreach (MeshRenderer mr in source.GetComponentsInChildren(typeof(MeshRenderer), true))
        {
            if (!mr.enabled) { continue; }

            Mesh meshToAdd = mr.GetComponent<MeshFilter>().sharedMesh;

            if (meshToAdd != null)
            {
                models.Add(new Model()
                {
                    mesh = meshToAdd,
                    matrix = worldToLocalMatrix * mr.transform.localToWorldMatrix,
                    materials = new List<Material>(mr.sharedMaterials),
                    destroyMesh = false,
                });
            }
            else
            {
                Debug.LogWarning("[TrackBuilder] Mesh Filter is missing mesh in ProxyPrefab's prefab:" + mr.name + " in sourceObj:" + source, mr.gameObject);
            }
        }

        foreach (SkinnedMeshRenderer smr in source.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true))
        {
            if (!smr.enabled) { continue; }

            // BakeMesh snapshots the current skinned pose into a new Mesh owned by this list,
            // hence destroyMesh is true below.
            Mesh meshToAdd = new Mesh();
            smr.BakeMesh(meshToAdd);

            smr.name = "BakedSkinMeshRenderer:" + source.name;

            models.Add(new Model()
            {
                mesh = meshToAdd,
                matrix = worldToLocalMatrix * smr.transform.localToWorldMatrix,
                materials = new List<Material>(smr.sharedMaterials),
                destroyMesh = true,
            });
        }

        foreach (ProxyPrefab prefab in source.GetComponentsInChildren(typeof(ProxyPrefab), true))
        {
            if (prefab.enabled && prefab.prefab && prefab.gameObject.activeSelf)
            {
                // The nested prefab's own root transform is cancelled by its worldToLocalMatrix,
                // so its children are placed relative to the ProxyPrefab's transform.
                BuildGameObject(prefab.prefab, worldToLocalMatrix * prefab.transform.localToWorldMatrix * prefab.prefab.transform.worldToLocalMatrix);
            }
        }
    }

    public void DestroyMeshes()
    {
        foreach (Model m in models)
        {
            if (m.destroyMesh)
            {
                GameObject.DestroyImmediate(m.mesh);
            }
        }

        models.Clear();
    }

    public void DrawMeshes(Matrix4x4 localToWorldMatrix)
    {
        foreach (Model m in models)
        {
            for (int sm = 0; sm < m.mesh.subMeshCount; ++sm)
            {
                // Submesh sm takes material sm; submeshes beyond the material list draw with a
                // null material, on layer 0.
                Graphics.DrawMesh(m.mesh, localToWorldMatrix * m.matrix, sm < m.materials.Count ? m.materials[sm] : null, 0, null, sm);
            }
        }
    }

    public void DrawGizmos(Color col, Matrix4x4 localToWorldMatrix)
    {
        Gizmos.color = col;

        foreach (Model m in models)
        {
            Gizmos.matrix = localToWorldMatrix * m.matrix;
            Gizmos.DrawCube(m.mesh.bounds.center, m.mesh.bounds.size);
        }

        // Resetting the matrix keeps later gizmo drawing from inheriting the last model's matrix.
        Gizmos.matrix = Matrix4x4.identity;
    }

    public void DrawGizmos(Matrix4x4 localToWorldMatrix)
    {
        foreach (Model m in models)
        {
            Gizmos.matrix = localToWorldMatrix * m.matrix;
            Gizmos.DrawCube(m.mesh.bounds.center, m.mesh.bounds.size);
        }

        Gizmos.matrix = Matrix4x4.identity;
    }

    /// <summary>
    /// Uses each mesh's own bounds without applying model matrices. An empty list gives a zero-size
    /// Bounds at the origin.
    /// </summary>
    public Bounds GetModelBounds()
    {
        switch (modelCount)
        {
            default:
                {
                    Bounds b = models[0].mesh.bounds;

                    for (int i = 1; i < models.Count; ++i)
                    {
                        b.Encapsulate(models[i].mesh.bounds);
                    }

                    return b;
                }
            case 1:
                Model model = models[0];
                return model.mesh.bounds;
            case 0:
                return new Bounds();
        }
    }
}
