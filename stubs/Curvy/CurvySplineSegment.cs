// Stand-in for Curvy's CurvySplineSegment: a control point of a CurvySpline (a child GameObject of
// the spline) and the segment that starts at it, with that segment's cached approximation.
using System.Collections.Generic;
using UnityEngine;

public class CurvySplineSegment : MonoBehaviour
{
	[SerializeField] private CurvySpline m_Spline;

	/// <summary>
	/// The connection this point owns (null when none).
	/// </summary>
	public CurvyConnection Connection;

	/// <summary>
	/// The points whose connection leads to this one.
	/// </summary>
	public List<CurvySplineSegment> ConnectedBy = new List<CurvySplineSegment>();

	/// <summary>
	/// World positions of the segment at Granularity + 1 even steps of its local F; empty when this
	/// point starts no segment. Set when the spline is refreshed.
	/// </summary>
	internal Vector3[] m_Approximation = new Vector3[0];
	/// <summary>
	/// Distance along the segment at each approximation point.
	/// </summary>
	internal float[] m_Distances = new float[0];
	internal int m_SegmentIndex = -1;

	public CurvySpline Spline
	{
		get { return m_Spline; }
		internal set { m_Spline = value; }
	}

	public Transform Transform
	{
		get { return transform; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	/// <summary>
	/// Index in the spline's control points; -1 when the spline does not list this point.
	/// </summary>
	public int ControlPointIndex
	{
		get { return m_Spline.ControlPoints.IndexOf(this); }
	}

	/// <summary>
	/// The connection that touches this point, owned here or by another point.
	/// </summary>
	public CurvyConnection ConnectionAny
	{
		get
		{
			if (Connection != null)
			{
				return Connection;
			}
			return ConnectedBy.Count > 0 ? ConnectedBy[0].Connection : null;
		}
	}

	public Vector3[] Approximation
	{
		get
		{
			m_Spline.Prepare();
			return m_Approximation;
		}
	}

	/// <summary>
	/// Links this point to pTarget; pHeading 0 means a path does not continue through the link.
	/// </summary>
	public void ConnectTo(CurvySplineSegment pTarget, int pHeading)
	{
		ClearConnections();
		Connection = new CurvyConnection { Owner = this, Other = pTarget, Heading = pHeading };
		pTarget.ConnectedBy.Add(this);
	}

	/// <summary>
	/// Drops the connection owned here and those of other points that lead here.
	/// </summary>
	public void ClearConnections()
	{
		if (Connection != null)
		{
			Connection.Other.ConnectedBy.Remove(this);
			Connection = null;
		}
		foreach (CurvySplineSegment lOther in ConnectedBy)
		{
			lOther.Connection = null;
		}
		ConnectedBy.Clear();
	}

	/// <summary>
	/// The position of the point before this one; at an open start it is the neighbour of the
	/// connected point when a path continues through the connection, else this position.
	/// </summary>
	public Vector3 GetPrevPosition()
	{
		int lIndex = ControlPointIndex;
		if (lIndex > 0)
		{
			return m_Spline.ControlPoints[lIndex - 1].Position;
		}
		if (m_Spline.Closed && m_Spline.ControlPointCount > 1)
		{
			return m_Spline.ControlPoints[m_Spline.ControlPointCount - 1].Position;
		}
		return NeighbourThroughConnection(-1);
	}

	/// <summary>
	/// The position of the point after this one; at an open end it is the neighbour of the
	/// connected point when a path continues through the connection, else this position.
	/// </summary>
	public Vector3 GetNextPosition()
	{
		int lIndex = ControlPointIndex;
		if (lIndex >= 0 && lIndex < m_Spline.ControlPointCount - 1)
		{
			return m_Spline.ControlPoints[lIndex + 1].Position;
		}
		if (m_Spline.Closed && m_Spline.ControlPointCount > 1)
		{
			return m_Spline.ControlPoints[0].Position;
		}
		return NeighbourThroughConnection(1);
	}

	/// <summary>
	/// Converts a local F (0..1 along this segment) to the spline's TF.
	/// </summary>
	public float LocalFToTF(float pLocalF)
	{
		m_Spline.Prepare();
		return (m_SegmentIndex + pLocalF) / m_Spline.Count;
	}

	/// <summary>
	/// World position at pLocalF (0..1 along this segment), computed from the control points.
	/// </summary>
	public Vector3 Interpolate(float pLocalF)
	{
		m_Spline.Prepare();
		return m_Spline.InterpolateSegment(m_SegmentIndex, pLocalF);
	}

	private Vector3 NeighbourThroughConnection(int pDirection)
	{
		CurvyConnection lConnection = ConnectionAny;
		if (lConnection == null || lConnection.Heading == 0)
		{
			return Position;
		}
		CurvySplineSegment lCounterpart = lConnection.GetCounterpart(this);
		List<CurvySplineSegment> lPoints = lCounterpart.Spline.ControlPoints;
		int lIndex = lPoints.IndexOf(lCounterpart) + pDirection;
		if (lIndex < 0 || lIndex >= lPoints.Count)
		{
			lIndex = lPoints.IndexOf(lCounterpart) - pDirection;
		}
		return lIndex >= 0 && lIndex < lPoints.Count ? lPoints[lIndex].Position : Position;
	}
}
