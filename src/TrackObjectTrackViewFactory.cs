/*
 * Maps each track object data type to the view component type that displays it, and attaches that
 * component to a game object. The shared Instance builds the table once, in its constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackObjectTrackViewFactory
{
	public static TrackObjectTrackViewFactory Instance = new TrackObjectTrackViewFactory();

	/// <summary>
	/// Keys are exact runtime types: ViewTypeForData uses GetType, so a subclass of a registered
	/// data type finds no entry unless it is registered itself.
	/// </summary>
	private Dictionary<Type, Type> dataTypeMap;

	public TrackObjectTrackViewFactory()
	{
		dataTypeMap = new Dictionary<Type, Type>();
		AddViewType(typeof(BreakableObjectData), typeof(BreakableObjectTrackView));
		AddViewType(typeof(SidePopperData), typeof(SidePopperTrackView));
		AddViewType(typeof(SidePopperTargetData), typeof(SidePopperTargetTrackView));
		AddViewType(typeof(GrindObjectData), typeof(GrindObjectTrackView));
		AddViewType(typeof(RespawnTriggerData), typeof(RespawnTriggerTrackView));
		AddViewType(typeof(MetricTriggerData), typeof(MetricTriggerTrackView));
		AddViewType(typeof(TriggerObjectData), typeof(TriggerObjectTrackView));
		AddViewType(typeof(PlaceholderPickupData), typeof(PlaceholderPickupTrackView));
		AddViewType(typeof(JumpPathData), typeof(JumpPathTrackView));
		AddViewType(typeof(PickupPathData), typeof(PickupPathTrackView));
		AddViewType(typeof(TrackObjectData), typeof(TrackObjectTrackView));
		AddViewType(typeof(LaneWalkerData), typeof(LaneWalkerTrackView));
		AddViewType(typeof(TrainData), typeof(TrainTrackView));
		AddViewType(typeof(BallSwitchData), typeof(BallSwitchTrackView));
		AddViewType(typeof(PolygoonData), typeof(PolygoonTrackView));
        AddViewType(typeof(CloudObjectData), typeof(CloudObjectTrackView));

    }

	private void AddViewType(Type pDataType, Type pTrackViewType)
	{
		// Dictionary.Add throws on a duplicate key, so each data type can be registered only once.
		dataTypeMap.Add(pDataType, pTrackViewType);
	}

	public Type ViewTypeForData(ITrackObjectData data)
	{
		Type value;
		if (dataTypeMap.TryGetValue(data.GetType(), out value))
		{
			return value;
		}
		// Null means the data type is not registered.
		return null;
	}

	public ITrackObjectTrackView AddViewForData(GameObject target, ITrackObjectData data)
	{
		Type type = ViewTypeForData(data);
		// The added component is cast to ITrackObjectTrackView, so every mapped view type must
		// implement that interface.
		ITrackObjectTrackView trackObjectTrackView = (ITrackObjectTrackView)target.gameObject.AddComponent(type);
		return trackObjectTrackView;
	}
}
