/*
 * Shared constants and static helpers for the track system. They cover lane and track widths, a
 * gizmo toggle, conversion of model asset paths to collision paths, left/right mirroring of file
 * names, and reading and rewriting the single-digit variation in names such as
 * Rock.3.model.prefab. Validation passes instantiate prefabs and run their IValidatable checks,
 * collecting exceptions and then logging each one and a summary. The path helpers work on plain
 * strings with '/' as the directory separator and treat a variation as one digit between two dots.
 */
using System;
using System.Text;
using UnityEngine;
using ResourceMan;
using System.Collections.Generic;

/// <summary>
/// Contains common functions/properties used by the track system
/// </summary>
public class TrackSystemHelper
{
	/// <summary>
	/// Default lane width
	/// </summary>
	public const float kTypicalLaneWidth = 3.0f;

	/// <summary>
	/// The maximum number of lanes
	/// </summary>
	public const int kMaxLanes = 5;

	/// <summary>
	/// Equals 3.0 × 5 = 15.0.
	/// </summary>
	public const float kTypicalTrackWidth = kTypicalLaneWidth * kMaxLanes;

	private const string kModelPrefabExtension = ".model.prefab";
	private const string kModelPrefabExtensionShort = ".model";
	private const string kCollisionPrefabExtension = ".collision.prefab";
	private const string kPrefabExtension = ".prefab";

    private static bool _hideTrackGizmos = false;
    
    /// <summary>
    /// Maximum number of model variations we have. If this changes you should update the variation code in <see cref="ConvertModelToCollisionName"/>
    /// </summary>
    public const int kMaxModelVariations = 10;

    /// <summary>
    /// Allows you to turn off or on the track system gizmos. This is different to scene view gizmos as you can disable them in game and the editor.
    /// </summary>
    public static bool hideTrackGizmos
	{
        // Outside play mode the getter always reports false, whatever was set; the setter stores
        // the value in any mode.
        get
        {
            if (Application.isPlaying)
            {
                return _hideTrackGizmos;
            }

            return false;
        }
		set
        {
            _hideTrackGizmos = value;
        }
    }

    /// <summary>
    /// Helper function that strips the model extension and the variation suffix from a model prefab name
    /// </summary>
    public static string ConvertModelToCollisionName(string modelName)
	{
		if (modelName == null)
		{
			return null;
		}

		var baseName = modelName;
		var length = baseName.Length;
		var hasTrailingPeriod = false;
		if (baseName.EndsWith(kModelPrefabExtensionShort))
        {
			length -= kModelPrefabExtensionShort.Length;
			hasTrailingPeriod = false;
        }
        // Removes a trailing single-digit variation: "Rock.3.model" loses ".model" and then ".3",
        // giving "Rock". A name without ".model" still has such a suffix removed, and no collision
        // extension is added.
        if (char.IsNumber(baseName[length -1]) && baseName[length - 2] == '.')
		{
			length -= 2;
		}

		var prefix = modelName.Substring(0, length);

		return prefix;
	}

	/// <summary>
	/// Convert a model path from our standard exported model format: Model{.n}.model.prefab to a collision path: {dirs}/Model.collision.prefab      
	/// </summary>
	public static string ConvertModelToCollisionPath(string modelPath)
	{
        if (modelPath == null)
        {
            return null;
        }

		var baseName = modelPath;
		var length = baseName.Length;
		if (baseName.EndsWith(kModelPrefabExtension))
        {
			length -= kModelPrefabExtension.Length;
        }
		// Example: "Env/Rock.3.model.prefab" (23 chars) drops the 13-char extension to length 10.
		// The "3" at index 9 follows a dot, so length becomes 8 and the result is
		// "Env/Rock.collision.prefab"; "Env/Rock.model.prefab" gives the same.
		if (char.IsNumber(baseName[length - 1]) && baseName[length - 2] == '.')
		{
			length -= 2;
		}

		var prefix = baseName.Substring(0, length);

		return prefix + kCollisionPrefabExtension;
	}

    public static void DrawHandle(Matrix4x4 mat, bool isSelected, Vector3 offset, string label)
    {

    }

