using System;
using UnityEngine;

/// <summary>
/// A popup panel placed beside a target on the sides that the pivot names, kept inside the screen.
/// </summary>
public class ScreenClampedPanel : MonoBehaviour
{
	[Flags]
	public enum ePivot
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
	}

	/// <summary>
	/// How far from the target the panel sits, in the panel's parent's units.
	/// </summary>
	[SerializeField]
	private Vector2 m_Offset = new Vector2(100f, 100f);

	private Transform m_Target;
	private ePivot m_Pivot;

	public void SetData(Transform pTarget, ePivot pPivot)
	{
		m_Target = pTarget;
		m_Pivot = pPivot;
		Place();
	}

	private void LateUpdate()
	{
		if (m_Target != null)
		{
			Place();
		}
	}

	private void Place()
	{
		transform.position = m_Target.position;
		Vector3 lPosition = transform.localPosition;
		if ((m_Pivot & ePivot.Right) != 0)
		{
			lPosition.x += m_Offset.x;
		}
		if ((m_Pivot & ePivot.Left) != 0)
		{
			lPosition.x -= m_Offset.x;
		}
		if ((m_Pivot & ePivot.Top) != 0)
		{
			lPosition.y += m_Offset.y;
		}
		if ((m_Pivot & ePivot.Bottom) != 0)
		{
			lPosition.y -= m_Offset.y;
		}
		float lHalfWidth = Screen.width * 0.5f;
		float lHalfHeight = Screen.height * 0.5f;
		lPosition.x = Mathf.Clamp(lPosition.x, -lHalfWidth, lHalfWidth);
		lPosition.y = Mathf.Clamp(lPosition.y, -lHalfHeight, lHalfHeight);
		transform.localPosition = lPosition;
	}
}
