// Stand-in for the engine's geometry types: Rect, Bounds, Ray and Plane, computed for real.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float pX, float pY, float pWidth, float pHeight)
		{
			x = pX;
			y = pY;
			width = pWidth;
			height = pHeight;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains(Vector2 pPoint)
		{
			return pPoint.x >= xMin && pPoint.x < xMax && pPoint.y >= yMin && pPoint.y < yMax;
		}
	}

	/// <summary>An axis-aligned box given by its centre and half-size.</summary>
	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 pCenter, Vector3 pSize)
		{
			m_Center = pCenter;
			m_Extents = pSize * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 pMin, Vector3 pMax)
		{
			m_Extents = (pMax - pMin) * 0.5f;
			m_Center = pMin + m_Extents;
		}

		public void Encapsulate(Vector3 pPoint)
		{
			SetMinMax(Vector3.Min(min, pPoint), Vector3.Max(max, pPoint));
		}

		public void Encapsulate(Bounds pBounds)
		{
			Encapsulate(pBounds.min);
			Encapsulate(pBounds.max);
		}

		public bool Contains(Vector3 pPoint)
		{
			Vector3 lMin = min;
			Vector3 lMax = max;
			return pPoint.x >= lMin.x && pPoint.x <= lMax.x && pPoint.y >= lMin.y && pPoint.y <= lMax.y && pPoint.z >= lMin.z && pPoint.z <= lMax.z;
		}

		public bool Intersects(Bounds pOther)
		{
			Vector3 lMin = min;
			Vector3 lMax = max;
			Vector3 lOtherMin = pOther.min;
			Vector3 lOtherMax = pOther.max;
			return lMin.x <= lOtherMax.x && lMax.x >= lOtherMin.x && lMin.y <= lOtherMax.y && lMax.y >= lOtherMin.y && lMin.z <= lOtherMax.z && lMax.z >= lOtherMin.z;
		}

		public override string ToString()
		{
			return "Center: " + m_Center + ", Extents: " + m_Extents;
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 pOrigin, Vector3 pDirection)
		{
			m_Origin = pOrigin;
			m_Direction = pDirection.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}
	}

	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 pNormal, Vector3 pPoint)
		{
			m_Normal = pNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, pPoint);
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}

		public float distance
		{
			get { return m_Distance; }
		}

		public float GetDistanceToPoint(Vector3 pPoint)
		{
			return Vector3.Dot(m_Normal, pPoint) + m_Distance;
		}

		public bool GetSide(Vector3 pPoint)
		{
			return GetDistanceToPoint(pPoint) > 0f;
		}

		public bool Raycast(Ray pRay, out float pEnter)
		{
			float lAlong = Vector3.Dot(pRay.direction, m_Normal);
			float lDistance = -Vector3.Dot(pRay.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(lAlong, 0f))
			{
				pEnter = 0f;
				return false;
			}
			pEnter = lDistance / lAlong;
			return pEnter > 0f;
		}
	}
}
