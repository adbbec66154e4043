#if UNITY_EDITOR
using FuzzNet;
using UnityEditor;
#endif
using UnityEngine;

public class BreakableObjectLayerView : TrackObjectLayerView
{
	public enum VisualisationState
	{
		Original = 0,
		Broken
	}
	public static VisualisationState visualiseState;

	public override System.Type GetExpectedModelType()
	{
		return typeof(BreakableObjectModel);
	}

	public override System.Type GetExpectedCollisionType()
	{
		return typeof(BreakableObjectCollision);
	}

	protected override string GetTrackObjectTypeName()
	{
		return "Break";
	}

	public override ResourceMan.ResManAsset GetModelPrefabPathAttrib()
	{
		return new ResourceMan.ResManAsset("Prefabs/Obstacles", ".prefab");		
	}

	public override void BuildVisualisation()
	{
		if (parent == null)
		{
			return;
		}

		GameObject tempGameObject = GetGameObjectForVisualisation();
		if (tempGameObject == null)
		{
			return;
		}

		BreakableObjectModel model = tempGameObject.GetComponent<BreakableObjectModel>();
		if (model == null)
		{
			return;
		}

		GameObject modelVisualation = (visualiseState == VisualisationState.Original ? model.original : model.broken);
		if (modelVisualation != null)
		{
			visualiser.BuildGameObject(modelVisualation, model.transform.worldToLocalMatrix);
		}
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
