#if UNITY_EDITOR
using FuzzNet;
using UnityEditor;
#endif
using UnityEngine;

/// <summary>
/// Layer view for grind objects
/// </summary>
[System.Obsolete]
public class GrindObjectLayerView : TrackObjectLayerView 
{
	private GrindObjectData data
	{
		get { return (GrindObjectData) base.data; }
	}

	protected override string GetTrackObjectTypeName()
	{
		if(string.IsNullOrEmpty(data.contiguousGroup))
		{
			return "Grind (No contiguousGroup!)";
		}
		else
		{
			return "Grind";
		}
	}
	
	public override System.Type GetExpectedModelType()
	{
		return typeof(GrindObjectModel);
	}
	
	public override System.Type GetExpectedCollisionType()
	{
		return typeof(GrindObjectCollision);
	}

	public override void Update()
	{
		base.Update();
	}
		
	protected override void Awake()
	{
		base.Awake();
	}
	
    protected override void OnDrawGizmos()
	{
		DrawGizmos(false);
	}

    protected override void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}

    protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
