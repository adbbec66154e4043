/*
 * Inspector tool for a parent whose children are track layers. The index field names the one child
 * kept active: ActivateItem turns every child on or off by comparing against it, and the cycle and
 * search methods move it, wrapping at either end. Each search walks the children from the current
 * index, selects the first TrackLayer that matches and counts every match into searchCount. The
 * remaining tools batch-edit data components inside every child, inactive descendants included,
 * log how many they touched and set applyVisuals.
 */
using System;
using System.Linq;
using UnityEngine;

public class LayerDevelopmentHelper : MonoBehaviour
{
	/// <summary>
	/// The child kept active by ActivateItem; the cycle and search methods move it.
	/// </summary>
	public int index = 0;
	public string currentName;
	public int shadowCount;

	public bool recieveShadowActive;
	public bool castShadowActive;
	public bool layerSpecificOverride;

	public float searchDifficulty;
	/// <summary>
	/// Tolerance CleanCoinPaths uses when snapping offset keys to 0, ±1.5 or ±3.
	/// </summary>
	public float keyValueRange = 0.2f;

	public bool nameOverride;
	public bool objOverride;
	public bool categoryOverride;
	/// <summary>
	/// Set once a search has selected its first match, so later matches are only counted.
	/// </summary>
	bool lockIndex;
	/// <summary>
	/// Number of matching layers found by the last search.
	/// </summary>
	public int searchCount;

	public string searchName = string.Empty;
	public string searchObj = string.Empty;

	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory searchCategoryInclude;


	public int targetLayer;
	public bool applyVisuals;

	/// <summary>
	/// Model path that AddPickPlaceholders appends.
	/// </summary>
	public string addPickupPath;
	/// <summary>
	/// Substring that RemovePickPlaceholders looks for.
	/// </summary>
	public string removePickupPath;

	void ActivateItem()
	{
		// An index outside the child range leaves every child inactive.
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i).gameObject;
			child.SetActive(i == index);
		}
	}

	public void CycleNext()
	{
		index++;
		if (index >= transform.childCount)
		{
			index = 0;
		}
		ActivateItem();
		currentName = transform.GetChild(index).gameObject.name;
	}

/// <summary>
/// Cycle Previous insted of next.
/// </summary>
	public void CyclePrevious()
	{
		index--;
		if (index < 0)
		{
			index = transform.childCount - 1;
		}
		ActivateItem();
		currentName = transform.GetChild(index).gameObject.name;
	}

/// <summary>
/// Add a search system based on a text string set in the inspector.
/// </summary>
	public void CycleNameNext()
	{
		// Searches forward, with wraparound, for a TrackLayer whose name contains searchName; an
		// empty searchName never matches, which leaves index unchanged and searchCount at 0.
		searchCount = 0;
		lockIndex = false;
		int _index = index;

		int safety = 0;
		// Runs childCount steps: with 4 children and index 1, it visits 2, 3, 0 and then 1, so the
		// current child is selected only when no other child matches.
		while (safety++ < transform.childCount)
		{
			_index++;
			if (_index >= transform.childCount)
			{
				_index = 0;
			}

			// Children without a TrackLayer are passed over and not counted.
			var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
			if (layer != null)
			{
				if (layer.name.Contains(searchName) && searchName != string.Empty)
				{
					if (!lockIndex)
					{
						lockIndex = true;
						index = _index;
						ActivateItem();
						currentName = layer.name.ToString();
					}
					searchCount++;
				}
				else
				{
					continue;
				}


			}
		}
	}

	public void CycleNamePrevious()
	{
		searchCount = 0;
		lockIndex = false;
		int _index = index;

		// Runs childCount - 1 steps: with 4 children and index 1, it visits 0, 3 and 2, so the
		// starting child is neither selected nor counted.
		int safety = transform.childCount-1;
		while (safety-- > 0)
		{
			_index--;

			if (_index < 0)
			{
				_index = transform.childCount - 1;
			}

			var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
			if (layer != null)
			{
				if (layer.name.Contains(searchName) && searchName != string.Empty)
				{
					if (!lockIndex)
					{
						lockIndex = true;
						index = _index;
						ActivateItem();
						currentName = layer.name.ToString();
					}
					searchCount++;
				}
				else
				{
					continue;
				}
			}
		}
	}
