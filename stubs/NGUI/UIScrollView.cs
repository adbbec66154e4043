// Stand-in for NGUI's UIScrollView: holds the scroll direction and its panel; ResetPosition puts the
// content back where it started and bounds are those of the widgets it holds. There is no dragging.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;

	private Vector3 m_StartPosition;
	private Vector2 m_StartClipOffset;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	/// <summary>
	/// The active widgets below the scroll view, in its space.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] lWidgets = GetComponentsInChildren<UIWidget>();
			if (lWidgets.Length == 0)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Bounds lBounds = lWidgets[0].CalculateBounds(transform);
			for (int i = 1; i < lWidgets.Length; i++)
			{
				lBounds.Encapsulate(lWidgets[i].CalculateBounds(transform));
			}
			return lBounds;
		}
	}

	private void Awake()
	{
		m_StartPosition = transform.localPosition;
		UIPanel lPanel = panel;
		m_StartClipOffset = lPanel != null ? lPanel.clipOffset : Vector2.zero;
	}

	public void ResetPosition()
	{
		SpringPanel lSpring = GetComponent<SpringPanel>();
		if (lSpring != null)
		{
			lSpring.enabled = false;
		}
		transform.localPosition = m_StartPosition;
		UIPanel lPanel = panel;
		if (lPanel != null)
		{
			lPanel.clipOffset = m_StartClipOffset;
		}
	}

	/// <summary>
	/// Content never leaves its bounds here, so nothing moves.
	/// </summary>
	public bool RestrictWithinBounds(bool pInstant, bool pHorizontal, bool pVertical)
	{
		return false;
	}
}