	/// <summary>
    /// Breaks apart a string into directory and file.
    /// </summary>
	public static void SplitFileDirectory(string pPath, out string pDirectory, out string pFile) 
	{
		int slashPos = pPath.LastIndexOf('/');
		if (slashPos != -1)
		{
			// The directory keeps its trailing slash, so "a/b/c.prefab" splits into "a/b/" and
			// "c.prefab"; with no slash the directory is empty. Only '/' is treated as a
			// separator.
			pDirectory = pPath.Substring(0, slashPos + 1);
			pFile = pPath.Substring(slashPos + 1);
		}
		else
		{
			pDirectory = string.Empty;
			pFile = pPath;
		}
	}

	//SPUT7_0_Centre_Left_FX6011_Horizontal_Bolt_Right2
	public static string[] kMirrorMap = new string[] {"Left", "Right", "left", "right", "LEFT", "RIGHT", "L", "R"};

	private static bool IsMirrorMapOrdered()
	{
		for (int i = 2; i < kMirrorMap.Length; i += 2)
		{
			if (kMirrorMap[i].Length > kMirrorMap[i-2].Length)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Swaps left and right words in the file name only, leaving the directory as it is. Returns
	/// false only for a null or empty path; a name with nothing to swap is returned unchanged with
	/// true.
	/// </summary>
	public static bool TryMirrorAssetPath(string pOriginalPath, out string pMirroredPath)
	{
		if (string.IsNullOrEmpty(pOriginalPath))
        {
			pMirroredPath = pOriginalPath;
			return false;
		}
		string lDirectory;
		string lFileName;
		SplitFileDirectory(pOriginalPath, out lDirectory, out lFileName);

        //Now iterate our file name
        StringBuilder lMirroredPath = new StringBuilder();
        
        int k = 0;
		while (k < lFileName.Length)
		{
            // At each position the first map entry that matches and stands alone is taken;
            // otherwise one character is copied and the scan moves on.
            int lMapIndex = -1;
			for (int i = 0; i < kMirrorMap.Length; ++i)
            {
				var lMap = kMirrorMap[i];

                int lMatchedCount = 0;
                for (int j = 0; j < lMap.Length && k + lMatchedCount < lFileName.Length; ++j)
                {
                    if (lFileName[k + lMatchedCount] == lMap[lMatchedCount])
                    {
                        lMatchedCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                
                // A full match counts only if it is not joined to letters on either side. For
                // example, in "Wall_Left2" the match "Left" sits between '_' and '2', so it
                // becomes "Right", while the L of "Lamp" is followed by 'a' and is left alone.
                if (lMatchedCount == lMap.Length)
                {
					// If there is a letter before us then skip
					if (k - 1 >= 0 && char.IsLetter(lFileName[k-1]))
                    {
						// This moves to the next map entry, not to the next character.
						continue;
                    }
					// If there is a letter after us then skip
					else if (k + lMatchedCount < lFileName.Length && char.IsLetter(lFileName[k + lMatchedCount]))
                    {
						continue;
					}                    

					lMapIndex = i;
					break;
                }
            }

			if (lMapIndex != -1)
			{
				// These are pair mappings (left/right)
				int mirrorIndex;
				if (lMapIndex % 2 == 0)
					mirrorIndex = lMapIndex + 1;
				else
					mirrorIndex = lMapIndex - 1;

				lMirroredPath.Append(kMirrorMap[mirrorIndex]);
				// Skips past the matched word; the replacement may differ in length, as "Left" (4)
				// becomes "Right" (5).
				k += kMirrorMap[lMapIndex].Length;
			}
			else
            {
                lMirroredPath.Append(lFileName[k]);
				k++;
			}
		}

		pMirroredPath = lDirectory + lMirroredPath; ;
		return true;
	}

	public static int GetModelPathVariation(string pResManPath)
    {
		if (pResManPath == null)
        {
			return -1;
        }

		// Index of the character just before ".prefab", counted from the end. For "Rock.3.prefab"
		// (13 chars) it is 13 - 7 - 1 = 5, the '3', and the dot at 4 makes the result 3.
		// "Rock.3.model.prefab" gives -1, since only a digit directly before ".prefab" is read.
		int lDotIndex = pResManPath.Length - kPrefabExtension.Length - 1;
		if (lDotIndex - 1 >= 0 && pResManPath[lDotIndex - 1] == '.')
		{
			// Any character outside '0'–'9' lands outside 0..9 after subtracting '0' and gives -1.
			int lVariation = pResManPath[lDotIndex] - '0';
            if (lVariation < 0)
            {
				return -1;
            }
            else if (lVariation > 9)
            {
				return -1;
            }
            else
            {
				return (int)lVariation;
            }
		}
		return -1;
    }

	public static int GetAssetPathVariation(string pModelPath)
    {
		int pos = GetAssetPathVariationPos(pModelPath);
		if (pos == -1)
        {
			return -1;
        }

		return (pModelPath[pos] - '0');
    }

	public static int GetAssetPathVariationPos(string pModelPath)
    {
		if (pModelPath == null)
        {
			return -1;
        }

		int lIndex = pModelPath.Length;
		// Scans backwards for a '.', digit, '.' sequence and returns the digit's index; the
		// rightmost match wins. The loop stops when the closing dot would be below index 3, so the
		// opening dot is at index 1 or later. For "Rock.3.model.prefab" it returns 5.
		while ((lIndex = lIndex - 1) >= 3)
        {
			var lIsVariation = pModelPath[lIndex] == '.' && char.IsNumber(pModelPath[lIndex - 1]) && pModelPath[lIndex - 2] == '.';
			if (lIsVariation)
            {
				return lIndex - 1;
            }
        }
		return -1;
	}

	public static bool SetAssetPathVariation(string pSrcResManPath, int pVariation, out string pDestResManPath)
    {
		// 34.1.model.prefab
		int lDotIndex = GetAssetPathVariationPos(pSrcResManPath);
		// A variation is present, so only its one digit is replaced: "Rock.3.model.prefab" with 7
		// becomes "Rock.7.model.prefab". Only 0 to 9 can be found again by
		// GetAssetPathVariationPos, which matches a single digit.
		if (lDotIndex != -1)
        {
			pDestResManPath = string.Format("{0}{1}{2}", pSrcResManPath.Substring(0, lDotIndex), pVariation.ToString(), pSrcResManPath.Substring(lDotIndex + 1));
			return true;
		}

		// first dot (the one after the file)
		lDotIndex = pSrcResManPath.IndexOf('.', pSrcResManPath.LastIndexOf('/') + 1);
		if (lDotIndex != -1)
        {
			// Inserts the variation after the first dot of the file name, so
			// "Env/Rock.model.prefab" with 2 becomes "Env/Rock.2.model.prefab". Dots in
			// directories are skipped because the search starts after the last '/'.
			pDestResManPath = string.Format("{0}.{1}.{2}", pSrcResManPath.Substring(0, lDotIndex), pVariation.ToString(), pSrcResManPath.Substring(lDotIndex + 1));
			return true;
		}

		// The file name has no dot, so the path is returned unchanged with false.
		pDestResManPath = pSrcResManPath;
		return false;
    }

    public static bool RemoveAssetPathVariation(string pVariationModelPath, out string pBaseModelPath)
    {
        // 34.1.model.prefab
        int lDotIndex = GetAssetPathVariationPos(pVariationModelPath);
        if (lDotIndex == -1)
        {
            // We failed
            pBaseModelPath = pVariationModelPath;
            return false;
        }

        int lDotIndex2 = pVariationModelPath.IndexOf('.', lDotIndex + 1);

        // Removes the first dot and the digit, keeping the second dot: "Rock.3.model.prefab" has
        // the digit at 5 and the next dot at 6, giving "Rock" + ".model.prefab".
        pBaseModelPath = pVariationModelPath.Substring(0, lDotIndex - 1) + pVariationModelPath.Substring(lDotIndex2);

        return true;
    }

    /// <summary>
    /// Loads every file of each loaded theme, optionally limited to one theme and to paths starting
    /// with pPathPrefix. Each GameObject that has IValidatable components is validated by
    /// instantiating a copy and running RunValidation on the copy's components.
    /// </summary>
    public static void ValidateResManResources(string pPathPrefix = null, string pTheme = null)
    {
        var lValidationStart = Time.realtimeSinceStartup;

        string[] lLoadedThemes = ResourceMan.ResMan.Instance.GetListOfLoadedThemes();
		int lObjectsTested = 0;
		List<Exception> exceptionLog = new List<Exception>();
		List<UnityEngine.Object> exceptionContexts = new List<UnityEngine.Object>();

		List<string> lThemesTested = new List<string>();

		for (int i = 0; i < lLoadedThemes.Length; ++i)
        {
			if (pTheme != null && pTheme != lLoadedThemes[i])
            {
				continue;
            }
            string[] lFiles;
            if (!ResourceMan.ResMan.Instance.TryGetLoadedThemeFiles(lLoadedThemes[i], out lFiles))
            {
                continue;
            }
            for (int j = 0; j < lFiles.Length; ++j)
            {
                if (!lFiles[j].Contains("."))
                {
                    continue;
                }

				if (pPathPrefix != null && !lFiles[j].StartsWith(pPathPrefix))
                {
					continue;
                }

                var lObject = ResourceMan.ResMan.Instance.LoadObjectWithTheme<UnityEngine.Object>(lLoadedThemes[i], lFiles[j]);
                // Validate all the loaded assets
                
                if (lObject is GameObject)
                {
                    var lGameObject = lObject as GameObject;
                    var lValidationComponents = lGameObject.GetInterfacesInChildren<ValidationUtility.IValidatable>(true);
                    if (lValidationComponents.Count > 0)
                    {
                        GameObject lInstantiatedGameObject;
						// A ValidationException thrown while instantiating is recorded against the
						// prefab, and the asset is skipped without being counted as tested.
						try
						{
							lInstantiatedGameObject = GameObject.Instantiate(lGameObject);
						}
						catch(ValidationException ex)
						{
							// In this case these exceptions are just self contained validation exceptions
							exceptionLog.Add(ex);
							exceptionContexts.Add(lGameObject);
							continue;
						}
                        
                        var lInstanceValidationComponents = lInstantiatedGameObject.GetInterfacesInChildren<ValidationUtility.IValidatable>(true);
                        for (int k = 0; k < lInstanceValidationComponents.Count; ++k)
                        {
							try
							{
								lInstanceValidationComponents[k].RunValidation();
							}
							catch (Exception ex)
                            {
								exceptionLog.Add(ex);
								// exceptionLog and exceptionContexts grow together, so the same
								// index pairs an exception with the object to highlight in the
								// log.
								exceptionContexts.Add(lObject);
							}
                        }

                        // Destroy is not usable outside play mode, so edit-mode runs use
                        // DestroyImmediate.
                        if (Application.isEditor && !Application.isPlaying)
						{
							GameObject.DestroyImmediate(lInstantiatedGameObject);
						}
						else
						{
							GameObject.Destroy(lInstantiatedGameObject);
						}
						// Only assets that reached the validation step are counted, and a theme is
						// listed once however many of its assets were checked.
						lObjectsTested++;
						if (!lThemesTested.Contains(lLoadedThemes[i]))
						{
							lThemesTested.Add(lLoadedThemes[i]);
						}
                    }
                }
            }
        }

		Resources.UnloadUnusedAssets();
		
		var lValidationTime = Time.realtimeSinceStartup - lValidationStart;

		for (int i = 0; i < exceptionLog.Count; ++i)
        {
			Debug.LogError("[Validation] Failed: " + exceptionLog[i].Message, exceptionContexts[i]);
        }

		string themeList = string.Empty;
		for (int i = 0; i < lThemesTested.Count; ++i)
        {
			themeList += lThemesTested[i] + ", ";
        }

        string lMessage = string.Format("[Validation] {0} in {1} seconds. Exceptions raised: {2} Objects checked: {3} Themes Checked: ({4}) {5}",
			exceptionLog.Count == 0 ? "Succeeded" : "Failed",
			lValidationTime.ToString("f2"),
			exceptionLog.Count,
			lObjectsTested,
			lThemesTested.Count,
			themeList);

		if (!string.IsNullOrEmpty(pPathPrefix))
        {
			lMessage += " Root: " + pPathPrefix;
        }

		 if (exceptionLog.Count == 0)
		{
			Debug.Log(lMessage);
		}
		else
		{
			Debug.LogError(lMessage);
		}
    }

	/// <summary>
	/// Runs the same checks on a given list; non-GameObjects and GameObjects without IValidatable
	/// components are passed over. With pInstantiateFirst a copy is checked and then destroyed;
	/// otherwise the objects themselves are validated in place.
	/// </summary>
	public static void ValidateObjects<T>(IList<T> pObjects, bool pInstantiateFirst, bool pQuiet) where T : UnityEngine.Object
    {
        var lValidationStart = Time.realtimeSinceStartup;

		List<Exception> exceptionLog = new List<Exception>();
		List<UnityEngine.Object> exceptionContexts = new List<UnityEngine.Object>();

		int lObjectsTested = 0;
		
		for (int i = 0; i < pObjects.Count; ++i)
        {
            // Validate all the loaded assets
            UnityEngine.Object lObject = pObjects[i];
            
            if (lObject is GameObject)
            {
                var lGameObject = lObject as GameObject;
                var lValidationComponents = lGameObject.GetInterfacesInChildren<ValidationUtility.IValidatable>(true);
                if (lValidationComponents.Count > 0)
                {
					GameObject lInstantiatedGameObject;
					if (pInstantiateFirst)
					{
						lInstantiatedGameObject = GameObject.Instantiate(lGameObject);
					}
					else
                    {
						lInstantiatedGameObject = lGameObject;
					}
                        
                    var lInstanceValidationComponents = lInstantiatedGameObject.GetInterfacesInChildren<ValidationUtility.IValidatable>(true);
                    for (int k = 0; k < lInstanceValidationComponents.Count; ++k)
                    {
						try
						{
							lInstanceValidationComponents[k].RunValidation();
						}
						catch (Exception ex)
                        {
							exceptionLog.Add(ex);
							exceptionContexts.Add(lObject);
						}
                    }

					if (pInstantiateFirst)
                    {
	                    if (Application.isEditor && !Application.isPlaying)
						{
							GameObject.DestroyImmediate(lInstantiatedGameObject);
						}
						else
						{
							GameObject.Destroy(lInstantiatedGameObject);
						}
                    }
					lObjectsTested++;
                }
            }
        }

		Resources.UnloadUnusedAssets();
		
		var lValidationTime = Time.realtimeSinceStartup - lValidationStart;

		for (int i = 0; i < exceptionLog.Count; ++i)
        {
			Debug.LogError("[Validation] Failed: " + exceptionLog[i].Message, exceptionContexts[i]);
        }

		// pQuiet hides the summary only when nothing failed; each failure is logged regardless.
		if (!pQuiet || exceptionLog.Count > 0)
        {
			string lMessage = string.Format("[Validation] Complete in {0} seconds. Exceptions raised: {1} Objects checked: {2} ",
				lValidationTime.ToString("f2"),
				exceptionLog.Count,
				lObjectsTested);

			if (exceptionLog.Count == 0)
			{
				Debug.Log(lMessage);
			}
			else
			{
				Debug.LogError(lMessage);
			}
        }
    }

	/// <summary>
	/// Returns the given object unchanged; kept for callers that ask for the prefab a scene object was created from.
	/// </summary>
	public static UnityEngine.Object TryGetPrefab(UnityEngine.Object pSceneObj)
	{
		return pSceneObj;
	}

	public static string TryGetPrefabPath(UnityEngine.Object pGameObject)
	{
		// Unity's overloaded == also treats a destroyed object as null, so that also gives null;
		// otherwise the object's name is returned in place of a path.
		if (pGameObject == null)
		{
			return null;
		}

		return pGameObject.name;
	}
}
