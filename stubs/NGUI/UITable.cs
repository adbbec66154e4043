// Stand-in for NGUI's UITable: Reposition (or repositionNow, on the next frame) lays the children out
// in rows of `columns` cells (0: one row), each cell as large as the widgets of its child plus padding
// on each side, going down from the table's origin; then it calls onReposition.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	/// <summary>
	/// When set, inactive children get no cell.
	/// </summary>
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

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

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> lList = GetChildList();
		int lColumns = columns > 0 ? columns : Mathf.Max(1, lList.Count);
		Bounds[] lBounds = new Bounds[lList.Count];
		float[] lWidths = new float[lColumns];
		for (int i = 0; i < lList.Count; i++)
		{
			lBounds[i] = ChildBounds(lList[i]);
			lWidths[i % lColumns] = Mathf.Max(lWidths[i % lColumns], lBounds[i].size.x);
		}
		float lY = 0f;
		for (int lRow = 0; lRow * lColumns < lList.Count; lRow++)
		{
			float lX = 0f;
			float lRowHeight = 0f;
			for (int lColumn = 0; lColumn < lColumns && lRow * lColumns + lColumn < lList.Count; lColumn++)
			{
				int i = lRow * lColumns + lColumn;
				Vector3 lPosition = lList[i].localPosition;
				lPosition.x = lX + padding.x - lBounds[i].min.x;
				lPosition.y = lY - padding.y - lBounds[i].max.y;
				lList[i].localPosition = lPosition;
				lX += lWidths[lColumn] + padding.x * 2f;
				lRowHeight = Mathf.Max(lRowHeight, lBounds[i].size.y);
			}
			lY -= lRowHeight + padding.y * 2f;
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	/// <summary>
	/// The child's active widgets in the child's own space; empty when it has none.
	/// </summary>
	private static Bounds ChildBounds(Transform pChild)
	{
		UIWidget[] lWidgets = pChild.GetComponentsInChildren<UIWidget>();
		if (lWidgets.Length == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds lBounds = lWidgets[0].CalculateBounds(pChild);
		for (int i = 1; i < lWidgets.Length; i++)
		{
			lBounds.Encapsulate(lWidgets[i].CalculateBounds(pChild));
		}
		return lBounds;
	}

	private void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}
