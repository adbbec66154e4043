/*
 * Provides static checks on Unity objects, each of which throws a ValidationException carrying the
 * offending object. RunValidationCatchMultiple runs any number of IValidatable objects and
 * collects those exceptions instead of stopping at the first. It logs each one against its source
 * object and returns whether none failed. Other helpers find mesh filters and skinned renderers
 * that have no mesh or an empty one, find missing scripts anywhere under a game object, and test
 * whether one transform lies under another.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class ValidationUtility
{
    /// <summary>
    ///     Run validation on a thing and catch all the Exceptions
    /// </summary>
    /// <param name="validatable"></param>
    /// <returns></returns>
    public static bool RunValidationCatchMultiple(params IValidatable[] validatable)
    {
        var validationExceptions = new List<ValidationException>();

        for (var i = 0; i < validatable.Length; ++i)
        {
            try
            {
                // Only ValidationException is caught; any other exception type leaves the method
                // before the logging loop.
                validatable[i].RunValidation();
            }
            catch (ValidationException ve)
            {
                validationExceptions.Add(ve);
            }
        }

        for (var i = 0; i < validationExceptions.Count; ++i)
        {
            // Passing sourceObject as the log context links the console entry to that object. Its
            // name is read here too, so every collected exception needs a non-null source object.
            Debug.LogError("Validation Exception: " + validationExceptions[i].Message + "\n Source:" + validationExceptions[i].sourceObject.name, validationExceptions[i].sourceObject);
        }

        return validationExceptions.Count == 0;
    }

    /// <summary>
    ///     Checks a game object for missing meshes and throws an exception if any meshes are missing
    /// </summary>
    /// <param name="pGameObj"></param>
    public static void CheckMissingMeshes(GameObject pGameObj)
    {
        var missingMeshes = new StringBuilder();
        var missingMeshQty = 0;

        // Grab Mesh Filters
        var meshFilterList = pGameObj.GetComponentsInChildren<MeshFilter>(true);
        // The true argument includes inactive children as well as the object itself.
        for (var i = 0; i < meshFilterList.Length; i++)
        {
            // A mesh with zero vertices counts the same as a missing mesh.
            if (meshFilterList[i].sharedMesh == null || meshFilterList[i].sharedMesh.vertexCount == 0)
            {
                // Each name is followed by ", ", including the last one.
                missingMeshes.Append(meshFilterList[i].name + ", ");
                missingMeshQty++;
            }
        }

        // Skinned Renderers use meshes as well. Grab them also.
        var skinnedMeshRendererList = pGameObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (var i = 0; i < skinnedMeshRendererList.Length; i++)
        {
            if (skinnedMeshRendererList[i].sharedMesh == null || skinnedMeshRendererList[i].sharedMesh.vertexCount == 0)
            {
                missingMeshes.Append(skinnedMeshRendererList[i].name + ", ");
                missingMeshQty++;
            }
        }

        if (missingMeshQty > 0)
        {
            Object sourceObject = null;
            var sourceObjectName = default(string);

            if (sourceObject == null)
            {
                sourceObject = pGameObj;
            }

            if (string.IsNullOrEmpty(sourceObjectName))
            {
                sourceObjectName = pGameObj.name;
            }

            // The game object is attached as the source, so RunValidationCatchMultiple can log
            // against it.
            throw new ValidationException(string.Format("[Art] Missing meshes: {0} on model: {1}. This can occur when an FBX is re-exported and the layers in Lightwave have changed or been renamed. Missing Meshes:\n{2}", missingMeshQty, sourceObjectName, missingMeshes), sourceObject);
        }
    }

    /// <summary>
    ///     Checks if the target transform is a descendant of the root transform, including immediate children
    /// </summary>
    /// <param name="pRoot">The transform to start iterating from</param>
    /// <param name="pTarget">The transform to check </param>
    /// <returns></returns>
    public static bool IsTransformDescendant(Transform pRoot, Transform pTarget)
    {
        // A depth-first search that does not count the root itself, so passing the same transform
        // for both arguments returns false.
        for (var i = 0; i < pRoot.childCount; i++)
        {
            if (pRoot.GetChild(i) == pTarget)
            {
                return true;
            }

            if (IsTransformDescendant(pRoot.GetChild(i), pTarget))
            {
                return true;
            }
        }

        return false;
    }

    public static void CheckMissingMonobehvaiours(GameObject pGameObject)
    {
        // Holds the names of objects that have at least one missing component, in depth-first
        // order starting from the given object.
        var monobehvaiourMatrix = new List<string>();

        CalculateMissingMonobehvaiours(pGameObject, ref monobehvaiourMatrix);

        if (monobehvaiourMatrix.Count > 0)
        {
            var s = new StringBuilder();

            for (var i = 0; i < monobehvaiourMatrix.Count; i++)
            {
                // Each entry is numbered with three zero-padded digits starting at 000, so the
                // first line reads " 000.Name".
                s.Append(" " + i.ToString("d3") + "." + monobehvaiourMatrix[i] + "\n");
            }

            throw new ValidationException(string.Format("Found {0} missing components in GameObject: {1} All missing:{2}", monobehvaiourMatrix.Count, pGameObject.name, s), pGameObject);
        }
    }

    public static void CalculateMissingMonobehvaiours(GameObject pGameObject, ref List<string> pMissing)
    {
        var missingComponents = 0;

        var clist = pGameObject.GetComponents<Component>();

        for (var j = 0; j < clist.Length; j++)
        {
            // A component whose script can no longer be loaded comes back as an entry that Unity's
            // overloaded equality treats as null.
            if (clist[j] == null)
            {
                missingComponents++;
            }
        }

        if (missingComponents > 0)
        {
            // An object is listed once however many components it lacks, so the count reported by
            // CheckMissingMonobehvaiours is of objects, not components.
            pMissing.Add(pGameObject.name);
        }

        // recurse children

        var transform = pGameObject.transform;
        for (var i = 0; i < transform.childCount; i++)
        {
            CalculateMissingMonobehvaiours(transform.GetChild(i).gameObject, ref pMissing);
        }
    }

    /// <summary>
    /// RunValidation reports problems by throwing ValidationException, which
    /// RunValidationCatchMultiple collects.
    /// </summary>
    public interface IValidatable
    {
        void RunValidation();
    }
}
