using UnityEngine;

/// <summary>
/// Base of the game's scene-wide scripts: Instance is the one registered by Awake, else the scene's
/// active object of type T, else a new object made to carry one (never for an abstract T).
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	static T m_Instance;

	protected Transform m_Transform;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
				if (m_Instance == null && !typeof(T).IsAbstract)
				{
					m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return m_Instance;
		}
	}

	public virtual void Awake()
	{
		m_Instance = (T)this;
		m_Transform = transform;
	}
}
