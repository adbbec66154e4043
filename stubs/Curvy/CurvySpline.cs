// Stand-in for Curvy's CurvySpline: a spline through its control points (CurvySplineSegment
// children), computed for real. Each control point but the last (all of them when Closed) starts a
// segment; TF runs 0..1 over the whole spline, each segment taking an equal share, and local F runs
// 0..1 along one segment. Linear or Catmull-Rom interpolation; an open spline's end tangents are
// mirrored from its ends. Each segment is approximated by Granularity straight steps, which give
// Length, the distance<->TF conversions and the Fast methods; the orientation faces along the
// approximation, its up turning from one control point's up to the next. The approximation is
// rebuilt when the spline is refreshed or its transform has moved; moving control points needs a
// Refresh. The orientation, swirl, user value and display settings are held only.
using System.Collections.Generic;
using UnityEngine;

public enum CurvyInterpolation
{
	Linear,
	CatmullRom,
}

public enum CurvyOrientation
{
	None,
}

public enum CurvyOrientationSwirl
{
	None,
}

public class CurvySpline : CurvySplineBase
{
	public CurvyInterpolation Interpolation = CurvyInterpolation.CatmullRom;
	public bool Closed;
	public bool AutoEndTangents = true;
	public int Granularity = 20;
	public CurvyOrientation Orientation;
	public bool SetControlPointRotation;
	public Vector3 InitialUpVector = Vector3.up;
	public CurvyOrientationSwirl Swirl;
	public float SwirlTurns;
	public int UserValueSize;
	public bool AutoRefresh = true;
	public bool AutoRefreshLength = true;
	public bool AutoRefreshOrientation = true;
	public bool ShowApproximation = true;
	public bool ShowGizmos = true;
	public bool ShowOrientation = true;
	public bool ShowTangents;

	[SerializeField] private List<CurvySplineSegment> m_ControlPoints = new List<CurvySplineSegment>();
	private List<CurvySplineSegment> m_Segments = new List<CurvySplineSegment>();
	private float[] m_SegmentStarts = new float[0];
	private float m_Length;
	private bool m_Initialized;
	private bool m_Dirty = true;
	private Vector3 m_BuiltPosition;
	private Quaternion m_BuiltRotation;
	private Vector3 m_BuiltScale;

	public List<CurvySplineSegment> ControlPoints
	{
		get { return m_ControlPoints; }
	}

	public int ControlPointCount
	{
		get { return m_ControlPoints.Count; }
	}

	public List<CurvySplineSegment> Segments
	{
		get
		{
			Prepare();
			return m_Segments;
		}
	}

	/// <summary>
	/// The number of segments.
	/// </summary>
	public int Count
	{
		get { return Segments.Count; }
	}

	public CurvySplineSegment this[int pSegmentIndex]
	{
		get { return Segments[pSegmentIndex]; }
	}

	public bool IsInitialized
	{
		get { return m_Initialized; }
	}

	public float Length
	{
		get
		{
			Prepare();
			return m_Length;
		}
	}

	/// <summary>
	/// Adds a control point after pInsertAfter (at the end when null), placed and turned as
	/// pInsertAfter (or as the last point) until the caller moves it.
	/// </summary>
	public CurvySplineSegment Add(CurvySplineSegment pInsertAfter, bool pRefresh = true)
	{
		CurvySplineSegment lModel = pInsertAfter != null ? pInsertAfter : (m_ControlPoints.Count > 0 ? m_ControlPoints[m_ControlPoints.Count - 1] : null);
		GameObject lObject = new GameObject("CP");
		lObject.transform.SetParent(transform, false);
		if (lModel != null)
		{
			lObject.transform.position = lModel.transform.position;
			lObject.transform.rotation = lModel.transform.rotation;
		}
		CurvySplineSegment lPoint = lObject.AddComponent<CurvySplineSegment>();
		lPoint.Spline = this;
		m_ControlPoints.Insert(pInsertAfter != null ? m_ControlPoints.IndexOf(pInsertAfter) + 1 : m_ControlPoints.Count, lPoint);
		Changed(pRefresh);
		return lPoint;
	}

	/// <summary>
	/// Takes pControlPoint off the spline; its GameObject stays for the caller to destroy.
	/// </summary>
	public void Delete(CurvySplineSegment pControlPoint, bool pRefresh)
	{
		m_ControlPoints.Remove(pControlPoint);
		Changed(pRefresh);
	}

