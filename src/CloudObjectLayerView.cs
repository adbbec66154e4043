#if UNITY_EDITOR
using FuzzNet;
using UnityEditor;
#endif
using UnityEngine;

public class CloudObjectLayerView : TrackObjectLayerView
{
	public CloudObjectData data
	{
		get { return (CloudObjectData) base.data; }
	}

	public override System.Type GetExpectedModelType()
	{
		return typeof(CloudObjectModel);
	}

	public override System.Type GetExpectedCollisionType()
	{
		return typeof(CloudObjectCollision);
	}

	protected override string GetTrackObjectTypeName()
	{
		return "Clouds";
	}

	public override ResourceMan.ResManAsset GetModelPrefabPathAttrib()
	{
		return new ResourceMan.ResManAsset("Prefabs/Obstacles", ".prefab");		
	}
}
