/*
 * Names each trigger object after its trigger name and draws a green box of the data's size over
 * the base gizmos at the object's spline-offset transform. The data property hides the base
 * property with a TriggerObjectData cast.
 */
using UnityEngine;

public class TriggerObjectLayerView : TrackObjectLayerView
{
	new public TriggerObjectData data
	{
		get
		{
			return (TriggerObjectData)base.data;
		}
	}

	protected override void RefreshData()
	{
		base.RefreshData();
	}

	public override void RefreshName()
	{
		if (string.IsNullOrEmpty(data.triggerName))
		{
			// A null or empty triggerName gives a marker name such as "[Trigger] !!! UNNAMED !!!".
			name = GetLayerPrefixName() + " !!! UNNAMED !!!";
		}
		else
		{
			name = GetLayerPrefixName() + " " + data.triggerName;
		}
	}

	protected override string GetTrackObjectTypeName()
	{
		return "Trigger";
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDrawGizmos()
	{
		if (ShouldDrawGizmos())
		{
			DrawGizmos(false);
		}
	}

	protected override void OnDrawGizmosSelected()
	{
		if (ShouldDrawGizmos())
		{
			DrawGizmos(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    protected override void DrawGizmos(bool selected)
    {
        base.DrawGizmos(selected);

        Vector3 pos, scale;
        Quaternion rot;
        GetObjectPosition(out pos, out rot, out scale);

        // The box is centred on the object's origin in that transform, drawn with a faint fill and
        // an opaque outline.
        Gizmos.matrix = Matrix4x4.TRS(pos, rot, scale);
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.05f);
        Gizmos.DrawCube(Vector3.zero, data.size);
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
        Gizmos.DrawWireCube(Vector3.zero, data.size);
    }
}
