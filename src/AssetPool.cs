using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one template kept under an inactive parent and lent out as AssetTokens. The number
/// of copies is brought to targetInstanceCount by UpdateInstanceCount; a Take from an empty pool
/// makes another copy.
/// </summary>
public class AssetPool
{
	private GameObject m_Template;
	private List<AssetToken> m_Free = new List<AssetToken>();
	private int m_InstanceCount;
	private int m_TakenCount;

	public Transform parentTransform { get; private set; }
	public int targetInstanceCount { get; set; }

	/// <summary>
	/// The most copies lent out at once since the last ResetHighWatermarkUsage.
	/// </summary>
	public int highWatermark { get; private set; }

	/// <summary>
	/// pCreateParent keeps the copies under a new child of pParent named after the template;
	/// otherwise under pParent itself.
	/// </summary>
	public AssetPool(GameObject pTemplate, int pTargetInstanceCount, Transform pParent, bool pCreateParent)
	{
		m_Template = pTemplate;
		targetInstanceCount = pTargetInstanceCount;
		parentTransform = pParent;
		if (pCreateParent)
		{
			parentTransform = new GameObject(pTemplate.name).transform;
			parentTransform.SetParent(pParent, false);
		}
	}

	public int freeInstances
	{
		get { return m_Free.Count; }
	}

	public AssetToken Take()
	{
		AssetToken lToken;
		if (m_Free.Count > 0)
		{
			lToken = m_Free[m_Free.Count - 1];
			m_Free.RemoveAt(m_Free.Count - 1);
		}
		else
		{
			lToken = CreateInstance();
		}
		m_TakenCount++;
		highWatermark = Mathf.Max(highWatermark, m_TakenCount);
		lToken.OnTakenFromPool();
		return lToken;
	}

	public void Return(AssetToken pToken)
	{
		pToken.OnReturnToPool();
		pToken.assetTransform.SetParent(parentTransform, false);
		m_TakenCount--;
		m_Free.Add(pToken);
	}

	public void ResetHighWatermarkUsage()
	{
		highWatermark = m_TakenCount;
	}

	private AssetToken CreateInstance()
	{
		GameObject lInstance = Object.Instantiate(m_Template, parentTransform);
		lInstance.name = m_Template.name;
		m_InstanceCount++;
		return new AssetToken(lInstance, this);
	}

	/// <summary>
	/// Brings the copies to the target now, removing free ones above it and adding missing ones.
	/// </summary>
	public void UpdateInstanceCountImmediately()
	{
		UpdateInstanceCount(TrackAssetPoolGroup.UpdateType.Destroy);
		UpdateInstanceCount(TrackAssetPoolGroup.UpdateType.Add);
	}

	/// <summary>
	/// Adds copies up to the target (Add), or destroys free copies down to it (Destroy).
	/// </summary>
	public void UpdateInstanceCount(TrackAssetPoolGroup.UpdateType pUpdateType)
	{
		if (pUpdateType == TrackAssetPoolGroup.UpdateType.Add)
		{
			while (m_InstanceCount < targetInstanceCount)
			{
				m_Free.Add(CreateInstance());
			}
		}
		else
		{
			while (m_InstanceCount > targetInstanceCount && m_Free.Count > 0)
			{
				Object.DestroyImmediate(m_Free[m_Free.Count - 1].assetGameObject);
				m_Free.RemoveAt(m_Free.Count - 1);
				m_InstanceCount--;
			}
		}
	}
}
