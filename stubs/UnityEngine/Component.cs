// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject; a Behaviour can be
// switched on and off, which sends OnEnable/OnDisable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		/// <summary>
		/// These flags have no counterpart on Unity's Component and are set by EngineLoop: m_Awoken
		/// once Awake has been sent, m_Started once Start has run, and m_EnableSent while OnEnable
		/// is in effect, cleared again when OnDisable is sent.
		/// </summary>
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_EnableSent;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		internal override string GetName()
		{
			return (object)m_GameObject == null ? base.GetName() : m_GameObject.name;
		}

		internal override void SetName(string pName)
		{
			if ((object)m_GameObject == null)
			{
				base.SetName(pName);
				return;
			}
			m_GameObject.name = pName;
		}

		internal virtual bool IsEnabledSelf()
		{
			return true;
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type pType)
		{
			return m_GameObject.GetComponent(pType);
		}

		public Component GetComponent(string pType)
		{
			return m_GameObject.GetComponent(pType);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> pResults)
		{
			m_GameObject.GetComponents(pResults);
		}

		public Component[] GetComponents(Type pType)
		{
			return m_GameObject.GetComponents(pType);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool pIncludeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(pIncludeInactive);
		}

		public Component GetComponentInChildren(Type pType, bool pIncludeInactive = false)
		{
			return m_GameObject.GetComponentInChildren(pType, pIncludeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool pIncludeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(pIncludeInactive);
		}

		public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults)
		{
			m_GameObject.GetComponentsInChildren(pIncludeInactive, pResults);
		}

		public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive = false)
		{
			return m_GameObject.GetComponentsInChildren(pType, pIncludeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool pIncludeInactive = false)
		{
			return m_GameObject.GetComponentsInParent<T>(pIncludeInactive);
		}

		public void SendMessage(string pMethodName)
		{
			m_GameObject.SendMessage(pMethodName);
		}

		public void SendMessage(string pMethodName, object pValue)
		{
			m_GameObject.SendMessage(pMethodName, pValue);
		}

		public void SendMessage(string pMethodName, SendMessageOptions pOptions)
		{
			m_GameObject.SendMessage(pMethodName, pOptions);
		}

		public void SendMessage(string pMethodName, object pValue, SendMessageOptions pOptions)
		{
			m_GameObject.SendMessage(pMethodName, pValue, pOptions);
		}

		public void BroadcastMessage(string pMethodName)
		{
			m_GameObject.BroadcastMessage(pMethodName);
		}

		public void BroadcastMessage(string pMethodName, SendMessageOptions pOptions)
		{
			m_GameObject.BroadcastMessage(pMethodName, pOptions);
		}

		public void BroadcastMessage(string pMethodName, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.BroadcastMessage(pMethodName, pValue, pOptions);
		}

		internal override void DestroyNow()
		{
			EngineLoop.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
		}

		internal override bool IsEnabledSelf()
		{
			return m_Enabled;
		}
	}
}
