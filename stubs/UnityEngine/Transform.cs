// Stand-in for UnityEngine.Transform: the hierarchy and the local and world position, rotation and
// scale, computed through the parents for real.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_Children = new List<Transform>();
		Transform m_Parent;
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// The scales are multiplied component by component with parent rotation ignored, so
			// under a rotated, non-uniformly scaled parent this differs from Unity, which takes
			// rotation into account.
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 lLocal = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return (object)m_Parent == null ? lLocal : m_Parent.localToWorldMatrix * lLocal;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return (object)m_Parent == null ? this : m_Parent.root; }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int pIndex)
		{
			return m_Children[pIndex];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_Children).GetEnumerator();
		}

		public void SetParent(Transform pParent)
		{
			SetParent(pParent, true);
		}

		public void SetParent(Transform pParent, bool pWorldPositionStays)
		{
			if ((object)pParent == (object)m_Parent)
			{
				return;
			}
			Vector3 lPosition = position;
			Quaternion lRotation = rotation;
			Vector3 lScale = lossyScale;
			bool lWasActive = gameObject.IsLive;
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = pParent;
			if ((object)pParent != null)
			{
				pParent.m_Children.Add(this);
			}
			if (pWorldPositionStays)
			{
				position = lPosition;
				rotation = lRotation;
				// Like lossyScale, this division ignores rotation, so with rotated, non-uniformly
				// scaled parents the kept world scale differs from what Unity produces.
				Vector3 lParentScale = (object)pParent == null ? Vector3.one : pParent.lossyScale;
				localScale = new Vector3(Divide(lScale.x, lParentScale.x), Divide(lScale.y, lParentScale.y), Divide(lScale.z, lParentScale.z));
			}
			bool lParentInScene = (object)pParent == null || pParent.gameObject.m_InScene;
			if (lWasActive && (!lParentInScene || !gameObject.activeInHierarchy))
			{
				EngineLoop.Deactivate(gameObject);
			}
			if (lParentInScene && !gameObject.m_InScene)
			{
				gameObject.AddToScene();
			}
			else if (!lParentInScene && gameObject.m_InScene)
			{
				gameObject.RemoveFromScene();
			}
			else if (!lWasActive && gameObject.IsLive)
			{
				EngineLoop.Activate(gameObject);
			}
		}

		static float Divide(float pA, float pB)
		{
			return pB == 0f ? pA : pA / pB;
		}

		public Vector3 TransformPoint(Vector3 pPoint)
		{
			Vector3 lLocal = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, pPoint);
			return (object)m_Parent == null ? lLocal : m_Parent.TransformPoint(lLocal);
		}

		public Vector3 TransformPoint(float pX, float pY, float pZ)
		{
			return TransformPoint(new Vector3(pX, pY, pZ));
		}

		public Vector3 InverseTransformPoint(Vector3 pPoint)
		{
			Vector3 lLocal = (object)m_Parent == null ? pPoint : m_Parent.InverseTransformPoint(pPoint);
			Vector3 lUnrotated = Quaternion.Inverse(m_LocalRotation) * (lLocal - m_LocalPosition);
			return new Vector3(Divide(lUnrotated.x, m_LocalScale.x), Divide(lUnrotated.y, m_LocalScale.y), Divide(lUnrotated.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 pDirection)
		{
			return rotation * pDirection;
		}

		public Vector3 InverseTransformDirection(Vector3 pDirection)
		{
			return Quaternion.Inverse(rotation) * pDirection;
		}

		public void Rotate(Vector3 pEulers, Space pRelativeTo = Space.Self)
		{
			Quaternion lRotation = Quaternion.Euler(pEulers);
			if (pRelativeTo == Space.Self)
			{
				localRotation = m_LocalRotation * lRotation;
			}
			else
			{
				rotation = lRotation * rotation;
			}
		}

		public void Rotate(float pX, float pY, float pZ, Space pRelativeTo = Space.Self)
		{
			Rotate(new Vector3(pX, pY, pZ), pRelativeTo);
		}

		public void Rotate(Vector3 pAxis, float pAngle, Space pRelativeTo = Space.Self)
		{
			if (pRelativeTo == Space.Self)
			{
				localRotation = m_LocalRotation * Quaternion.AngleAxis(pAngle, pAxis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(pAngle, pAxis) * rotation;
			}
		}

		public void LookAt(Vector3 pWorldPosition, Vector3 pWorldUp)
		{
			Vector3 lForward = pWorldPosition - position;
			if (lForward.sqrMagnitude > 1E-10f)
			{
				rotation = Quaternion.LookRotation(lForward, pWorldUp);
			}
		}

		public void LookAt(Vector3 pWorldPosition)
		{
			LookAt(pWorldPosition, Vector3.up);
		}

		public void LookAt(Transform pTarget)
		{
			LookAt(pTarget.position, Vector3.up);
		}

		public void LookAt(Transform pTarget, Vector3 pWorldUp)
		{
			LookAt(pTarget.position, pWorldUp);
		}

		/// <summary>Finds a child by name, or a descendant by a path of names separated by '/'; inactive ones too.</summary>
		public Transform Find(string pName)
		{
			Transform lNode = this;
			foreach (string lPart in pName.Split('/'))
			{
				Transform lFound = null;
				foreach (Transform lChild in lNode.m_Children)
				{
					if (lChild.name == lPart)
					{
						lFound = lChild;
						break;
					}
				}
				if ((object)lFound == null)
				{
					return null;
				}
				lNode = lFound;
			}
			return lNode;
		}

		public int GetSiblingIndex()
		{
			// A root transform always gives 0 in this stub, whereas Unity gives its place among
			// the scene's root objects.
			return (object)m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
		}

		public void SetSiblingIndex(int pIndex)
		{
			// A root transform is left where it is in this stub, whereas Unity reorders it among
			// the scene's root objects.
			if ((object)m_Parent == null)
			{
				return;
			}
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Mathf.Clamp(pIndex, 0, m_Parent.m_Children.Count), this);
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
