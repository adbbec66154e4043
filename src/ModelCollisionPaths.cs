using UnityEngine;

/// <summary>
/// The ResMan paths of a model prefab and its collision prefab.
/// </summary>
[System.Serializable]
public class ModelCollisionPaths
{
	public string model;
	public string collision;
}

/// <summary>
/// Inspector hints for ModelCollisionPaths fields: whether the collision path follows the model
/// path, and the folder and extensions to pick the prefabs from.
/// </summary>
public class ModelCollisionPathsAttrib : PropertyAttribute
{
	public bool autoCollision;
	public string folder;
	public string modelExtension;
	public string collisionExtension;
	public string modelTheme;
	public string collisionTheme;

	public ModelCollisionPathsAttrib(bool pAutoCollision)
	{
		autoCollision = pAutoCollision;
	}

	public ModelCollisionPathsAttrib(bool pAutoCollision, string pFolder, string pModelExtension, string pCollisionExtension, string pModelTheme, string pCollisionTheme)
	{
		autoCollision = pAutoCollision;
		folder = pFolder;
		modelExtension = pModelExtension;
		collisionExtension = pCollisionExtension;
		modelTheme = pModelTheme;
		collisionTheme = pCollisionTheme;
	}
}
