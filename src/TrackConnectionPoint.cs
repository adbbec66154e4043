/*
 * Marks one input or output end of a track and links it to the matching end on another track. The
 * point finds its data by using its direction and connectionId as an index into
 * parentTrack.instance.GetConnections, so Setup must run before any lookup. ConnectTo and
 * Disconnect keep the link two-way.
 */
using UnityEngine;

public class TrackConnectionPoint : MonoBehaviour
{
	public TrackBase parentTrack;

	[SerializeField, HideInInspector]
	private int _connectionId;

	public TrackConnectionPoint other;

	public TrackConnectionDirection direction;

	public int connectionId
	{
		get
		{
			return _connectionId;
		}
	}

	public int laneCount
	{
		get
		{
			TrackRefConnectionPoint refConnectionPoint = GetRefConnectionPoint();
			return refConnectionPoint.laneCount;
		}
	}

	public TrackRefSpline GetAlignSplineSpline()
	{
		TrackRefConnectionPoint refConnectionPoint = GetRefConnectionPoint();
		return (TrackRefSpline)refConnectionPoint.alignmentSplineCP.Spline;
	}

	public TrackRefSpline GetLaneSpline(int laneIndex)
	{
		TrackRefConnectionPoint refConnectionPoint = GetRefConnectionPoint();
		// laneIndex must lie between 0 and laneCount - 1.
		return (TrackRefSpline)refConnectionPoint.laneCPs[laneIndex].Spline;
	}

	public TrackRefConnectionPoint GetRefConnectionPoint()
	{
		var baseInstance = parentTrack.instance;
		var refConnectionPoints = baseInstance.GetConnections(direction);
		var refConnectionPoint = refConnectionPoints[connectionId];
		return refConnectionPoint;
	}

	public void Setup(TrackBase parentTrack, TrackConnectionDirection direction, int connectionId)
	{
		this.parentTrack = parentTrack;
		this.direction = direction;
		SetConnectionId(connectionId);
	}

	public void SetConnectionId(int id)
	{
		_connectionId = id;
		UpdateName();
	}

	public void UpdateName()
	{
		// For example, an Output point with id 2 is named "Output 2".
		base.gameObject.name = ((direction == TrackConnectionDirection.Input) ? "Input" : "Output") + " " + connectionId;
	}

	public void ConnectTo(TrackConnectionPoint other)
	{
		this.other = other;
		other.other = this;
	}

	public void UpdatePosition()
	{
		var connectionPoints = parentTrack.instance.GetConnections(direction);
		var connectionPoint = connectionPoints[connectionId];
		// Moves this object onto the alignment spline control point of its connection, found the
		// same way as in GetRefConnectionPoint.
		transform.position = connectionPoint.alignmentSplineCP.Position;
	}

	public void Disconnect()
	{
		if (HasConnection())
		{
			// break the other part of the connection and set our other reference to null
			other.other = null;
			other = null;
		}
	}

	public bool HasConnection()
	{
		return other != null;
	}
}
