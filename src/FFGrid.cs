/*
 * Reshapes the children of a scrolled NGUI list every frame. Each child's position across the
 * panel's clipped area is normalized to 0–1 and passed through curves that set its sideways
 * offset, its scale and its widget alpha. Awake caches the transform, scroll view and panel from
 * the parents. LateUpdate rebuilds the child caches through Init whenever the child count changes,
 * applies the curves, and then runs a movement check that plays a click sound while the list
 * scrolls. OnDisable drops the caches so the next enable rebuilds them.
 */
using UnityEngine;

public class FFGrid : MonoBehaviour
{
	public AnimationCurve m_Curve;
	public AnimationCurve m_AlphaCurve;
	public AnimationCurve m_PositionCurve;
	public float m_PositionScale = 1;
	[SerializeField] private UITable m_UpdateTable;
	UIScrollView m_ScrollView;
	UIPanel m_Panel;
	Vector3[] m_Corners;

	Vector3 m_LastPosition = Vector3.zero;
	
	Transform m_Transform;
	float m_PositionNormalized;
	private Transform[] m_TransformList;
	private UIWidget[] m_WidgetList;
	/// <summary>
	/// Collects scroll distance, scaled by 10, from frame to frame; each time it passes 1 the move
	/// sound plays.
	/// </summary>
	private float m_Clicker;
	
	private void Awake()
	{
		m_Transform = GetComponent<Transform>();
		m_ScrollView = NGUITools.FindInParents<UIScrollView>(this.gameObject);
		m_Panel = NGUITools.FindInParents<UIPanel>(this.gameObject);
	}
	
	private void OnDisable()
	{
		m_TransformList = null;
		m_WidgetList = null;
	}
	
	private void LateUpdate()
	{
		if (m_UpdateTable != null)
		{
			m_UpdateTable.Reposition();
		}

		Transform lChild = null;
		Vector3 lScale = Vector3.one;
		Vector3 lPosition;
		float lValue = 0;
		
		// Init also shifts the scroll view, so it runs only on the first frame after enable or
		// when children are added or removed, not every frame.
		if (m_WidgetList == null || m_Transform.childCount != m_WidgetList.Length)
		{
			Init();
		}
		
		m_Corners = m_Panel.worldCorners;
				
		if (m_ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			// Reciprocal of the panel width, so a child at the left corner maps to 0 and one at
			// the right corner maps to 1. For example, corners at x=-2 and x=2 give 0.25, and a
			// child at x=1 evaluates the curves at (1+2)*0.25 = 0.75.
			m_PositionNormalized = 1f / (m_Corners[2].x - m_Corners[0].x);
		}
		else
		{
			m_PositionNormalized = 1f / (m_Corners[2].y - m_Corners[0].y);
		}
		
		for (int i = 0; i < m_Transform.childCount; i++)
		{
			lChild = m_Transform.GetChild(i);
			lPosition = lChild.localPosition;
			
			if (m_ScrollView.movement == UIScrollView.Movement.Horizontal)
			{
				lValue = m_PositionNormalized * (lChild.position.x - m_Corners[0].x);
				lPosition.y = m_PositionScale * m_PositionCurve.Evaluate(lValue);
			}
			else
			{
				lValue = m_PositionNormalized * (lChild.position.y - m_Corners[0].y);
				lPosition.x = m_PositionScale * m_PositionCurve.Evaluate(lValue);
			}
			
			lChild.localPosition = lPosition;
			
			lChild.localScale = lScale * m_Curve.Evaluate(lValue);
			
			// A child without a UIWidget still gets its scale and position changed; only its alpha
			// is left alone.
			if (m_WidgetList[i] != null)
			{
				m_WidgetList[i].alpha = m_AlphaCurve.Evaluate(lValue);
			}
		}
		
		MovmentAudioCallback();
	}
	
	public void Init()
	{
		Transform lChild = null;
		int pChildCount = m_Transform.childCount;

		m_TransformList = new Transform[pChildCount];
		m_WidgetList = new UIWidget[pChildCount];

		for (int i = 0; i < pChildCount; i++)
		{
			lChild = m_TransformList[i] = m_Transform.GetChild(i);
			m_WidgetList[i] = lChild.GetComponent<UIWidget>();
		}

		// Starts a spring toward the scroll view's current position, then drops the view by its
		// content height, so the spring pulls the list back up into place.
		SpringPanel.Begin(m_ScrollView.panel.gameObject, m_ScrollView.transform.localPosition, 10).strength = 10;	
		m_ScrollView.transform.localPosition = new Vector3(m_ScrollView.transform.localPosition.x, m_ScrollView.transform.localPosition.y - m_ScrollView.bounds.size.y, 0);
		// The baseline is taken after the shift, so the jump itself is not counted as scroll
		// movement for the sound.
		m_LastPosition = m_ScrollView.transform.position;
	}
	
	public void ResetPosition()
	{
		if (m_ScrollView != null)
		{
			m_ScrollView.ResetPosition();
		}
	}

	private void MovmentAudioCallback()
	{
		if (m_ScrollView != null) 
		{
			float lOffset = 0;
			
			if (m_ScrollView.movement == UIScrollView.Movement.Horizontal) 
			{
				lOffset = Mathf.Abs (m_LastPosition.x - m_ScrollView.transform.position.x) * 10f;
			}
			else 
			{
				lOffset = Mathf.Abs (m_LastPosition.y - m_ScrollView.transform.position.y) * 10f;
			}
			
			m_Clicker += lOffset;
				
			// Above 2 the counter resets to 0 instead of stepping down by one, so a fast scroll
			// plays at most one clip per frame. For example, 1.4 becomes 0.4, while 2.6 becomes 0.
			if (m_Clicker > 1)
			{
				if (m_Clicker > 2)
				{
					m_Clicker = 0;
				}
				else
				{
					m_Clicker--;
				}
				
				SingletonMonoBehaviour<UI>.Instance.m_RadialMenuAudio_MoveLight.PlayClip (null);
			}
			
			m_LastPosition = m_ScrollView.transform.position;
		}
	}
}
