/*
 * Bakes either a list of points or a sampled spline into one flat array of points, then wraps it
 * in a private polyline that sums the lengths of its spans once, up front. Every query takes a TF
 * from 0 to 1 as a fraction of that total length. It looks up the span holding that length and
 * interpolates linearly inside it. When a Transform space is given, the points stay in local space
 * and each answer is carried out through the transform's current pose, so results follow the
 * transform as it moves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bakes splines and point lists into ICurvyBaked polylines.
/// </summary>
public static class CurvyBakedFactory
{
	/// <summary>
	/// A polyline through pPoints, each span cut into pApproximation steps. With no rotations the
	/// orientation faces along the line with world up.
	/// </summary>
	public static ICurvyBaked Create(Vector3[] pPoints, Quaternion[] pRotations, int pApproximation)
	{
		// pPoints[0] is read without a check, so pPoints needs at least one entry; pRotations,
		// when given, needs as many entries as pPoints.
		List<Vector3> lPoints = new List<Vector3>();
		List<Quaternion> lRotations = pRotations == null ? null : new List<Quaternion>();
		// An approximation of zero or less is raised to 1, so each span still adds its end point.
		int lSteps = Mathf.Max(1, pApproximation);
		lPoints.Add(pPoints[0]);
		if (lRotations != null)
		{
			lRotations.Add(pRotations[0]);
		}
		for (int i = 1; i < pPoints.Length; i++)
		{
			// Steps run from 1 to lSteps, so a span's start, already added as the previous span's
			// end, is never repeated; 3 points with 4 steps give 1 + 2 × 4 = 9 points.
			for (int s = 1; s <= lSteps; s++)
			{
				float t = (float)s / lSteps;
				lPoints.Add(Vector3.Lerp(pPoints[i - 1], pPoints[i], t));
				if (lRotations != null)
				{
					lRotations.Add(Quaternion.Slerp(pRotations[i - 1], pRotations[i], t));
				}
			}
		}
		// The input points double as the control points that DrawGizmos marks; with no space,
		// results stay in the points' own coordinates.
		return new CurvyBaked(lPoints, lRotations, pPoints, null);
	}

	/// <summary>
	/// pSpline sampled at pApproximation steps and carried into another space by pToLocal. With
	/// pSpace set, the results are carried back out through that transform as it is when asked, so
	/// a spline baked in a track's local space follows the track when it moves.
	/// </summary>
	public static ICurvyBaked Create(CurvySpline pSpline, Matrix4x4 pToLocal, int pApproximation, Transform pSpace = null)
	{
		int lSteps = Mathf.Max(1, pApproximation);
		List<Vector3> lPoints = new List<Vector3>(lSteps + 1);
		// Samples fall at equal steps of the spline's parameter, not of length; 4 steps sample at
		// 0, 0.25, 0.5, 0.75 and 1, giving 5 points.
		for (int i = 0; i <= lSteps; i++)
		{
			lPoints.Add(pToLocal.MultiplyPoint(pSpline.Interpolate((float)i / lSteps)));
		}
		// Control points go through the same matrix, so their gizmos line up with the baked line.
		Vector3[] lControlPoints = new Vector3[pSpline.ControlPointCount];
		for (int i = 0; i < lControlPoints.Length; i++)
		{
			lControlPoints[i] = pToLocal.MultiplyPoint(pSpline.ControlPoints[i].Position);
		}
		// No rotations are passed, so GetOrientationFast builds orientation from the tangent with
		// world up.
		return new CurvyBaked(lPoints, null, lControlPoints, pSpace);
	}

	private class CurvyBaked : ICurvyBaked
	{
		private Vector3[] m_Points;
		private Quaternion[] m_Rotations;
		/// <summary>
		/// Running length from point 0 to each point: m_Distances[0] is 0 and the last entry is the
		/// total length.
		/// </summary>
		private float[] m_Distances;
		private Vector3[] m_ControlPoints;
		private Transform m_Space;

		public bool ShowControlPoints { get; set; }
		public bool ShowApproximation { get; set; }
		public bool ShowOrientation { get; set; }
		public bool ShowTangents { get; set; }

		public CurvyBaked(List<Vector3> pPoints, List<Quaternion> pRotations, Vector3[] pControlPoints, Transform pSpace)
		{
			m_Points = pPoints.ToArray();
			m_Rotations = pRotations == null ? null : pRotations.ToArray();
			m_ControlPoints = pControlPoints;
			m_Space = pSpace;
			m_Distances = new float[m_Points.Length];
			// Points (0,0,0), (3,0,0) and (3,4,0) give distances 0, 3 and 7.
			for (int i = 1; i < m_Points.Length; i++)
			{
				m_Distances[i] = m_Distances[i - 1] + Vector3.Distance(m_Points[i - 1], m_Points[i]);
			}
		}

		public float Length
		{
			// Measured between the stored points, so any scale on m_Space does not enter the
			// length.
			get { return m_Distances[m_Distances.Length - 1]; }
		}

		public float DistanceToTF(float pDistance)
		{
			// A zero length maps every distance to TF 0 instead of dividing by zero.
			return Length > 0f ? Mathf.Clamp01(pDistance / Length) : 0f;
		}

		public float TFToDistance(float pTf)
		{
			return Mathf.Clamp01(pTf) * Length;
		}

		/// <summary>
		/// The index of the span that holds pTf and how far along it pTf is.
		/// </summary>
		private int FindSpan(float pTf, out float pSpanT)
		{
			float lDistance = TFToDistance(pTf);
			// A linear scan for the first point whose running distance reaches the target, capped
			// at the last point; with distances 0, 3, 7 and TF 0.5, the target 3.5 stops at i = 2
			// with pSpanT = 0.5 / 4 = 0.125. It indexes m_Distances[1], so callers guard the
			// single-point case first.
			int i = 1;
			while (i < m_Points.Length - 1 && m_Distances[i] < lDistance)
			{
				i++;
			}
			float lSpan = m_Distances[i] - m_Distances[i - 1];
			// A span of zero length reports 0 rather than dividing by zero.
			pSpanT = lSpan > 0f ? (lDistance - m_Distances[i - 1]) / lSpan : 0f;
			return i;
		}

		public Vector3 Interpolate(float pTf)
		{
			return InterpolateFast(pTf);
		}

		public Vector3 InterpolateFast(float pTf)
		{
			// One point has no span for FindSpan to find, so it is returned as is.
			if (m_Points.Length == 1)
			{
				return ToSpace(m_Points[0]);
			}
			float t;
			int i = FindSpan(pTf, out t);
			return ToSpace(Vector3.Lerp(m_Points[i - 1], m_Points[i], t));
		}

		public Vector3 GetTangentFast(float pTf)
		{
			if (m_Points.Length == 1)
			{
				// A single point has no direction, so the forward of the space, or world forward,
				// stands in.
				return m_Space == null ? Vector3.forward : m_Space.forward;
			}
			float t;
			int i = FindSpan(pTf, out t);
			// The tangent is the straight direction of the span, the same along its whole length;
			// a zero-length span gives a zero vector.
			Vector3 lTangent = (m_Points[i] - m_Points[i - 1]).normalized;
			return m_Space == null ? lTangent : m_Space.TransformDirection(lTangent);
		}

		public Quaternion GetOrientationFast(float pTf)
		{
			if (m_Rotations != null)
			{
				Quaternion lRotation = m_Rotations[0];
				if (m_Points.Length > 1)
				{
					float t;
					int i = FindSpan(pTf, out t);
					lRotation = Quaternion.Slerp(m_Rotations[i - 1], m_Rotations[i], t);
				}
				// The interpolated rotation is in local space, so the space's rotation is applied
				// in front of it.
				return m_Space == null ? lRotation : m_Space.rotation * lRotation;
			}
			Vector3 lTangent = GetTangentFast(pTf);
			// The tangent from GetTangentFast is already in world space; a zero tangent would make
			// LookRotation degenerate, so identity or the space's rotation is used instead.
			return lTangent == Vector3.zero ? (m_Space == null ? Quaternion.identity : m_Space.rotation) : Quaternion.LookRotation(lTangent, Vector3.up);
		}

		public Vector3 GetNearestPointOnApproximation(Vector3 pPoint, out float pTf)
		{
			// The query point is brought into local space so it can be measured against the stored
			// points; the winner is carried back out at the end.
			Vector3 lLocal = m_Space == null ? pPoint : m_Space.InverseTransformPoint(pPoint);
			Vector3 lNearest = m_Points[0];
			float lNearestDistance = 0f;
			float lBest = float.MaxValue;
			for (int i = 1; i < m_Points.Length; i++)
			{
				Vector3 lSpan = m_Points[i] - m_Points[i - 1];
				float lSpanSq = lSpan.sqrMagnitude;
				// Projects the point onto the span and clamps to 0..1 to stay between its ends; a
				// span of zero length uses its start.
				float t = lSpanSq > 0f ? Mathf.Clamp01(Vector3.Dot(lLocal - m_Points[i - 1], lSpan) / lSpanSq) : 0f;
				Vector3 lPoint = m_Points[i - 1] + lSpan * t;
				float lDistanceSq = (lPoint - lLocal).sqrMagnitude;
				// A strict comparison keeps the earlier span on ties.
				if (lDistanceSq < lBest)
				{
					lBest = lDistanceSq;
					lNearest = lPoint;
					// The running distance at the projected point becomes the TF; with a single
					// point the loop never runs, giving point 0 and TF 0.
					lNearestDistance = m_Distances[i - 1] + (m_Distances[i] - m_Distances[i - 1]) * t;
				}
			}
			pTf = DistanceToTF(lNearestDistance);
			return ToSpace(lNearest);
		}

		public float GetNearestPointTFCatmulRom(Vector3 pPoint)
		{
			float lTf;
			// Answers with the same polyline projection as GetNearestPointOnApproximation, keeping
			// only its TF.
			GetNearestPointOnApproximation(pPoint, out lTf);
			return lTf;
		}

		private Vector3 ToSpace(Vector3 pPoint)
		{
			return m_Space == null ? pPoint : m_Space.TransformPoint(pPoint);
		}

		public void DrawGizmos(bool pSelected, Color pColor, int pSelectedIdx)
		{
			Gizmos.color = pColor;
			for (int i = 1; i < m_Points.Length; i++)
			{
				Gizmos.DrawLine(ToSpace(m_Points[i - 1]), ToSpace(m_Points[i]));
			}
			// Control points are drawn only with ShowControlPoints set; a pSelectedIdx of -1 marks
			// all of them, any other index marks just that one, and a selected spline gets the
			// larger radius.
			for (int i = 0; ShowControlPoints && i < m_ControlPoints.Length; i++)
			{
				if (pSelectedIdx == -1 || pSelectedIdx == i)
				{
					Gizmos.DrawWireSphere(ToSpace(m_ControlPoints[i]), pSelected ? 0.5f : 0.25f);
				}
			}
		}
	}
}
