// Stand-in for the engine's physics types, plainly: colliders keep their shape (box, sphere,
// capsule; a mesh collider is its mesh's box); the fixed step sends OnTriggerEnter/Stay/Exit and
// OnCollisionEnter to overlapping pairs where one side has a Rigidbody; the ray and sweep queries
// test the active colliders. Bodies are not moved by forces.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Collider collider
		{
			get { return m_Collider; }
		}

		public Transform transform
		{
			// This is always the collider's transform. Unity gives the attached Rigidbody's
			// transform when the collider has one.
			get { return (object)m_Collider == null ? null : m_Collider.transform; }
		}

		public float distance { get; set; }

		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		/// <summary>The index of a built-in layer by name; -1 for any other name (the project's own layers are not known here).</summary>
		public static int NameToLayer(string pLayerName)
		{
			return string.IsNullOrEmpty(pLayerName) ? -1 : System.Array.IndexOf(s_Names, pLayerName);
		}
	}

	/// <summary>What OnCollisionEnter is given: the other collider and its object.</summary>
	public class Collision
	{
		internal Collision(Collider pOther)
		{
			collider = pOther;
		}

		public Collider collider { get; private set; }

		/// <summary>
		/// gameObject and transform give the other collider's own object. Unity gives those of the
		/// other collider's Rigidbody when it has one.
		/// </summary>
		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		/// <summary>
		/// Reads and writes the transform at once. In Unity, a set position reaches the Transform
		/// only after the next physics step.
		/// </summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>
		/// Moves the transform at once. Unity applies MovePosition during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 pPosition)
		{
			transform.position = pPosition;
		}
	}

	/// <summary>A collider's shape in world space: a box (centre, axes, half sizes), or a capsule (segment and radius; a sphere has a zero-length segment).</summary>
	internal struct Shape
	{
		public bool m_IsBox;
		public Vector3 m_Center;
		public Quaternion m_Rotation;
		public Vector3 m_HalfSize;
		public Vector3 m_A;
		public Vector3 m_B;
		public float m_Radius;

		public Vector3 ClosestPoint(Vector3 pPoint)
		{
			if (m_IsBox)
			{
				Vector3 lLocal = Quaternion.Inverse(m_Rotation) * (pPoint - m_Center);
				lLocal = new Vector3(Mathf.Clamp(lLocal.x, -m_HalfSize.x, m_HalfSize.x), Mathf.Clamp(lLocal.y, -m_HalfSize.y, m_HalfSize.y), Mathf.Clamp(lLocal.z, -m_HalfSize.z, m_HalfSize.z));
				return m_Center + m_Rotation * lLocal;
			}
			Vector3 lOnSegment = Physics.ClosestOnSegment(m_A, m_B, pPoint);
			Vector3 lOffset = pPoint - lOnSegment;
			return lOffset.magnitude <= m_Radius ? pPoint : lOnSegment + lOffset.normalized * m_Radius;
		}

		/// <summary>The world box that holds the shape.</summary>
		public Bounds Bounds()
		{
			if (!m_IsBox)
			{
				Bounds lCapsule = new Bounds(m_A, Vector3.one * m_Radius * 2f);
				lCapsule.Encapsulate(new Bounds(m_B, Vector3.one * m_Radius * 2f));
				return lCapsule;
			}
			Bounds lBounds = new Bounds(m_Center, Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 lCorner = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
				lBounds.Encapsulate(m_Center + m_Rotation * Vector3.Scale(lCorner, m_HalfSize));
			}
			return lBounds;
		}

		public Shape Inflated(float pRadius)
		{
			Shape lShape = this;
			lShape.m_HalfSize += new Vector3(pRadius, pRadius, pRadius);
			lShape.m_Radius += pRadius;
			return lShape;
		}

		/// <summary>Where a ray from pOrigin along the unit pDirection first meets the shape (from outside), within pMax.</summary>
		public bool Raycast(Vector3 pOrigin, Vector3 pDirection, float pMax, out float pDistance, out Vector3 pNormal)
		{
			return m_IsBox ? RayBox(pOrigin, pDirection, pMax, out pDistance, out pNormal) : RayCapsule(pOrigin, pDirection, pMax, out pDistance, out pNormal);
		}

		bool RayBox(Vector3 pOrigin, Vector3 pDirection, float pMax, out float pDistance, out Vector3 pNormal)
		{
			Quaternion lInverse = Quaternion.Inverse(m_Rotation);
			Vector3 lOrigin = lInverse * (pOrigin - m_Center);
			Vector3 lDirection = lInverse * pDirection;
			float lEnter = float.NegativeInfinity;
			float lExit = float.PositiveInfinity;
			int lAxis = -1;
			float lSign = 0f;
			pDistance = 0f;
			pNormal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(lDirection[i]) < 1E-8f)
				{
					if (lOrigin[i] < -m_HalfSize[i] || lOrigin[i] > m_HalfSize[i])
					{
						return false;
					}
					continue;
				}
				float lT1 = (-m_HalfSize[i] - lOrigin[i]) / lDirection[i];
				float lT2 = (m_HalfSize[i] - lOrigin[i]) / lDirection[i];
				float lNear = Mathf.Min(lT1, lT2);
				if (lNear > lEnter)
				{
					lEnter = lNear;
					lAxis = i;
					lSign = lDirection[i] > 0f ? -1f : 1f;
				}
				lExit = Mathf.Min(lExit, Mathf.Max(lT1, lT2));
			}
			if (lAxis < 0 || lEnter > lExit || lEnter < 0f || lEnter > pMax)
			{
				return false;
			}
			Vector3 lNormal = Vector3.zero;
			lNormal[lAxis] = lSign;
			pDistance = lEnter;
			pNormal = m_Rotation * lNormal;
			return true;
		}

		bool RayCapsule(Vector3 pOrigin, Vector3 pDirection, float pMax, out float pDistance, out Vector3 pNormal)
		{
			float lBest = float.PositiveInfinity;
			Vector3 lAxis = m_B - m_A;
			float lLength = lAxis.magnitude;
			if (lLength > 1E-6f)
			{
				Vector3 lUnit = lAxis / lLength;
				Vector3 lOffset = pOrigin - m_A;
				Vector3 lDirectionPerp = pDirection - lUnit * Vector3.Dot(pDirection, lUnit);
				Vector3 lOffsetPerp = lOffset - lUnit * Vector3.Dot(lOffset, lUnit);
				float lA = Vector3.Dot(lDirectionPerp, lDirectionPerp);
				float lB = 2f * Vector3.Dot(lDirectionPerp, lOffsetPerp);
				float lC = Vector3.Dot(lOffsetPerp, lOffsetPerp) - m_Radius * m_Radius;
				float lDisc = lB * lB - 4f * lA * lC;
				if (lA > 1E-10f && lDisc >= 0f)
				{
					float lT = (-lB - Mathf.Sqrt(lDisc)) / (2f * lA);
					float lAlong = Vector3.Dot(lOffset + pDirection * lT, lUnit);
					if (lT >= 0f && lAlong >= 0f && lAlong <= lLength)
					{
						lBest = lT;
					}
				}
			}
			float lCap;
			if (RaySphere(pOrigin, pDirection, m_A, out lCap))
			{
				lBest = Mathf.Min(lBest, lCap);
			}
			if (RaySphere(pOrigin, pDirection, m_B, out lCap))
			{
				lBest = Mathf.Min(lBest, lCap);
			}
			pDistance = lBest;
			pNormal = Vector3.zero;
			if (lBest > pMax || float.IsInfinity(lBest))
			{
				return false;
			}
			Vector3 lPoint = pOrigin + pDirection * lBest;
			pNormal = (lPoint - Physics.ClosestOnSegment(m_A, m_B, lPoint)).normalized;
			return true;
		}

		bool RaySphere(Vector3 pOrigin, Vector3 pDirection, Vector3 pCenter, out float pDistance)
		{
			Vector3 lOffset = pOrigin - pCenter;
			float lB = Vector3.Dot(lOffset, pDirection);
			float lC = Vector3.Dot(lOffset, lOffset) - m_Radius * m_Radius;
			float lDisc = lB * lB - lC;
			pDistance = -lB - Mathf.Sqrt(Mathf.Max(lDisc, 0f));
			return lDisc >= 0f && pDistance >= 0f;
		}
	}

	public class Collider : Component
	{
		internal Collider()
		{
			Physics.s_Colliders.Add(this);
		}

		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		internal bool IsLive
		{
			get { return !m_Destroyed && enabled && gameObject.IsLive; }
		}

		internal virtual Shape WorldShape()
		{
			return new Shape { m_IsBox = true, m_Center = transform.position, m_Rotation = transform.rotation };
		}

		/// <summary>The world box that holds the collider.</summary>
		public Bounds bounds
		{
			// Computed even for a disabled collider or an inactive object. Unity returns an empty
			// box in those cases.
			get { return WorldShape().Bounds(); }
		}

		public Vector3 ClosestPoint(Vector3 pPosition)
		{
			return WorldShape().ClosestPoint(pPosition);
		}

		public bool Raycast(Ray pRay, out RaycastHit pHitInfo, float pMaxDistance)
		{
			return Physics.Cast(this, WorldShape(), pRay.origin, pRay.direction, pMaxDistance, out pHitInfo);
		}

		internal static Vector3 Abs(Vector3 pValue)
		{
			return new Vector3(Mathf.Abs(pValue.x), Mathf.Abs(pValue.y), Mathf.Abs(pValue.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape WorldShape()
		{
			return new Shape { m_IsBox = true, m_Center = transform.TransformPoint(center), m_Rotation = transform.rotation, m_HalfSize = Vector3.Scale(Abs(transform.lossyScale), size) * 0.5f };
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		internal override Shape WorldShape()
		{
			Vector3 lScale = Abs(transform.lossyScale);
			Vector3 lCenter = transform.TransformPoint(center);
			return new Shape { m_A = lCenter, m_B = lCenter, m_Center = lCenter, m_Rotation = transform.rotation, m_Radius = radius * Mathf.Max(lScale.x, Mathf.Max(lScale.y, lScale.z)) };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		public float height { get; set; } = 2f;

		/// <summary>The axis the capsule lies along: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;

		internal override Shape WorldShape()
		{
			Vector3 lScale = Abs(transform.lossyScale);
			Vector3 lAxis = Vector3.zero;
			lAxis[direction] = 1f;
			float lAxisScale = lScale[direction];
			float lRadiusScale = Mathf.Max(lScale[(direction + 1) % 3], lScale[(direction + 2) % 3]);
			float lRadius = radius * lRadiusScale;
			float lHalf = Mathf.Max(height * lAxisScale * 0.5f - lRadius, 0f);
			Vector3 lCenter = transform.TransformPoint(center);
			Vector3 lWorldAxis = transform.rotation * lAxis;
			return new Shape { m_A = lCenter - lWorldAxis * lHalf, m_B = lCenter + lWorldAxis * lHalf, m_Center = lCenter, m_Rotation = transform.rotation, m_Radius = lRadius };
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Shape WorldShape()
		{
			// Without a mesh, the shape is a zero-size box at the object's origin, which rays,
			// sweeps and contacts can still meet. In Unity, a mesh collider with no mesh collides
			// with nothing.
			Bounds lLocal = (object)sharedMesh == null ? new Bounds() : sharedMesh.bounds;
			return new Shape { m_IsBox = true, m_Center = transform.TransformPoint(lLocal.center), m_Rotation = transform.rotation, m_HalfSize = Vector3.Scale(Abs(transform.lossyScale), lLocal.extents) };
		}
	}

	/// <summary>
	/// No shape and no members: 2D colliders take part in no query or contact here, unlike in
	/// Unity's Physics2D.
	/// </summary>
	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static readonly Dictionary<(Collider, Collider), bool> s_Contacts = new Dictionary<(Collider, Collider), bool>();

		/// <summary>Every collider made, scene or prefab; destroyed ones are dropped as the queries meet them.</summary>
		internal static readonly List<Collider> s_Colliders = new List<Collider>();

		internal static Vector3 ClosestOnSegment(Vector3 pA, Vector3 pB, Vector3 pPoint)
		{
			Vector3 lAxis = pB - pA;
			float lSqr = lAxis.sqrMagnitude;
			if (lSqr < 1E-12f)
			{
				return pA;
			}
			return pA + lAxis * Mathf.Clamp01(Vector3.Dot(pPoint - pA, lAxis) / lSqr);
		}

		static List<Collider> LiveColliders(int pLayerMask)
		{
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			List<Collider> lList = new List<Collider>();
			foreach (Collider lCollider in s_Colliders)
			{
				if (lCollider.IsLive && (pLayerMask & (1 << lCollider.gameObject.layer)) != 0)
				{
					lList.Add(lCollider);
				}
			}
			return lList;
		}

		internal static bool Cast(Collider pCollider, Shape pShape, Vector3 pOrigin, Vector3 pDirection, float pMaxDistance, out RaycastHit pHit)
		{
			pHit = new RaycastHit();
			Vector3 lDirection = pDirection.normalized;
			float lDistance;
			Vector3 lNormal;
			if (!pShape.Raycast(pOrigin, lDirection, pMaxDistance, out lDistance, out lNormal))
			{
				return false;
			}
			pHit.m_Collider = pCollider;
			pHit.distance = lDistance;
			pHit.normal = lNormal;
			pHit.point = pOrigin + lDirection * lDistance;
			return true;
		}

		/// <summary>The hits of a sphere swept from pOrigin; a collider that the sphere already touches gives a hit at distance 0 when pStartHits is set.</summary>
		static List<RaycastHit> Sweep(Vector3[] pOrigins, float pRadius, Vector3 pDirection, float pMaxDistance, int pLayerMask, bool pStartHits)
		{
			List<RaycastHit> lHits = new List<RaycastHit>();
			Vector3 lDirection = pDirection.normalized;
			foreach (Collider lCollider in LiveColliders(pLayerMask))
			{
				Shape lShape = lCollider.WorldShape();
				bool lOverlapping = false;
				RaycastHit lBest = new RaycastHit();
				lBest.distance = float.PositiveInfinity;
				foreach (Vector3 lOrigin in pOrigins)
				{
					if ((lShape.ClosestPoint(lOrigin) - lOrigin).magnitude <= pRadius)
					{
						lOverlapping = true;
						break;
					}
					RaycastHit lHit;
					// The box is grown by the radius on every side, corners included. A sphere
					// passing near a box edge or corner can therefore report a hit, or an earlier
					// one, where Unity's exact sweep would miss or hit later.
					if (Cast(lCollider, lShape.Inflated(pRadius), lOrigin, lDirection, pMaxDistance, out lHit) && lHit.distance < lBest.distance)
					{
						lHit.point -= lHit.normal * pRadius;
						lBest = lHit;
					}
				}
				if (lOverlapping)
				{
					if (pStartHits)
					{
						RaycastHit lHit = new RaycastHit();
						lHit.m_Collider = lCollider;
						lHit.normal = -lDirection;
						lHits.Add(lHit);
					}
				}
				else if (!float.IsInfinity(lBest.distance))
				{
					lHits.Add(lBest);
				}
			}
			return lHits;
		}

		static bool Nearest(List<RaycastHit> pHits, out RaycastHit pHit)
		{
			pHit = new RaycastHit();
			bool lFound = false;
			foreach (RaycastHit lHit in pHits)
			{
				if (!lFound || lHit.distance < pHit.distance)
				{
					pHit = lHit;
					lFound = true;
				}
			}
			return lFound;
		}

		/// <summary>
		/// Triggers are always hit. Unity lets Physics.queriesHitTriggers or a
		/// QueryTriggerInteraction argument leave them out.
		/// </summary>
		public static bool Raycast(Vector3 pOrigin, Vector3 pDirection, out RaycastHit pHitInfo, float pMaxDistance = float.PositiveInfinity, int pLayerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> lHits = new List<RaycastHit>();
			foreach (Collider lCollider in LiveColliders(pLayerMask))
			{
				RaycastHit lHit;
				if (Cast(lCollider, lCollider.WorldShape(), pOrigin, pDirection, pMaxDistance, out lHit))
				{
					lHits.Add(lHit);
				}
			}
			return Nearest(lHits, out pHitInfo);
		}

		public static bool Raycast(Vector3 pOrigin, Vector3 pDirection, float pMaxDistance = float.PositiveInfinity, int pLayerMask = DefaultRaycastLayers)
		{
			RaycastHit lHit;
			return Raycast(pOrigin, pDirection, out lHit, pMaxDistance, pLayerMask);
		}

		public static bool SphereCast(Vector3 pOrigin, float pRadius, Vector3 pDirection, out RaycastHit pHitInfo, float pMaxDistance = float.PositiveInfinity, int pLayerMask = DefaultRaycastLayers)
		{
			return Nearest(Sweep(new Vector3[] { pOrigin }, pRadius, pDirection, pMaxDistance, pLayerMask, false), out pHitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 pOrigin, float pRadius, Vector3 pDirection, float pMaxDistance = float.PositiveInfinity, int pLayerMask = DefaultRaycastLayers)
		{
			return Sweep(new Vector3[] { pOrigin }, pRadius, pDirection, pMaxDistance, pLayerMask, true).ToArray();
		}

		/// <summary>A capsule (between pPoint1 and pPoint2) swept along pDirection, taken as spheres along its axis.</summary>
		public static RaycastHit[] CapsuleCastAll(Vector3 pPoint1, Vector3 pPoint2, float pRadius, Vector3 pDirection, float pMaxDistance = float.PositiveInfinity, int pLayerMask = DefaultRaycastLayers)
		{
			int lSteps = Mathf.Max(1, Mathf.CeilToInt((pPoint2 - pPoint1).magnitude / Mathf.Max(pRadius, 0.01f)));
			Vector3[] lOrigins = new Vector3[lSteps + 1];
			for (int i = 0; i <= lSteps; i++)
			{
				lOrigins[i] = Vector3.Lerp(pPoint1, pPoint2, (float)i / lSteps);
			}
			return Sweep(lOrigins, pRadius, pDirection, pMaxDistance, pLayerMask, true).ToArray();
		}

		static bool Overlaps(Shape pA, Shape pB)
		{
			if (!pA.m_IsBox || !pB.m_IsBox)
			{
				Shape lRound = pA.m_IsBox ? pB : pA;
				Shape lOther = pA.m_IsBox ? pA : pB;
				// Round shapes are tested as spheres spaced at most one radius apart. Between two
				// samples the covered surface dips to about 0.87 of the radius, so a graze there
				// goes unseen, where Unity tests the exact shapes.
				int lSteps = Mathf.Max(1, Mathf.CeilToInt((lRound.m_B - lRound.m_A).magnitude / Mathf.Max(lRound.m_Radius, 0.01f)));
				for (int i = 0; i <= lSteps; i++)
				{
					Vector3 lPoint = Vector3.Lerp(lRound.m_A, lRound.m_B, (float)i / lSteps);
					Vector3 lClosest = lOther.ClosestPoint(lPoint);
					if (!lOther.m_IsBox)
					{
						lClosest = ClosestOnSegment(lOther.m_A, lOther.m_B, lPoint);
						if ((lClosest - lPoint).magnitude <= lRound.m_Radius + lOther.m_Radius)
						{
							return true;
						}
						continue;
					}
					if ((lClosest - lPoint).magnitude <= lRound.m_Radius)
					{
						return true;
					}
				}
				return false;
			}
			Vector3[] lAxes = new Vector3[15];
			for (int i = 0; i < 3; i++)
			{
				Vector3 lUnit = Vector3.zero;
				lUnit[i] = 1f;
				lAxes[i] = pA.m_Rotation * lUnit;
				lAxes[i + 3] = pB.m_Rotation * lUnit;
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					lAxes[6 + i * 3 + j] = Vector3.Cross(lAxes[i], lAxes[3 + j]);
				}
			}
			Vector3 lBetween = pB.m_Center - pA.m_Center;
			foreach (Vector3 lAxis in lAxes)
			{
				if (lAxis.sqrMagnitude < 1E-8f)
				{
					continue;
				}
				float lSpan = Mathf.Abs(Vector3.Dot(lBetween, lAxis));
				if (lSpan > Project(pA, lAxis, lAxes, 0) + Project(pB, lAxis, lAxes, 3))
				{
					return false;
				}
			}
			return true;
		}

		static float Project(Shape pBox, Vector3 pAxis, Vector3[] pAxes, int pFirst)
		{
			return pBox.m_HalfSize.x * Mathf.Abs(Vector3.Dot(pAxes[pFirst], pAxis)) + pBox.m_HalfSize.y * Mathf.Abs(Vector3.Dot(pAxes[pFirst + 1], pAxis)) + pBox.m_HalfSize.z * Mathf.Abs(Vector3.Dot(pAxes[pFirst + 2], pAxis));
		}

		/// <summary>
		/// The fixed step's contacts: each live collider with a Rigidbody against every other live
		/// collider. A pair with a trigger gets OnTriggerEnter, then Stay each step, then Exit; a
		/// solid pair with a Rigidbody that is not kinematic gets OnCollisionEnter once.
		/// </summary>
		internal static void Simulate()
		{
			// Every layer meets every other here. Unity also skips pairs whose layers are set to
			// ignore each other in the layer collision matrix.
			List<Collider> lAll = LiveColliders(~0);
			int lCount = lAll.Count;
			Shape[] lShapes = new Shape[lCount];
			Bounds[] lBoxes = new Bounds[lCount];
			Rigidbody[] lBodies = new Rigidbody[lCount];
			for (int i = 0; i < lCount; i++)
			{
				lShapes[i] = lAll[i].WorldShape();
				lBoxes[i] = lShapes[i].Bounds();
				lBodies[i] = lAll[i].attachedRigidbody;
			}
			Dictionary<(Collider, Collider), bool> lNow = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < lCount; i++)
			{
				Rigidbody lBody = lBodies[i];
				if ((object)lBody == null)
				{
					continue;
				}
				Collider lBodyCollider = lAll[i];
				for (int j = 0; j < lCount; j++)
				{
					Collider lOther = lAll[j];
					if (i == j || (object)lBodies[j] == lBody || !lBoxes[i].Intersects(lBoxes[j]))
					{
						continue;
					}
					(Collider, Collider) lPair = lBodyCollider.GetInstanceID() < lOther.GetInstanceID() ? (lBodyCollider, lOther) : (lOther, lBodyCollider);
					if (lNow.ContainsKey(lPair) || !Overlaps(lShapes[i], lShapes[j]))
					{
						continue;
					}
					bool lTrigger = lBodyCollider.isTrigger || lOther.isTrigger;
					Rigidbody lOtherBody = lBodies[j];
					if (!lTrigger && lBody.isKinematic && ((object)lOtherBody == null || lOtherBody.isKinematic))
					{
						continue;
					}
					lNow[lPair] = lTrigger;
				}
			}
			foreach (KeyValuePair<(Collider, Collider), bool> lPair in lNow)
			{
				bool lWasTouching = s_Contacts.ContainsKey(lPair.Key);
				if (lPair.Value)
				{
					SendPair(lPair.Key, lWasTouching ? "OnTriggerStay" : "OnTriggerEnter", false);
				}
				else if (!lWasTouching)
				{
					// Solid pairs never get OnCollisionStay or OnCollisionExit here. Unity sends
					// those while the colliders keep touching and when they part.
					SendPair(lPair.Key, "OnCollisionEnter", true);
				}
			}
			foreach (KeyValuePair<(Collider, Collider), bool> lPair in s_Contacts)
			{
				if (lPair.Value && !lNow.ContainsKey(lPair.Key) && lPair.Key.Item1.IsLive && lPair.Key.Item2.IsLive)
				{
					SendPair(lPair.Key, "OnTriggerExit", false);
				}
			}
			s_Contacts.Clear();
			foreach (KeyValuePair<(Collider, Collider), bool> lPair in lNow)
			{
				s_Contacts[lPair.Key] = lPair.Value;
			}
		}

		static void SendPair((Collider, Collider) pPair, string pMessage, bool pCollision)
		{
			Send(pPair.Item1, pPair.Item2, pMessage, pCollision);
			Send(pPair.Item2, pPair.Item1, pMessage, pCollision);
		}

		/// <summary>The message goes to the collider's object and, when its Rigidbody sits on a parent, to that object too.</summary>
		static void Send(Collider pTo, Collider pOther, string pMessage, bool pCollision)
		{
			if (!pTo.IsLive)
			{
				return;
			}
			object lValue = pCollision ? (object)new Collision(pOther) : pOther;
			pTo.gameObject.SendMessage(pMessage, lValue, SendMessageOptions.DontRequireReceiver);
			Rigidbody lBody = pTo.attachedRigidbody;
			if ((object)lBody != null && (object)lBody.gameObject != pTo.gameObject)
			{
				lBody.gameObject.SendMessage(pMessage, lValue, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset()
		{
			s_Contacts.Clear();
			s_Colliders.Clear();
		}
	}
}
