// Stand-in for UnityEngine.GameObject: a named node with a Transform and components, active or not,
// kept in the stand-in's scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_InScene;
		internal bool m_KeptOnLoad;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string pName) : this(pName, true)
		{
		}

		public GameObject(string pName, params Type[] pComponents) : this(pName, true)
		{
			foreach (Type lType in pComponents)
			{
				AddComponent(lType);
			}
		}

		internal GameObject(string pName, bool pAddToScene)
		{
			name = pName;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (pAddToScene)
			{
				AddToScene();
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted in this stub, while Unity throws when the tag is not defined
			// in the project's tag list.
			set { m_Tag = value; }
		}

		public bool activeSelf
		{
			get { return m_Active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_Active || m_Destroyed)
				{
					return false;
				}
				Transform lParent = m_Transform.parent;
				return (object)lParent == null || lParent.gameObject.activeInHierarchy;
			}
		}

		/// <summary>Active in the hierarchy and in the scene (not a prefab): such an object gets the engine's messages.</summary>
		internal bool IsLive
		{
			get { return m_InScene && activeInHierarchy; }
		}

		/// <summary>Puts an object that was built outside the scene (a clone) into it, running Awake and OnEnable.</summary>
		internal void AddToScene()
		{
			if (m_InScene)
			{
				return;
			}
			RegisterTree();
			EngineLoop.Activate(this);
		}

		void RegisterTree()
		{
			m_InScene = true;
			EngineLoop.Register(this);
			foreach (Transform lChild in m_Transform.m_Children)
			{
				lChild.gameObject.RegisterTree();
			}
		}

		/// <summary>Takes an object put under a prefab out of the scene (it has had OnDisable already).</summary>
		internal void RemoveFromScene()
		{
			m_InScene = false;
			EngineLoop.Unregister(this);
			foreach (Transform lChild in m_Transform.m_Children)
			{
				lChild.gameObject.RemoveFromScene();
			}
		}

		internal void Attach(Component pComponent)
		{
			pComponent.m_GameObject = this;
			m_Components.Add(pComponent);
		}

		public void SetActive(bool value)
		{
			if (m_Active == value)
			{
				return;
			}
			bool lWasActive = IsLive;
			m_Active = value;
			if (!lWasActive && IsLive)
			{
				EngineLoop.Activate(this);
			}
			else if (lWasActive && !IsLive)
			{
				EngineLoop.Deactivate(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type pType)
		{
			foreach (RequireComponent lRequire in pType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type lNeeded in new Type[] { lRequire.m_Type0, lRequire.m_Type1, lRequire.m_Type2 })
				{
					if (lNeeded != null && (object)GetComponent(lNeeded) == null)
					{
						AddComponent(lNeeded);
					}
				}
			}
			Component lComponent = (Component)Activator.CreateInstance(pType, true);
			Attach(lComponent);
			if (IsLive)
			{
				EngineLoop.Wake(lComponent);
			}
			return lComponent;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type pType)
		{
			foreach (Component lComponent in m_Components)
			{
				if (!lComponent.m_Destroyed && pType.IsInstanceOfType(lComponent))
				{
					return lComponent;
				}
			}
			return null;
		}

		public Component GetComponent(string pType)
		{
			foreach (Component lComponent in m_Components)
			{
				if (!lComponent.m_Destroyed && lComponent.GetType().Name == pType)
				{
					return lComponent;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> lList = new List<T>();
			CollectComponents(typeof(T), lList);
			return lList.ToArray();
		}

		public void GetComponents<T>(List<T> pResults)
		{
			pResults.Clear();
			CollectComponents(typeof(T), pResults);
		}

		public Component[] GetComponents(Type pType)
		{
			List<Component> lList = new List<Component>();
			CollectComponents(pType, lList);
			return lList.ToArray();
		}

		internal void CollectComponents<T>(Type pType, List<T> pResults)
		{
			foreach (Component lComponent in m_Components)
			{
				if (!lComponent.m_Destroyed && pType.IsInstanceOfType(lComponent))
				{
					pResults.Add((T)(object)lComponent);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool pIncludeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), pIncludeInactive);
		}

		public Component GetComponentInChildren(Type pType, bool pIncludeInactive = false)
		{
			List<Component> lList = new List<Component>();
			CollectInChildren(pType, pIncludeInactive, lList, true);
			return lList.Count > 0 ? lList[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool pIncludeInactive)
		{
			List<T> lList = new List<T>();
			CollectInChildren(typeof(T), pIncludeInactive, lList, false);
			return lList.ToArray();
		}

		public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults)
		{
			pResults.Clear();
			CollectInChildren(typeof(T), pIncludeInactive, pResults, false);
		}

		public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive = false)
		{
			List<Component> lList = new List<Component>();
			CollectInChildren(pType, pIncludeInactive, lList, false);
			return lList.ToArray();
		}

		internal void CollectInChildren<T>(Type pType, bool pIncludeInactive, List<T> pResults, bool pFirstOnly)
		{
			if (!pIncludeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectComponents(pType, pResults);
			foreach (Transform lChild in m_Transform.m_Children)
			{
				if (pFirstOnly && pResults.Count > 0)
				{
					return;
				}
				lChild.gameObject.CollectInChildren(pType, pIncludeInactive, pResults, pFirstOnly);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform lNode = m_Transform; (object)lNode != null; lNode = lNode.parent)
			{
				if (lNode.gameObject.activeInHierarchy)
				{
					Component lFound = lNode.gameObject.GetComponent(typeof(T));
					if ((object)lFound != null)
					{
						return (T)(object)lFound;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool pIncludeInactive = false)
		{
			List<T> lList = new List<T>();
			for (Transform lNode = m_Transform; (object)lNode != null; lNode = lNode.parent)
			{
				if (pIncludeInactive || lNode.gameObject.activeInHierarchy)
				{
					lNode.gameObject.CollectComponents(typeof(T), lList);
				}
			}
			return lList.ToArray();
		}

		public void SendMessage(string pMethodName)
		{
			SendMessage(pMethodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string pMethodName, object pValue)
		{
			SendMessage(pMethodName, pValue, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string pMethodName, SendMessageOptions pOptions)
		{
			SendMessage(pMethodName, null, pOptions);
		}

		public void SendMessage(string pMethodName, object pValue, SendMessageOptions pOptions)
		{
			bool lReceived = false;
			foreach (Component lComponent in m_Components.ToArray())
			{
				if (lComponent is MonoBehaviour && !lComponent.m_Destroyed)
				{
					lReceived |= Messages.Send(lComponent, pMethodName, pValue);
				}
			}
			if (!lReceived && pOptions == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + pMethodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string pMethodName)
		{
			BroadcastMessage(pMethodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string pMethodName, SendMessageOptions pOptions)
		{
			BroadcastMessage(pMethodName, null, pOptions);
		}

		public void BroadcastMessage(string pMethodName, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
		{
			// The pOptions argument is ignored, and every object is sent DontRequireReceiver, so
			// no error is logged when nothing in the hierarchy receives the message; in Unity,
			// RequireReceiver, the default, reports a missing receiver.
			SendMessage(pMethodName, pValue, SendMessageOptions.DontRequireReceiver);
			foreach (Transform lChild in m_Transform.m_Children.ToArray())
			{
				if (lChild.gameObject.activeInHierarchy)
				{
					lChild.gameObject.BroadcastMessage(pMethodName, pValue, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
		public static GameObject Find(string pName)
		{
			string[] lParts = pName.TrimStart('/').Split('/');
			foreach (GameObject lObject in EngineLoop.SceneObjects())
			{
				if ((object)lObject.transform.parent != null && pName.StartsWith("/"))
				{
					continue;
				}
				if (lObject.name == lParts[lParts.Length - 1] && lObject.activeInHierarchy && MatchesPath(lObject.transform, lParts))
				{
					return lObject;
				}
			}
			return null;
		}

		static bool MatchesPath(Transform pTransform, string[] pParts)
		{
			Transform lNode = pTransform;
			for (int i = pParts.Length - 1; i >= 0; i--)
			{
				if ((object)lNode == null || lNode.name != pParts[i])
				{
					return false;
				}
				lNode = lNode.parent;
			}
			return true;
		}

		public static GameObject FindGameObjectWithTag(string pTag)
		{
			GameObject[] lFound = FindGameObjectsWithTag(pTag);
			return lFound.Length > 0 ? lFound[0] : null;
		}

		/// <summary>
		/// An unknown tag just finds nothing in this stub, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string pTag)
		{
			List<GameObject> lList = new List<GameObject>();
			foreach (GameObject lObject in EngineLoop.SceneObjects())
			{
				if (lObject.m_Tag == pTag && lObject.activeInHierarchy)
				{
					lList.Add(lObject);
				}
			}
			return lList.ToArray();
		}

		/// <summary>A cube, sphere, ... with its mesh holder, renderer and the collider of its shape.</summary>
		public static GameObject CreatePrimitive(PrimitiveType pType)
		{
			GameObject lObject = new GameObject(pType.ToString());
			lObject.AddComponent<MeshFilter>();
			lObject.AddComponent<MeshRenderer>();
			// Only a sphere gets its own collider shape here, and every other shape gets a
			// BoxCollider; in Unity, a capsule or cylinder gets a CapsuleCollider and a plane or
			// quad a MeshCollider. The MeshFilter is also left without a mesh.
			if (pType == PrimitiveType.Sphere)
			{
				lObject.AddComponent<SphereCollider>();
			}
			else
			{
				lObject.AddComponent<BoxCollider>();
			}
			return lObject;
		}

		internal override void DestroyNow()
		{
			EngineLoop.DestroyTree(this);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
