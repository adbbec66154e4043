using UnityEngine;
using System;

/// <summary>
/// Model for GrindObjects on a Track.
/// It implements IAssetTokenMessages to support the AssetTokenPool system
/// </summary>
[Obsolete]
public class GrindObjectModel : TrackObjectModel, IAssetTokenMessages
{
	// a simple reference to apply things like our heat-aura material to the grinders on reaching
	// grindmode
	public MeshRenderer[] trickMeshTargets;
	/// <summary>
	/// Static, so this value is shared by every grind object.
	/// </summary>
	public static Material trickMaterials;
	// storage for later
	private Material[] originalMaterials;
	

	
	protected override void Awake()
	{
		base.Awake();

		// Original materials are stored by index; slots for null targets stay null.
		if (trickMeshTargets != null)
		{
			originalMaterials = new Material[ trickMeshTargets.Length];
			for(int i =0; i < trickMeshTargets.Length; ++i)
			{
				if(trickMeshTargets[i] == null)
				{
					Debug.LogError("TrickMeshTargets has null elements! Clear or set these in the GrindObjectModel:" + gameObject.name, gameObject);
				}
				else
				{
					originalMaterials[i] = trickMeshTargets[i].sharedMaterial;
				}
			}
		}
	}


	/// <summary>
	/// Assigning .material gives each renderer its own instance of the material.
	/// </summary>
	public void ApplyTrickMaterial(Material pTrickMat)
	{
		for(int i =0; i < trickMeshTargets.Length; ++i)
		{
			trickMeshTargets[i].material = pTrickMat;
		}
	}

	/// <summary>
	/// Restores the materials captured in Awake, so the pool gets back an object with its first
	/// look.
	/// </summary>
	public void RestoreOriginalMaterials()
	{
		if(trickMeshTargets != null)
		{
			for(int i =0; i < trickMeshTargets.Length; ++i)
			{
				trickMeshTargets[i].sharedMaterial = originalMaterials[i];
			}
		}
	}

	#region IAssetTokenMessages Implementation
	public void OnTakenFromPool()
	{
	}
	
	public void OnReturnToPool()
	{
		RestoreOriginalMaterials();
	}
	#endregion
}