	/// <summary>
	/// Removes and destroys every control point.
	/// </summary>
	public void Clear()
	{
		foreach (CurvySplineSegment lPoint in m_ControlPoints)
		{
			Object.DestroyImmediate(lPoint.gameObject);
		}
		m_ControlPoints.Clear();
		Changed(true);
	}

	/// <summary>
	/// Marks the approximation for a rebuild before its next use.
	/// </summary>
	public void Refresh()
	{
		m_Dirty = true;
	}

	public void RefreshImmediately()
	{
		Build();
	}

	/// <summary>
	/// Position at pTF, computed from the control points.
	/// </summary>
	public Vector3 Interpolate(float pTF)
	{
		float lLocalF;
		int lSegment = TFToSegmentIndex(pTF, out lLocalF);
		return lSegment < 0 ? transform.position : InterpolateSegment(lSegment, lLocalF);
	}

	public override Vector3 InterpolateFast(float pTF)
	{
		float lLocalF;
		int lSegment = TFToSegmentIndex(pTF, out lLocalF);
		if (lSegment < 0)
		{
			return transform.position;
		}
		Vector3[] lPoints = m_Segments[lSegment].m_Approximation;
		float lStep = lLocalF * Granularity;
		int lIndex = Mathf.Min((int)lStep, Granularity - 1);
		return Vector3.LerpUnclamped(lPoints[lIndex], lPoints[lIndex + 1], lStep - lIndex);
	}

	/// <summary>
	/// Rotation at pTF facing along the spline, read from the cached approximation.
	/// </summary>
	public Quaternion GetOrientationFast(float pTF)
	{
		float lLocalF;
		int lSegment = TFToSegmentIndex(pTF, out lLocalF);
		if (lSegment < 0)
		{
			return transform.rotation;
		}
		Vector3[] lPoints = m_Segments[lSegment].m_Approximation;
		int lIndex = Mathf.Min((int)(lLocalF * Granularity), Granularity - 1);
		Vector3 lForward = lPoints[lIndex + 1] - lPoints[lIndex];
		Quaternion lTurn = Quaternion.Slerp(m_ControlPoints[lSegment].transform.rotation, m_ControlPoints[(lSegment + 1) % m_ControlPoints.Count].transform.rotation, lLocalF);
		return lForward == Vector3.zero ? lTurn : Quaternion.LookRotation(lForward, lTurn * Vector3.up);
	}

	/// <summary>
	/// The TF at pDistance along the spline (clamped to 0..Length).
	/// </summary>
	public float DistanceToTF(float pDistance)
	{
		Prepare();
		if (m_Segments.Count == 0)
		{
			return 0;
		}
		pDistance = Mathf.Clamp(pDistance, 0, m_Length);
		int lSegment = m_Segments.Count - 1;
		while (lSegment > 0 && m_SegmentStarts[lSegment] > pDistance)
		{
			lSegment--;
		}
		float[] lDistances = m_Segments[lSegment].m_Distances;
		float lLocal = pDistance - m_SegmentStarts[lSegment];
		int lIndex = 0;
		while (lIndex < Granularity - 1 && lDistances[lIndex + 1] < lLocal)
		{
			lIndex++;
		}
		float lStepLength = lDistances[lIndex + 1] - lDistances[lIndex];
		float lFraction = lStepLength > 0 ? Mathf.Clamp01((lLocal - lDistances[lIndex]) / lStepLength) : 0;
		return (lSegment + (lIndex + lFraction) / Granularity) / m_Segments.Count;
	}

	/// <summary>
	/// The distance along the spline at pTF.
	/// </summary>
	public float TFToDistance(float pTF)
	{
		float lLocalF;
		int lSegment = TFToSegmentIndex(pTF, out lLocalF);
		if (lSegment < 0)
		{
			return 0;
		}
		float[] lDistances = m_Segments[lSegment].m_Distances;
		float lStep = lLocalF * Granularity;
		int lIndex = Mathf.Min((int)lStep, Granularity - 1);
		return m_SegmentStarts[lSegment] + Mathf.LerpUnclamped(lDistances[lIndex], lDistances[lIndex + 1], lStep - lIndex);
	}

