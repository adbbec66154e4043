/*
 * Counts references to assets loaded through Resources, keyed by path. A repeat LoadResource
 * raises the count, and UnloadResource lowers it, dropping the entry and unloading the asset at
 * zero. Failed loads aren't cached and return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesManager : SingletonMonoBehaviour<ResourcesManager>
{
	private Dictionary<string, Resource> m_Resources = new Dictionary<string, Resource>();

	public T LoadResource<T>(string lPath) where T : Object
	{
		Resource local = null;

		if(m_Resources.TryGetValue(lPath, out local))
		{
			++local.m_Count;
			// When requested as an unrelated type, the cached asset gives null, yet its count
			// still rises.
			return local.m_Resource as T;
		}

		T res = Resources.Load<T>(lPath);

		if(res)
		{
            m_Resources.Add(lPath, new Resource(res));
			return res;
		}
		
		return null;
	}

    public void UnloadResource(string lPath)
    {
        Resource local = null;

        if(m_Resources.TryGetValue(lPath, out local))
        {
            if(--local.m_Count <= 0)
            {
                m_Resources.Remove(lPath);
                Resources.UnloadAsset(local.m_Resource);
            }
        }
    }

	private class Resource
	{
        [System.NonSerialized]
        public int      m_Count;
        [System.NonSerialized]
		public Object   m_Resource;

        public Resource(Object lResource)
        {
            m_Count     = 1;
            m_Resource  = lResource;
        }
	}
}
