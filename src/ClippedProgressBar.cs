/*
 * Shows a fill fraction by anchoring a soft-clipping panel to the widget and pulling in the
 * panel's right or top edge, so only part of the content is drawn. SetValue stores a clamped
 * target and an optional duration, and Update moves the displayed value toward it on unscaled
 * time, calling _UpdateFill to re-anchor the panel.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class ClippedProgressBar : MonoBehaviour 
{
	public enum BarDirection
	{
		RIGHT,
		UP
	}

	public const float 		DEFAULT_ANIM_TIME 		= 1.5f;

	[SerializeField]
	private UIPanel 		m_ClippingPanel			= null;
	[SerializeField]
	private UIPanel		 	m_NonClippingPanel		= null;
	/// <summary>
	/// Target value, kept within 0..1 by SetValue; m_RealValue holds what is currently drawn and is
	/// what the value property returns.
	/// </summary>
	[SerializeField][Range(0.0f,1.0f)]
	private float 			m_Value					= 0.0f;
	[SerializeField]
	private BarDirection 	m_Direction				= BarDirection.RIGHT;

	private float 			m_AnimationDuration		= 0.0f;
	private float 			m_AnimationTime			= 0.0f;
	private float 			m_PreAnimationValue 	= 0.0f;
	private float 			m_RealValue 			= 0.0f;
	private UIWidget		m_Widget 				= null;
	private bool 			m_NeedUpdate 			= false;

	public float value
	{
		get { return m_RealValue; }
		set { SetValue(value); }
	}

	public bool IsAnimating
	{
		get 
		{
			// A zero duration means the last SetValue applied at once, so nothing is animating.
			if (m_AnimationDuration == 0)
			{
				return false;
			}
			return (m_AnimationTime < m_AnimationDuration); 
		}
	}

	#region private methods
	void Awake()
	{
		Init();
	}

	void Update()
	{
		if (m_Value != m_RealValue || m_NeedUpdate)
		{
			// Unscaled time keeps the animation running while the time scale is zero. For example,
			// SetValue(1, 2) starting from 0 shows 0.25 after 0.5 s, and the elapsed time is
			// capped at 2 s so the lerp ends exactly on the target.
			if (m_AnimationDuration > 0)
			{
				m_AnimationTime = m_AnimationTime + Time.unscaledDeltaTime;
				if (m_AnimationTime > m_AnimationDuration)
				{
					m_AnimationTime = m_AnimationDuration;
				}

				m_RealValue = Mathf.Lerp(m_PreAnimationValue, m_Value, m_AnimationTime / m_AnimationDuration);
			}
			else
			{
				m_RealValue = m_Value;
			}

			_UpdateFill();
		}
	}
	#endregion
	public void SetDepth(int lDepth)
	{
		m_ClippingPanel.depth = lDepth;

		if (m_NonClippingPanel != null)
		{
			// The non-clipping panel draws one depth level above the clipped bar.
			m_NonClippingPanel.depth = lDepth + 1;
		}
	}

	UIWidget Widget
	{
		get 
		{
			if( m_Widget == null )
			{
				m_Widget = GetComponent<UIWidget>();
			}
			return m_Widget;
		}
	}

	void Init ()
	{
		if (m_ClippingPanel != null)
		{
			m_ClippingPanel.clipping 		= UIDrawCall.Clipping.SoftClip;
			m_ClippingPanel.clipSoftness 	= Vector2.zero;
			
			m_ClippingPanel.SetAnchor(Widget.gameObject);
		}
	}

	private void _UpdateFill()
	{
        if(Widget != null && m_ClippingPanel != null)
        {
		if (m_Direction == BarDirection.RIGHT)
		{
			// The edge is pulled in by the unfilled share: width 200 at value 0.25 gives an offset
			// of -150, leaving 50 px visible.
			m_ClippingPanel.SetAnchor(Widget.gameObject, 0, 0, (int)(-Widget.width * (1.0f - m_RealValue)), 0);
		}
		else
		{
			m_ClippingPanel.SetAnchor(Widget.gameObject, 0, 0, 0, (int)(-Widget.height * (1.0f - m_RealValue)));
		}

		m_ClippingPanel.Refresh();
		m_ClippingPanel.SetDirty();

		m_ClippingPanel.RebuildAllDrawCalls();
		m_ClippingPanel.Update();
        }        
		
		m_NeedUpdate = false;
	}

	#region public interface
	public void ForceAnimationEnd()
	{
		m_AnimationDuration	= 0.0f;
		m_AnimationTime		= 0.0f;
		m_RealValue 		= m_Value;
		_UpdateFill();
	}

	public void SetValue(float lValue, float lOverTime= 0.0f)
	{
		// Starting from the currently drawn value lets a new SetValue interrupt a running
		// animation without a jump.
		m_PreAnimationValue = m_RealValue;

		m_AnimationDuration = lOverTime;
		m_AnimationTime 	= 0.0f;

		m_Value 			= Mathf.Clamp01(lValue);

		m_NeedUpdate 		= true;
	}
	#endregion
}
