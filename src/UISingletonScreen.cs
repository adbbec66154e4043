using UnityEngine;

/// <summary>
/// Screen singleton resolved lazily by searching the UI root's parent, inactive objects included.
/// </summary>
public class UISingletonScreen<T> : UIScreen where T : class
{
	protected GameObject m_GameObject;
	protected Transform m_Transform;
	
	private static T m_Instance = null;
	public static T Instance
	{
		get
		{
			//Check if an instance has been created yet
			if ((m_Instance as Object) == null) 
			{
				//Look for an instance of the generic type below the parent of the UI root
				T[] lMatches = UI.Instance.transform.parent.GetComponentsInChildren<T>(true);

                // Null when no matching component exists under that parent, as callers test.
                m_Instance = lMatches.Length > 0 ? lMatches[0] : null;
			}
			
			return m_Instance;
		}
	}
	
	override public void Awake()
	{
		base.Awake();
		
		// A later duplicate keeps the first instance and never caches its own transform or game
		// object.
		if( (m_Instance as Object) != null && (T)(System.Object)this != m_Instance)
		{
			Debug.LogWarning( string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name ) );
			
			return;
		}
		
		m_Instance = (T)(System.Object)this;
		m_Transform = transform;
		m_GameObject = gameObject;
	}
}