//==========================================================================
//	Object Name Search
//==========================================================================

	bool IsWhatImLookinFor(Transform t)
    {
        // Unlike the name search, there is no empty check here: an empty searchObj matches every
        // transform.
        return t.name.Contains(searchObj);
    }

	public void CycleObjNext()
	{
		searchCount = 0;
		lockIndex = false;
		int _index = index;

        int safety = 0;
        while (safety++ < transform.childCount)
        {
            _index++;
            if (_index >= transform.childCount)
            {
                _index = 0;
            }

            var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
            if (layer != null)
            {
                // GetComponentsInChildren includes the layer's own transform and inactive
                // descendants, so a match on the layer's name counts too, and an empty searchObj
                // makes every layer match.
                if (layer.GetComponentsInChildren<Transform>(true).Where(IsWhatImLookinFor).Count() > 0)
                {
                    if (!lockIndex)
                    {
                        lockIndex = true;
                        index = _index;
                        ActivateItem();
                        currentName = layer.name.ToString();
                    }
                    searchCount++;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    public void CycleObjPrevious()
    {
        searchCount = 0;
        lockIndex = false;
        int _index = index;

        // Same step count as CycleNamePrevious, so the starting child is not examined.
        int safety = transform.childCount - 1;
        while (safety-- > 0)
        {
            _index--;

            if (_index < 0)
            {
                _index = transform.childCount - 1;
            }

            var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
            if (layer != null)
            {
                if (layer.GetComponentsInChildren<Transform>(true).Where(IsWhatImLookinFor).Count() > 0)
                {
                    if (!lockIndex)
                    {
                        lockIndex = true;
                        index = _index;
                        ActivateItem();
                        currentName = layer.name.ToString();
                    }
                    searchCount++;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    //==========================================================================
    //	Category Search
    //==========================================================================

    public void CycleCategoryNext()
    {
        searchCount = 0;
        lockIndex = false;
        int _index = index;

        int safety = 0;
        while (safety++ < transform.childCount)
        {
            _index++;
            if (_index >= transform.childCount)
            {
                _index = 0;
            }

            var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
            if (layer != null)
            {
                // Matches by substring of the two values' ToString text rather than by testing
                // flag bits, so the result depends on how each value prints.
                if (layer.categoryFlags.ToString().Contains(searchCategoryInclude.ToString()))
                {
                    if (!lockIndex)
                    {
                        lockIndex = true;
                        index = _index;
                        ActivateItem();
                        currentName = layer.name.ToString();
                    }
                    searchCount++;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    public void CycleCategoryPrevious()
    {
        searchCount = 0;
        lockIndex = false;
        int _index = index;

        int safety = transform.childCount - 1;
        while (safety-- > 0)
        {
            _index--;

            if (_index < 0)
            {
                _index = transform.childCount - 1;
            }

            var layer = transform.GetChild(_index).GetComponent<TrackLayer>();
            if (layer != null)
            {
                if (layer.categoryFlags.ToString().Contains(searchCategoryInclude.ToString()))
                {
                    if (!lockIndex)
                    {
                        lockIndex = true;
                        index = _index;
                        ActivateItem();
                        currentName = layer.name.ToString();
                    }
                    searchCount++;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    public TrackLayer GetCurrent()
    {
        TrackLayer trackLayer = null;
        // Returns null when index is past the last child or when that child has no TrackLayer.
        if (index < transform.childCount)
        {
            var layer = transform.GetChild(index).gameObject;
            trackLayer = layer.GetComponent<TrackLayer>();
        }
        return trackLayer;
    }


//==========================================================================
//	Shadow Actions
//==========================================================================

    public void ApplyShadowChanges()
    {
        shadowCount = 0;

        for (int i = 0; i < transform.childCount; i++)
        {
            //Get the layer
            var layer = transform.GetChild(i).gameObject;
            throw new Exception("TrackLayerSplineScatter has been replaced by ScatterSplineData, ScatterSplineLayerView & ScatterSplineTrackView, is this code redundant?");
        }
        if (shadowCount == 0)
        {
            Debug.Log("[TrackBuilder] No changes were made. Either the object already match their target settings or if you are using the layer overide the object's mesh renderers may not be in the target layer.");
        }
        else
        {
            Debug.Log("[TrackBuilder] Changed Shadow Settings on: " + shadowCount + " objects within the track layers.");
        }
    }

	public void CleanCoinPaths()
	{
		// A local counter, separate from the shadowCount field; it accumulates across layers, so
		// each per-layer log shows the running total.
		int shadowCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			//Get the layer
			var layer = transform.GetChild(i).gameObject;
			
			//Get the track layer script from the layer
			var trackLayer = layer.GetComponent<TrackLayer>();
			
			// Inactive path objects are included.
			foreach (var trackObj in layer.GetComponentsInChildren<PickupPathData>(true))
			{
				
				if(trackObj.splineOffsetCurveX != null)
				{
					// A fresh key array is filled and then replaces the whole curve.
					var updatedKeys = new Keyframe[trackObj.splineOffsetCurveX.length];
					// Each key snaps to the first of 0, 1.5, 3, -1.5 and -3 that lies within
					// keyValueRange: with the default 0.2, a value of 1.42 is 0.08 from 1.5 and
					// becomes 1.5, while 0.9 matches none.
					for(int k = 0; k < trackObj.splineOffsetCurveX.length; k++)
					{
						//correct poorly set offset keys
						if (Mathf.Abs(trackObj.splineOffsetCurveX.keys[k].value) < keyValueRange)
						{
							shadowCount++;
							Debug.Log(trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
							updatedKeys[k].value = 0;
						}
						else if (Mathf.Abs(trackObj.splineOffsetCurveX.keys[k].value-1.5f) < keyValueRange)
						{
							shadowCount++;
							Debug.Log(trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
							updatedKeys[k].value = 1.5f;
						}
						else if (Mathf.Abs(trackObj.splineOffsetCurveX.keys[k].value - 3) < keyValueRange)
						{
							shadowCount++;
							Debug.Log(trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
							updatedKeys[k].value = 3;
						}
						else if (Mathf.Abs(trackObj.splineOffsetCurveX.keys[k].value + 1.5f) < keyValueRange)
						{
							shadowCount++;
							Debug.Log(trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
							updatedKeys[k].value = -1.5f;
						}
						else if (Mathf.Abs(trackObj.splineOffsetCurveX.keys[k].value + 3) < keyValueRange)
						{
							shadowCount++;
							Debug.Log(trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
							updatedKeys[k].value = -3;
						}
						else
						{
							// A key that matches none is only logged; its value stays at the new
							// array's default of 0.
							Debug.Log("FOUND INCORRECT KEY VAlUE!!!!!!..." + trackObj.splineOffsetCurveX.keys[k].time + "..." + trackObj.splineOffsetCurveX.keys[k].value);
						}

						//set the rest of the curve
						
						updatedKeys[k].time = trackObj.splineOffsetCurveX.keys[k].time;

						//flip the incoming tangent
						if(float.IsInfinity(trackObj.splineOffsetCurveX.keys[k].inTangent))
						{
							// Infinite tangents are copied unchanged; finite ones are negated, so
							// a slope of 0.5 becomes -0.5.
							updatedKeys[k].inTangent = trackObj.splineOffsetCurveX.keys[k].inTangent;
						}
						else
						{
							updatedKeys[k].inTangent = -trackObj.splineOffsetCurveX.keys[k].inTangent;
						}
						
						//flip the outgoing tangent
						if(float.IsInfinity(trackObj.splineOffsetCurveX.keys[k].outTangent))
						{
							updatedKeys[k].outTangent = trackObj.splineOffsetCurveX.keys[k].outTangent;
						}
						else
						{
							updatedKeys[k].outTangent = -trackObj.splineOffsetCurveX.keys[k].outTangent;
						}
					}

					// AnimationCurve.keys hands back a copy, so the edits take effect only through
					// this new curve.
					trackObj.splineOffsetCurveX = new AnimationCurve(updatedKeys);
				}

				//Check for poorly position path Y axis
				if(trackObj.splineOffsetPos.y == 4.5f)
				{
					// Exact float comparison: 4.5 becomes 4 and 0.5 becomes 0, while 4.49 is
					// untouched; the 4.5 fix runs first, and its result of 4 is not caught by the
					// 0.5 check.
					trackObj.splineOffsetPos = new Vector2(trackObj.splineOffsetPos.x, 4);
				}
				
				//Check for poorly position path Y axis
				if(trackObj.splineOffsetPos.y == .5f)
				{
					trackObj.splineOffsetPos = new Vector2(trackObj.splineOffsetPos.x, 0);
				}
			}
			
			// Jump paths get the same Y fix but no curve snapping.
			foreach (var trackObj in layer.GetComponentsInChildren<JumpPathData>(true))
			{
				//Check for poorly position path Y axis
				if(trackObj.splineOffsetPos.y == 4.5f)
				{
					trackObj.splineOffsetPos = new Vector2(trackObj.splineOffsetPos.x, 4);
				}
				
				//Check for poorly position path Y axis
				if(trackObj.splineOffsetPos.y == .5f)
				{
					trackObj.splineOffsetPos = new Vector2(trackObj.splineOffsetPos.x, 0);
				}
			}

			// Logged once per layer, showing the running total.
			Debug.Log("Objects Found: " + shadowCount);

			//visuals
			applyVisuals = true;

		}
	}

	public void AddPickPlaceholders()
	{
		int shadowCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			//Get the layer
			var layer = transform.GetChild(i).gameObject;
			
			//Get the track layer script from the layer
			var trackLayer = layer.GetComponent<TrackLayer>();
			
			// Appends addPickupPath to every placeholder, inactive ones included, with no
			// duplicate check, so running the tool twice adds the path twice.
			foreach (var trackObj in layer.GetComponentsInChildren<PlaceholderPickupData>(true))
			{
				trackObj.validPickupModels.Add(addPickupPath);
				Debug.Log("Layer: " + layer);

				shadowCount++;
			}
		}

		Debug.Log("[TrackBuilder] Found: " + shadowCount + " Objects");
		applyVisuals = true;
	}

	public void RemovePickPlaceholders()
	{
		int shadowCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			//Get the layer
			var layer = transform.GetChild(i).gameObject;
			
			//Get the track layer script from the layer
			var trackLayer = layer.GetComponent<TrackLayer>();
			
			foreach (var trackObj in layer.GetComponentsInChildren<PlaceholderPickupData>(true))
			{
				// FindIndex uses isName, a substring test, so only the first entry containing
				// removePickupPath is removed per object.
				int index = trackObj.validPickupModels.FindIndex(isName);
				// An empty removePickupPath matches every entry, so the IsNullOrEmpty test is what
				// stops removal; placeholders also keep at least one model, while the jump paths
				// below have no such floor.
				if(index != -1 && !string.IsNullOrEmpty(removePickupPath) && trackObj.validPickupModels.Count > 1)
				{
					trackObj.validPickupModels.RemoveAt(index);
					Debug.Log("Layer: " + layer);
					shadowCount++;
				}
			}

			foreach (var trackObj in layer.GetComponentsInChildren<JumpPathData>(true))
			{
				int index = trackObj.placeholderPickups.FindIndex(isName);
				if(index != -1 && !string.IsNullOrEmpty(removePickupPath))
				{
					trackObj.placeholderPickups.RemoveAt(index);
					Debug.Log("Layer: " + layer);
					shadowCount++;
				}
			}
		}

		Debug.Log("[TrackBuilder] Found: " + shadowCount + " Objects");
		applyVisuals = true;
	}

	bool isName(string name)
	{
		// Substring match against removePickupPath, shared by both removal loops.
		return name.Contains(removePickupPath);
	}


	public void AddBagHolders()
	{

		int count = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			//Get the layer
			var layer = transform.GetChild(i).gameObject;

			// Each layer is moved back to the world origin before its objects are processed.
			if (layer.transform.position != Vector3.zero)
			{
				DebugUtil.LogError(layer.name + " is not at position 0,0,0! I'll fix it...");
				layer.transform.position = Vector3.zero;
			}

			//Get the track layer script from the layer
			var trackObj = layer.GetComponent<TrackLayer>();


			// The component array is taken before the loop, so clones created here are not visited
			// again.
			foreach (var coin in layer.GetComponentsInChildren<TrackObjectData>(true))
			{
				// Existing masts are deleted on every run, so running the tool again rebuilds them
				// instead of stacking duplicates.
				if (coin.modelPrefabPath.Contains("Coin Bag Mast"))
				{
					DestroyImmediate(coin.gameObject);
				}

				// Each large coin stays in place and gains a copy at the same lateral offset with
				// Y 0, parented under the layer's first child, with its model swapped for a mast.
				if (coin.modelPrefabPath == "Prefabs/Models/Pickups/Coins_Large.prefab")
				{
					GameObject newObj;
					// Positive X takes the R mast and negative X the L mast.
					if (coin.splineOffsetPos.x > 0)
					{
						newObj = Instantiate(coin.gameObject, new Vector3(coin.splineOffsetPos.x, 0, coin.layerSplineDist), Quaternion.identity);
						newObj.transform.SetParent(layer.transform.GetChild(0));
						newObj.GetComponent<TrackObjectData>().modelPrefabPath = "Prefabs/Models/Obstacles/Coin Bag Mast R.model.prefab";
						newObj.GetComponent<TrackObjectData>().splineOffsetPos = new Vector2(coin.splineOffsetPos.x, 0);
						count++;
					}
					else if (coin.splineOffsetPos.x < 0)
					{
						newObj = Instantiate(coin.gameObject, new Vector3(coin.splineOffsetPos.x, 0, coin.layerSplineDist), Quaternion.identity);
						newObj.transform.SetParent(layer.transform.GetChild(0));
						newObj.GetComponent<TrackObjectData>().modelPrefabPath = "Prefabs/Models/Obstacles/Coin Bag Mast L.model.prefab";
						newObj.GetComponent<TrackObjectData>().splineOffsetPos = new Vector2(coin.splineOffsetPos.x, 0);
						count++;
					}
					else
					{
						newObj = Instantiate(coin.gameObject, new Vector3(coin.splineOffsetPos.x, 0, coin.layerSplineDist), Quaternion.identity);
						newObj.transform.SetParent(layer.transform.GetChild(0));
						newObj.GetComponent<TrackObjectData>().splineOffsetPos = new Vector2(coin.splineOffsetPos.x, 0);
						// Centred coins alternate on the running count, which side masts also
						// advance and which is not reset per layer: counts 0 and 2 give R, and 1
						// gives L.
						if (count % 2 == 0)
						{
							newObj.GetComponent<TrackObjectData>().modelPrefabPath = "Prefabs/Models/Obstacles/Coin Bag Mast R.model.prefab";
						}
						else
						{
							newObj.GetComponent<TrackObjectData>().modelPrefabPath = "Prefabs/Models/Obstacles/Coin Bag Mast L.model.prefab";
						}
						count++;
					}
				}
			}
		}
	}

	  public void ConvertOldLayerObjects()
	{
		int shadowCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
            //Get the layer
            var layer = transform.GetChild(i).gameObject;

            //Get the track layer script from the layer
            var trackObj = layer.GetComponent<TrackLayer>();
            
			
			// Only carriages whose model contains Stalactite.model are counted; for those, both
			// the model and the collision paths are rewritten.
			foreach (var modelData in layer.GetComponentsInChildren<SidePopperData>(true))
			{
				foreach(var carriages in modelData.carriages)
				{
					if (carriages.model.Contains("Stalactite.model"))
					{
						shadowCount++;
						carriages.model = carriages.model.Replace("Stalactite", "Stalagmite");
						carriages.collision = carriages.collision.Replace("Stalactite", "Stalagmite");
					}
				}
			}
			
			foreach (var trackObjs in layer.GetComponentsInChildren<TrackObjectData>(true))
			{
				// Every track object's model path is rewritten unconditionally and is not counted.
				trackObjs.modelPrefabPath = trackObjs.modelPrefabPath.Replace("Stalactite", "Stalagmite");
			}
		}

		Debug.Log("[TrackBuilder] Found: " + shadowCount + " Objects");
		applyVisuals = true;

	}

	public void RemoveSidepopperColliders()
	{
		int shadowCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			//Get the layer
			var layer = transform.GetChild(i).gameObject;
			
			//Get the track layer script from the layer
			var trackObj = layer.GetComponent<TrackLayer>();
			
			foreach (var modelData in layer.GetComponentsInChildren<SidePopperData>(true))
			{
				foreach(var carriage in modelData.carriages)
				{
					// Only side poppers offset more than 3 to either side, such as X 4.5 but not X
					// 3, and with exactly one carriage lose that carriage's collision.
					if(modelData.splineOffsetPos.x < -3 || modelData.splineOffsetPos.x > 3)
					{
					    if (modelData.carriages.Count() == 1)
						{
							carriage.collision = null;
						}
					}
				}
			}
		}

		Debug.Log("[TrackBuilder] Found: " + shadowCount + " Objects");
		applyVisuals = true;
	}

}
