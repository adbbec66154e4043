#if UNITY_EDITOR
using FuzzNet;
using UnityEditor;
#endif
using UnityEngine;

public class BallSwitchLayerView : TrackObjectLayerView
{
	public enum VisualisationState
	{
		Original = 0,
		Active
	}
	public static VisualisationState visualiseState;

	public BallSwitchData data
	{
		get { return (BallSwitchData) base.data; }
	}

	protected override string GetTrackObjectTypeName()
	{
		return "Switch";
	}

	public override System.Type GetExpectedModelType()
	{
		return typeof(BallSwitchModel);
	}

	public override System.Type GetExpectedCollisionType()
	{
		return typeof(BallSwitchCollision);
	}

	public override ResourceMan.ResManAsset GetModelPrefabPathAttrib()
	{
		return new ResourceMan.ResManAsset("Prefabs/Obstacles", ".prefab");		
	}

    protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}

	public override void Update()
	{
		base.Update();
	}
}
