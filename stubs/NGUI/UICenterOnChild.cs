// Stand-in for NGUI's UICenterOnChild: CenterOn springs the scroll view's panel so that the child sits
// at the panel's centre, calls onCenter at once and onFinished when the spring arrives.
using UnityEngine;

/// <summary>
/// Unlike NGUI's UICenterOnChild, which recenters by itself when it starts or is enabled and after
/// a drag ends, this stub moves the panel only when Recenter or CenterOn is called.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject pCentered);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	private GameObject m_CenteredObject;

	public GameObject centeredObject
	{
		get { return m_CenteredObject; }
	}

	/// <summary>
	/// Centres on the active child nearest to the panel's centre.
	/// </summary>
	public void Recenter()
	{
		UIPanel lPanel = FindPanel();
		if (lPanel == null)
		{
			return;
		}
		Vector3 lCentre = PanelCentre(lPanel);
		Transform lNearest = null;
		float lDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform lChild = transform.GetChild(i);
			float lSqr = (lChild.position - lCentre).sqrMagnitude;
			if (lChild.gameObject.activeInHierarchy && lSqr < lDistance)
			{
				lNearest = lChild;
				lDistance = lSqr;
			}
		}
		if (lNearest != null)
		{
			CenterOn(lNearest);
		}
	}

	public void CenterOn(Transform pTarget)
	{
		UIPanel lPanel = FindPanel();
		if (lPanel == null || pTarget == null)
		{
			return;
		}
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform lPanelTransform = lPanel.cachedTransform;
		Vector3 lOffset = lPanelTransform.InverseTransformPoint(pTarget.position) - lPanelTransform.InverseTransformPoint(PanelCentre(lPanel));
		if (lScrollView != null && !lScrollView.canMoveHorizontally)
		{
			lOffset.x = 0f;
		}
		if (lScrollView != null && !lScrollView.canMoveVertically)
		{
			lOffset.y = 0f;
		}
		lOffset.z = 0f;
		m_CenteredObject = pTarget.gameObject;
		SpringPanel.Begin(lPanel.cachedGameObject, lPanelTransform.localPosition - lOffset, springStrength).onFinished = SpringFinished;
		if (onCenter != null)
		{
			onCenter(m_CenteredObject);
		}
	}

	private void SpringFinished()
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}

	private UIPanel FindPanel()
	{
		UIScrollView lScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return lScrollView != null ? lScrollView.panel : NGUITools.FindInParents<UIPanel>(gameObject);
	}

	private static Vector3 PanelCentre(UIPanel pPanel)
	{
		Vector3[] lCorners = pPanel.worldCorners;
		return (lCorners[0] + lCorners[2]) * 0.5f;
	}
}
