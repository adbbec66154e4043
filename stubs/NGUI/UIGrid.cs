// Stand-in for NGUI's UIGrid: Reposition (or repositionNow, on the next frame) lays the children out in
// cells of cellWidth by cellHeight, maxPerLine to a line (0: one line), in child order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;
	/// <summary>
	/// When set, inactive children get no cell.
	/// </summary>
	public bool hideInactive = true;
	public bool repositionNow = false;

	/// <summary>
	/// The children that get a cell, in child order.
	/// </summary>
	public List<Transform> GetChildList()
	{
		List<Transform> lList = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform lChild = transform.GetChild(i);
			if (!hideInactive || lChild.gameObject.activeSelf)
			{
				lList.Add(lChild);
			}
		}
		return lList;
	}

	/// <summary>
	/// The child at that index; null when there is none (yet).
	/// </summary>
	public Transform GetChild(int pIndex)
	{
		return pIndex < transform.childCount ? transform.GetChild(pIndex) : null;
	}

	public void AddChild(Transform pChild)
	{
		pChild.parent = transform;
	}

	public void Reposition()
	{
		repositionNow = false;
		ResetPosition(GetChildList());
	}

	protected virtual void ResetPosition(List<Transform> pList)
	{
		for (int i = 0; i < pList.Count; i++)
		{
			int lAlong = maxPerLine > 0 ? i % maxPerLine : i;
			int lAcross = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 lPosition = pList[i].localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				lPosition.x = lAlong * cellWidth;
				lPosition.y = -lAcross * cellHeight;
			}
			else
			{
				lPosition.x = lAcross * cellWidth;
				lPosition.y = -lAlong * cellHeight;
			}
			pList[i].localPosition = lPosition;
		}
	}

	private void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}
