/*
 * Adds a static Instance to ShopBase. It is found lazily under UI's parent, including inactive
 * children, because the screen toggles itself on and off. Awake registers the first instance,
 * warns on any later one, and keeps root objects across scene loads.
 */
using UnityEngine;

public class ShopBaseSingleton<T> : ShopBase where T : class
{
	private static T m_Instance;
	
	protected GameObject m_GameObject;
	protected Transform m_Transform;

	//------------------------------------------------------------------------
	public static T Instance
	{
		get
		{
			// Casting to Object uses Unity's null check, so a destroyed instance is searched for
			// again.
			if ( (m_Instance as Object) == null )
			{
				// Getting it from parent because this screens disables/enables so find won't find it
				T[] comps = SingletonMonoBehaviour<UI>.Instance.transform.parent.GetComponentsInChildren<T>(true);
				m_Instance = comps[0];
			}
			
			return m_Instance;
		}
	}

	//------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();
		
		if ( (m_Instance as Object) != null && this as T != m_Instance )
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
			return;
		}
		
		m_Instance = this as T;
		m_Transform = transform;
		m_GameObject = gameObject;
		
		// Don't destroy if we are root
		if ( transform == transform.root )
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
