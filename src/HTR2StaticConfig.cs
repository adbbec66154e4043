/*
 * Registers the first instance to wake as the shared static config singleton, keeping it across
 * scene loads when it is a root object; later duplicates only log a warning.
 */
using UnityEngine;

public class HTR2StaticConfig : FuzzNetStaticConfig<HTR2StaticConfig>
{
  public HTR2StaticConfig()
  {
  }

  public static HTR2StaticConfig Instance
  {
    get
    {
      return m_Instance;
    }
  }

  public virtual void Awake()
  {
    if (null != m_Instance && this != m_Instance)
    {
      Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
      return;
    }

    m_Instance = this;

    if (transform == transform.root)
    {
      DontDestroyOnLoad(gameObject);
    }
  }

private static HTR2StaticConfig m_Instance = null;
}
