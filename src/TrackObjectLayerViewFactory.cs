/*
 * Maps each track object data type to the view component type that draws it, and attaches that
 * view to a GameObject. The constructor fills the map once through AddViewType. ViewTypeForData
 * looks up the exact runtime type of a data object. AddViewForData adds a component of the
 * looked-up type to the target and then passes it the data through SetData.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Factory for all the track object views. We just keep a map of data to view classes,
/// preventing us having to have switch statements all over the place to instantiate views for the data.
/// </summary>
public class TrackObjectLayerViewFactory
{
	/// <summary>
	/// A single shared factory whose map is built when the static field is first initialised.
	/// </summary>
	public static TrackObjectLayerViewFactory Instance = new TrackObjectLayerViewFactory();

	private Dictionary<Type, Type> dataTypeMap;

	public TrackObjectLayerViewFactory()
	{
		dataTypeMap = new Dictionary<Type, Type>();
	
		// Procedural Objects
		AddViewType(typeof(BreakableObjectData),  typeof(BreakableObjectLayerView));
		AddViewType(typeof(SidePopperData),       typeof(SidePopperLayerView));
		AddViewType(typeof(SidePopperTargetData), typeof(SidePopperTargetLayerView));
		AddViewType(typeof(GrindObjectData),      typeof(GrindObjectLayerView));
		AddViewType(typeof(RespawnTriggerData),   typeof(RespawnTriggerLayerView));
		AddViewType(typeof(MetricTriggerData),    typeof(MetricTriggerLayerView));
		AddViewType(typeof(TrackObjectData),      typeof(TrackObjectLayerView));
		AddViewType(typeof(PlaceholderPickupData),typeof(PlaceholderPickupLayerView));
		AddViewType(typeof(JumpPathData),         typeof(JumpPathLayerView));
		AddViewType(typeof(PickupPathData),       typeof(PickupPathLayerView));
        AddViewType(typeof(TriggerObjectData),    typeof(TriggerObjectLayerView));
        AddViewType(typeof(LaneWalkerData),       typeof(LaneWalkerLayerView));
        AddViewType(typeof(TrainData),            typeof(TrainLayerView));
		AddViewType(typeof(BallSwitchData),       typeof(BallSwitchLayerView));
		AddViewType(typeof(PolygoonData),		  typeof(PolygoonLayerView));
		AddViewType(typeof(CloudObjectData),	  typeof(CloudObjectLayerView));
	}

	private void AddViewType(Type pDataType, Type pTrackViewType)
	{
		// Dictionary.Add throws on a key that is already present, so each data type can be
		// registered only once.
		dataTypeMap.Add(pDataType, pTrackViewType);
	}

	public Type ViewTypeForData(ITrackObjectData data)
	{
		Type dataType = data.GetType();

		Type ret;
		// The match is on the exact runtime type with no walk up the base classes, so an
		// unregistered subclass of a registered data type gets null.
		if (dataTypeMap.TryGetValue(dataType, out ret))
		{
			return ret;
		}
		else
		{
			return null;
		}
	}
	
	public ITrackObjectLayerView AddViewForData(UnityEngine.GameObject target, ITrackObjectData data)
	{
		Type viewType = ViewTypeForData(data);
		// The cast requires the registered view type to implement ITrackObjectLayerView.
		ITrackObjectLayerView view = (ITrackObjectLayerView) target.gameObject.AddComponent(viewType);
		// The data is handed over only after AddComponent returns.
		view.SetData(data);
		return view;
	}
}
