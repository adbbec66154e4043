using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pooled instance of an asset, lent out by its AssetPool until Return is called.
/// </summary>
public class AssetToken
{
	public readonly Transform assetTransform;
	public readonly GameObject assetGameObject;
	public readonly AssetPool sourcePool;

	private Dictionary<System.Type, object> m_CachedComponents = new Dictionary<System.Type, object>();
	private IAssetTokenMessages[] m_MessageReceivers;

	public AssetToken(GameObject pAsset, AssetPool pSourcePool)
	{
		assetGameObject = pAsset;
		assetTransform = pAsset.transform;
		sourcePool = pSourcePool;
		m_MessageReceivers = pAsset.GetComponentsInChildren<IAssetTokenMessages>(true);
	}

	public string name
	{
		get { return assetGameObject == null ? null : assetGameObject.name; }
	}

	/// <summary>
	/// The asset's component (or interface) of type T.
	/// </summary>
	public T GetAsset<T>()
	{
		return assetGameObject.GetComponent<T>();
	}

	/// <summary>
	/// As GetAsset, looked up once per type for the life of the token.
	/// </summary>
	public T GetCachedComponent<T>()
	{
		object lComponent;
		if (!m_CachedComponents.TryGetValue(typeof(T), out lComponent))
		{
			lComponent = GetAsset<T>();
			m_CachedComponents.Add(typeof(T), lComponent);
		}
		return (T)lComponent;
	}

	public void OnTakenFromPool()
	{
		for (int i = 0; i < m_MessageReceivers.Length; i++)
		{
			m_MessageReceivers[i].OnTakenFromPool();
		}
	}

	public void OnReturnToPool()
	{
		for (int i = 0; i < m_MessageReceivers.Length; i++)
		{
			m_MessageReceivers[i].OnReturnToPool();
		}
	}

	public void Return()
	{
		sourcePool.Return(this);
	}
}
