/*
 * Extends UIGrid so that, after the base layout, children are nudged alternately by minus and plus
 * half the offsets and given a uniform X/Y scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGridPlus : UIGrid
{
	#region Inspector

	[SerializeField] float m_OffsetHorizontal;

	[SerializeField] float m_OffsetVertical;

	[SerializeField] float m_Scale = 1;

	#endregion

	#region Properties
	public float OffsetHorizontal{
		get{ return m_OffsetHorizontal; }
		set{ m_OffsetHorizontal = value; }
	}

	public float OffsetVertical{
		get{ return m_OffsetVertical; }
		set{ m_OffsetVertical = value; }
	}

	public float Scale{
		get{ return m_Scale; }
		set{ m_Scale = value; }
	}

	#endregion

	#region UIGrid

	protected override void ResetPosition(List<Transform> list)
	{
		base.ResetPosition(list);

		// Move the list of boards left/right/up/down
		float startX = -m_OffsetHorizontal * 0.5f;
		float startY = -m_OffsetVertical * 0.5f;

		foreach (Transform lChild in GetChildList())
		{
			Vector3 pos = lChild.localPosition;

			pos.x += startX;
			pos.y += startY;

			startX *= -1;
			startY *= -1;

			lChild.localPosition = pos;

			// Z scale stays 1 so only X and Y follow m_Scale.
			lChild.localScale = new Vector3(m_Scale, m_Scale, 1);
		}
	}

	#endregion
}
