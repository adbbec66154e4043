// Stand-in for UnityEngine.Object: the base of every engine object. Keeps the name, destroys at the
// end of the frame (or at once), compares equal to null once destroyed, and clones GameObject trees.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId = 1;

		string m_Name = "";
		int m_InstanceId = s_NextInstanceId++;
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string pName)
		{
			m_Name = pName;
		}

		public int GetInstanceID()
		{
			return m_InstanceId;
		}

		public override bool Equals(object pOther)
		{
			return this == (pOther as Object) && (pOther == null || pOther is Object);
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object pObject)
		{
			return (object)pObject == null || pObject.m_Destroyed;
		}

		public static bool operator ==(Object pA, Object pB)
		{
			bool lANull = IsNull(pA);
			bool lBNull = IsNull(pB);
			if (lANull || lBNull)
			{
				return lANull && lBNull;
			}
			return ReferenceEquals(pA, pB);
		}

		public static bool operator !=(Object pA, Object pB)
		{
			return !(pA == pB);
		}

		public static implicit operator bool(Object pObject)
		{
			return !IsNull(pObject);
		}

		/// <summary>Destroys the object at the end of the frame (or after pDelay seconds of game time).</summary>
		public static void Destroy(Object pObject, float pDelay = 0f)
		{
			if (IsNull(pObject))
			{
				return;
			}
			EngineLoop.ScheduleDestroy(pObject, Time.time + pDelay);
		}

		/// <summary>
		/// pAllowDestroyingAssets is ignored, and nothing here tells assets apart from scene
		/// objects. Unity refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object pObject, bool pAllowDestroyingAssets = false)
		{
			if (IsNull(pObject))
			{
				return;
			}
			pObject.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object pObject)
		{
			GameObject lGameObject = pObject as GameObject;
			if ((object)lGameObject == null && pObject is Component)
			{
				lGameObject = ((Component)pObject).gameObject;
			}
			if ((object)lGameObject != null)
			{
				// A child object marks its root, so the whole tree is kept. Unity keeps only root
				// objects, or components on them, and warns when given a child.
				lGameObject.transform.root.gameObject.m_KeptOnLoad = true;
			}
		}

		public static T Instantiate<T>(T pOriginal) where T : Object
		{
			return (T)CloneObject(pOriginal, null, false, null);
		}

		public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object
		{
			return (T)CloneObject(pOriginal, pParent, false, null);
		}

		public static T Instantiate<T>(T pOriginal, Transform pParent, bool pWorldPositionStays) where T : Object
		{
			return (T)CloneObject(pOriginal, pParent, pWorldPositionStays, null);
		}

		public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation) where T : Object
		{
			return (T)CloneObject(pOriginal, null, true, new Pose(pPosition, pRotation));
		}

		public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation, Transform pParent) where T : Object
		{
			return (T)CloneObject(pOriginal, pParent, true, new Pose(pPosition, pRotation));
		}

		public static Object Instantiate(Object pOriginal)
		{
			return CloneObject(pOriginal, null, false, null);
		}

		public static Object Instantiate(Object pOriginal, Vector3 pPosition, Quaternion pRotation)
		{
			return CloneObject(pOriginal, null, true, new Pose(pPosition, pRotation));
		}

		static Object CloneObject(Object pOriginal, Transform pParent, bool pWorldPositionStays, Pose? pPose)
		{
			if (IsNull(pOriginal))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject lSource = pOriginal as GameObject;
			if ((object)lSource == null && pOriginal is Component)
			{
				lSource = ((Component)pOriginal).gameObject;
			}
			if ((object)lSource == null)
			{
				// MemberwiseClone copies every field, serialized or not, and leaves lists, arrays
				// and nested class instances shared with the original. Unity copies such an object
				// through serialization, so that data is duplicated.
				Object lCopy = (Object)pOriginal.MemberwiseClone();
				lCopy.m_InstanceId = s_NextInstanceId++;
				lCopy.m_Name = pOriginal.name + "(Clone)";
				return lCopy;
			}
			Dictionary<object, object> lMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject lClone = ObjectCloner.CloneTree(lSource, lMap);
			lClone.name = lSource.name + "(Clone)";
			Transform lTransform = lClone.transform;
			if (pPose.HasValue)
			{
				lTransform.SetParent(pParent, false);
				lTransform.position = pPose.Value.m_Position;
				lTransform.rotation = pPose.Value.m_Rotation;
			}
			else if ((object)pParent != null)
			{
				lTransform.SetParent(pParent, pWorldPositionStays);
			}
			lClone.AddToScene();
			if (pOriginal is Component)
			{
				return (Object)lMap[pOriginal];
			}
			return lClone;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type pType)
		{
			foreach (Object lObject in EngineLoop.FindAll(pType, false))
			{
				return lObject;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> lList = new List<T>();
			foreach (Object lObject in EngineLoop.FindAll(typeof(T), false))
			{
				lList.Add((T)lObject);
			}
			return lList.ToArray();
		}

		struct Pose
		{
			public Vector3 m_Position;
			public Quaternion m_Rotation;

			public Pose(Vector3 pPosition, Quaternion pRotation)
			{
				m_Position = pPosition;
				m_Rotation = pRotation;
			}
		}
	}
}
