using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track piece: a prefab that names its spline layout (reference), builds a copy of it
/// (instance) under itself, and links its output connection points to the inputs of the next
/// piece. The layout's splines are baked once in this track's local space and answered in world
/// space wherever the track has been moved to.
/// </summary>
public abstract class TrackBase : MonoBehaviour
{
	/// <summary>
	/// Steps each baked spline is sampled in.
	/// </summary>
	public const int kSplineApproximation = 100;

	public TrackRefBase reference;

	[EnumFlags(typeof(TrackCategory))]
	public TrackCategory categories;

	public TrackNode parentNode { get; set; }

	public TrackRefBase instance { get; private set; }

	/// <summary>
	/// The bounds of the built layout's control points in this track's space; size.z is the
	/// track's length.
	/// </summary>
	public Bounds localBounds { get; private set; }

	[System.NonSerialized]
	private List<TrackConnectionPoint> m_InputConnections;
	[System.NonSerialized]
	private List<TrackConnectionPoint> m_OutputConnections;

	private Dictionary<CurvySpline, ICurvyBaked> m_CachedSplines = new Dictionary<CurvySpline, ICurvyBaked>();

	public List<TrackConnectionPoint> inputConnections
	{
		get { return GetConnectionPoints(TrackConnectionDirection.Input, ref m_InputConnections); }
	}

	public List<TrackConnectionPoint> outputConnections
	{
		get { return GetConnectionPoints(TrackConnectionDirection.Output, ref m_OutputConnections); }
	}

	/// <summary>
	/// One connection point per end of the reference layout, kept as children of this track (the
	/// ones a prefab was saved with are reused).
	/// </summary>
	private List<TrackConnectionPoint> GetConnectionPoints(TrackConnectionDirection pDirection, ref List<TrackConnectionPoint> pPoints)
	{
		if (pPoints == null)
		{
			pPoints = new List<TrackConnectionPoint>();
			TrackConnectionPoint[] lExisting = GetComponentsInChildren<TrackConnectionPoint>(true);
			int lCount = reference.GetConnections(pDirection).Count;
			for (int i = 0; i < lCount; i++)
			{
				TrackConnectionPoint lPoint = System.Array.Find(lExisting, p => p.direction == pDirection && p.connectionId == i && p.transform.parent == transform);
				if (lPoint == null)
				{
					lPoint = new GameObject().AddComponent<TrackConnectionPoint>();
					lPoint.transform.SetParent(transform, false);
				}
				lPoint.Setup(this, pDirection, i);
				pPoints.Add(lPoint);
			}
		}
		return pPoints;
	}

	public bool HasInstance()
	{
		return instance != null;
	}

	public void DestroyInstance()
	{
		DestroyImmediate(instance.gameObject);
		instance = null;
		m_CachedSplines.Clear();
	}

	/// <summary>
	/// Copies the reference layout under this track, bakes its splines and measures it.
	/// </summary>
	public void BuildInstance()
	{
		GameObject lLayout = Instantiate(reference.gameObject, transform);
		lLayout.name = reference.name;
		lLayout.transform.localPosition = Vector3.zero;
		lLayout.transform.localRotation = Quaternion.identity;
		lLayout.SetActive(true);
		instance = lLayout.GetComponent<TrackRefBase>();

		m_CachedSplines.Clear();
		Bounds lBounds = new Bounds();
		bool lFirst = true;
		foreach (TrackRefSpline lSpline in lLayout.GetComponentsInChildren<TrackRefSpline>(true))
		{
			lSpline.RefreshImmediately();
			m_CachedSplines.Add(lSpline, CurvyBakedFactory.Create(lSpline, transform.worldToLocalMatrix, kSplineApproximation, transform));
			foreach (CurvySplineSegment lControlPoint in lSpline.ControlPoints)
			{
				Vector3 lPoint = transform.InverseTransformPoint(lControlPoint.Position);
				if (lFirst)
				{
					lBounds = new Bounds(lPoint, Vector3.zero);
					lFirst = false;
				}
				lBounds.Encapsulate(lPoint);
			}
		}
		localBounds = lBounds;

		UpdateConnectionPositions();
	}

	public void SetSplineAutoRefresh(bool pAutoRefresh)
	{
		foreach (CurvySpline lSpline in m_CachedSplines.Keys)
		{
			lSpline.AutoRefresh = pAutoRefresh;
		}
	}