	/// <summary>
	/// The TF where pControlPoint's segment starts (1 for the last point of an open spline).
	/// </summary>
	public float SegmentToTF(CurvySplineSegment pControlPoint)
	{
		Prepare();
		if (m_Segments.Count == 0)
		{
			return 0;
		}
		int lIndex = pControlPoint.m_SegmentIndex >= 0 ? pControlPoint.m_SegmentIndex : m_Segments.Count;
		return (float)lIndex / m_Segments.Count;
	}

	/// <summary>
	/// Rebuilds the approximation when it is marked or the spline has moved since it was built.
	/// </summary>
	internal void Prepare()
	{
		if (m_Dirty || !m_Initialized || transform.position != m_BuiltPosition || transform.rotation != m_BuiltRotation || transform.lossyScale != m_BuiltScale)
		{
			Build();
		}
	}

	/// <summary>
	/// World position on segment pSegment at pLocalF.
	/// </summary>
	internal Vector3 InterpolateSegment(int pSegment, float pLocalF)
	{
		int lCount = m_ControlPoints.Count;
		Vector3 lP1 = m_ControlPoints[pSegment].Position;
		Vector3 lP2 = m_ControlPoints[(pSegment + 1) % lCount].Position;
		if (Interpolation == CurvyInterpolation.Linear)
		{
			return Vector3.LerpUnclamped(lP1, lP2, pLocalF);
		}
		Vector3 lP0 = pSegment > 0 || Closed ? m_ControlPoints[(pSegment - 1 + lCount) % lCount].Position : 2 * lP1 - lP2;
		Vector3 lP3 = pSegment + 2 < lCount || Closed ? m_ControlPoints[(pSegment + 2) % lCount].Position : 2 * lP2 - lP1;
		float lT2 = pLocalF * pLocalF;
		float lT3 = lT2 * pLocalF;
		return 0.5f * (2 * lP1 + (lP2 - lP0) * pLocalF + (2 * lP0 - 5 * lP1 + 4 * lP2 - lP3) * lT2 + (3 * lP1 - lP0 - 3 * lP2 + lP3) * lT3);
	}

	/// <summary>
	/// Splits pTF (clamped to 0..1) into a segment index and the local F on it; -1 when the spline
	/// has no segment.
	/// </summary>
	private int TFToSegmentIndex(float pTF, out float pLocalF)
	{
		Prepare();
		pLocalF = 0;
		if (m_Segments.Count == 0)
		{
			return -1;
		}
		float lPosition = Mathf.Clamp01(pTF) * m_Segments.Count;
		int lSegment = Mathf.Min((int)lPosition, m_Segments.Count - 1);
		pLocalF = lPosition - lSegment;
		return lSegment;
	}

	private void Changed(bool pRefresh)
	{
		for (int i = 0; i < m_ControlPoints.Count; i++)
		{
			m_ControlPoints[i].name = "CP" + i.ToString("0000");
		}
		m_Dirty = true;
		if (pRefresh)
		{
			Build();
		}
	}

	private void Build()
	{
		m_Dirty = false;
		m_Initialized = true;
		m_BuiltPosition = transform.position;
		m_BuiltRotation = transform.rotation;
		m_BuiltScale = transform.lossyScale;
		Granularity = Mathf.Max(1, Granularity);
		int lCount = m_ControlPoints.Count;
		int lSegmentCount = lCount < 2 ? 0 : (Closed ? lCount : lCount - 1);
		m_Segments.Clear();
		m_SegmentStarts = new float[lSegmentCount];
		m_Length = 0;
		for (int i = 0; i < lCount; i++)
		{
			CurvySplineSegment lPoint = m_ControlPoints[i];
			lPoint.Spline = this;
			if (i >= lSegmentCount)
			{
				lPoint.m_SegmentIndex = -1;
				lPoint.m_Approximation = new Vector3[0];
				lPoint.m_Distances = new float[0];
				continue;
			}
			lPoint.m_SegmentIndex = i;
			lPoint.m_Approximation = new Vector3[Granularity + 1];
			lPoint.m_Distances = new float[Granularity + 1];
			for (int j = 0; j <= Granularity; j++)
			{
				lPoint.m_Approximation[j] = InterpolateSegment(i, (float)j / Granularity);
				if (j > 0)
				{
					lPoint.m_Distances[j] = lPoint.m_Distances[j - 1] + Vector3.Distance(lPoint.m_Approximation[j - 1], lPoint.m_Approximation[j]);
				}
			}
			m_Segments.Add(lPoint);
			m_SegmentStarts[i] = m_Length;
			m_Length += lPoint.m_Distances[Granularity];
		}
	}
}
