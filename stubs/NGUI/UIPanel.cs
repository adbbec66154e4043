// Stand-in for NGUI's UIPanel: holds the alpha, depth, clipping and anchor the game sets. Its corners
// are its clip region (the screen when it does not clip), moved by the clip offset.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField]
	private float m_Alpha = 1f;
	[SerializeField]
	private int m_Depth;
	[SerializeField]
	private UIDrawCall.Clipping m_Clipping = UIDrawCall.Clipping.None;
	[SerializeField]
	private Vector4 m_BaseClipRegion = Vector4.zero;
	[SerializeField]
	private Vector2 m_ClipOffset = Vector2.zero;
	[SerializeField]
	private Vector2 m_ClipSoftness = Vector2.zero;

	private GameObject m_AnchorTarget;
	private Vector4 m_AnchorOffsets;

	public float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = value; }
	}

	public int depth
	{
		get { return m_Depth; }
		set { m_Depth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return m_Clipping; }
		set { m_Clipping = value; }
	}

	/// <summary>
	/// Centre x, y and size x, y of the clipped area before the clip offset.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return m_BaseClipRegion; }
		set { m_BaseClipRegion = value; }
	}

	public Vector2 clipOffset
	{
		get { return m_ClipOffset; }
		set { m_ClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return m_ClipSoftness; }
		set { m_ClipSoftness = value; }
	}

	public Vector4 finalClipRegion
	{
		get
		{
			if (m_Clipping == UIDrawCall.Clipping.None)
			{
				return new Vector4(m_ClipOffset.x, m_ClipOffset.y, Screen.width, Screen.height);
			}
			return new Vector4(m_BaseClipRegion.x + m_ClipOffset.x, m_BaseClipRegion.y + m_ClipOffset.y, m_BaseClipRegion.z, m_BaseClipRegion.w);
		}
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	/// <summary>
	/// Bottom-left, top-left, top-right and bottom-right of the clip region in the panel's space.
	/// </summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector4 lRegion = finalClipRegion;
			float lX = lRegion.z * 0.5f;
			float lY = lRegion.w * 0.5f;
			return new Vector3[]
			{
				new Vector3(lRegion.x - lX, lRegion.y - lY, 0f),
				new Vector3(lRegion.x - lX, lRegion.y + lY, 0f),
				new Vector3(lRegion.x + lX, lRegion.y + lY, 0f),
				new Vector3(lRegion.x + lX, lRegion.y - lY, 0f),
			};
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] lCorners = localCorners;
			for (int i = 0; i < lCorners.Length; i++)
			{
				lCorners[i] = transform.TransformPoint(lCorners[i]);
			}
			return lCorners;
		}
	}

	public void SetAnchor(GameObject pTarget)
	{
		SetAnchor(pTarget, 0, 0, 0, 0);
	}

	/// <summary>
	/// Keeps the target and the left, bottom, right and top offsets from its edges.
	/// </summary>
	public void SetAnchor(GameObject pTarget, int pLeft, int pBottom, int pRight, int pTop)
	{
		m_AnchorTarget = pTarget;
		m_AnchorOffsets = new Vector4(pLeft, pBottom, pRight, pTop);
	}

	public void Refresh()
	{
	}

	public void SetDirty()
	{
	}

	public void RebuildAllDrawCalls()
	{
	}

	public void Update()
	{
	}
}