	/// <summary>
	/// The world position of connection pId's alignment control point, facing along the alignment
	/// spline there.
	/// </summary>
	public void GetConnectionPosRot(TrackConnectionDirection pDirection, int pId, out Vector3 pPos, out Quaternion pRot)
	{
		CurvySplineSegment lControlPoint = instance.GetConnections(pDirection)[pId].alignmentSplineCP;
		ICurvyBaked lSpline = GetCachedSpline(lControlPoint.Spline);
		float lTf;
		pPos = lSpline.GetNearestPointOnApproximation(lControlPoint.Position, out lTf);
		pRot = lSpline.GetOrientationFast(lTf);
	}

	public void ConnectOutput(int pOutputId, TrackBase pChild, int pChildInputId)
	{
		outputConnections[pOutputId].ConnectTo(pChild.inputConnections[pChildInputId]);
	}

	public void DisconnectAll()
	{
		for (int i = 0; i < inputConnections.Count; i++)
		{
			inputConnections[i].Disconnect();
		}
		for (int i = 0; i < outputConnections.Count; i++)
		{
			outputConnections[i].Disconnect();
		}
	}

	/// <summary>
	/// Brings the layout's splines and connection points up to date after the track has moved.
	/// </summary>
	public void OnTrackMoveCompleted()
	{
		foreach (CurvySpline lSpline in m_CachedSplines.Keys)
		{
			lSpline.RefreshImmediately();
		}
		UpdateConnectionPositions();
	}

	private void UpdateConnectionPositions()
	{
		for (int i = 0; i < inputConnections.Count; i++)
		{
			inputConnections[i].UpdatePosition();
		}
		for (int i = 0; i < outputConnections.Count; i++)
		{
			outputConnections[i].UpdatePosition();
		}
	}

	/// <summary>
	/// The baked copy of one of this track's built splines, null for any other spline.
	/// </summary>
	public ICurvyBaked GetCachedSpline(CurvySpline pSpline)
	{
		ICurvyBaked lBaked;
		if (pSpline != null && m_CachedSplines.TryGetValue(pSpline, out lBaked))
		{
			return lBaked;
		}
		return null;
	}

	public ICurvyBaked GetCachedSpline(string pSplineName)
	{
		return GetCachedSpline(FindSpline(pSplineName));
	}

	public CurvySpline FindSpline(string pSplineName)
	{
		foreach (CurvySpline lSpline in m_CachedSplines.Keys)
		{
			if (lSpline.name == pSplineName)
			{
				return lSpline;
			}
		}
		return null;
	}

	public ClosestSplineResult FindClosestPointOnLanes(Vector3 pPos)
	{
		List<TrackRefSpline> lSplines = new List<TrackRefSpline>();
		instance.FindConnectedLaneSplines(ref lSplines, true);
		return FindClosestPoint(lSplines, pPos);
	}

	public ClosestSplineResult FindClosestPointOnAlignment(Vector3 pPos)
	{
		return FindClosestPoint(alignmentSplines, pPos);
	}

	/// <summary>
	/// The built layout's alignment splines, once each, in the order of its inputs.
	/// </summary>
	public List<TrackRefSpline> alignmentSplines
	{
		get
		{
			List<TrackRefSpline> lSplines = new List<TrackRefSpline>();
			for (int i = 0; i < instance.inputs.Count; i++)
			{
				TrackRefSpline lSpline = (TrackRefSpline)instance.inputs[i].alignmentSplineCP.Spline;
				if (!lSplines.Contains(lSpline))
				{
					lSplines.Add(lSpline);
				}
			}
			return lSplines;
		}
	}

	private ClosestSplineResult FindClosestPoint(List<TrackRefSpline> pSplines, Vector3 pPos)
	{
		ClosestSplineResult lResult = new ClosestSplineResult();
		for (int i = 0; i < pSplines.Count; i++)
		{
			float lTf;
			Vector3 lPoint = GetCachedSpline(pSplines[i]).GetNearestPointOnApproximation(pPos, out lTf);
			float lDistanceSq = (lPoint - pPos).sqrMagnitude;
			if (!lResult.HasResult() || lDistanceSq < lResult.distanceSqToSpline)
			{
				lResult.spline = pSplines[i];
				lResult.tf = lTf;
				lResult.distanceSqToSpline = lDistanceSq;
			}
		}
		return lResult;
	}

	/// <summary>
	/// A zero mask sets no constraint; require passes on any shared category, exclude fails on any.
	/// </summary>
	public bool MeetsTrackRequirements(TrackCategory pTrackCatsRequire, TrackCategory pTrackCatsExclude)
	{
		if (pTrackCatsRequire != 0 && (pTrackCatsRequire & categories) == 0)
		{
			return false;
		}
		if (pTrackCatsExclude != 0 && (pTrackCatsExclude & categories) != 0)
		{
			return false;
		}
		return true;
	}
}
