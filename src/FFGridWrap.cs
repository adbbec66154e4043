using System;
using UnityEngine;

/// <summary>
/// A scrolling grid of items that centres on a child: it tells its listener which child is centred
/// and when the centring has finished, and when the player starts and stops dragging it.
/// </summary>
public class FFGridWrap : MonoBehaviour
{
	[SerializeField]
	private UICenterOnChild m_Center;

	private Action m_OnFinished;
	private Action<GameObject> m_OnCentred;
	private Action m_OnDragStart;
	private Action m_OnDragFinish;

	private UICenterOnChild Center
	{
		get
		{
			if (m_Center == null)
			{
				m_Center = GetComponentInChildren<UICenterOnChild>(true);
			}
			return m_Center;
		}
	}

	public void CenterOnChildCallback(Action pFinished, Action<GameObject> pCentred)
	{
		m_OnFinished = pFinished;
		m_OnCentred = pCentred;
		Center.onFinished = OnCenterFinished;
		Center.onCenter = OnCentred;
	}

	public void DragCallback(Action pStart, Action pFinish)
	{
		m_OnDragStart = pStart;
		m_OnDragFinish = pFinish;
	}

	/// <summary>
	/// Centres on the grid's child of that name.
	/// </summary>
	public void CenterOnChild(string pName)
	{
		Transform lChild = Center.transform.Find(pName);
		if (lChild != null)
		{
			Center.CenterOn(lChild);
		}
	}

	private void OnCenterFinished()
	{
		if (m_OnFinished != null)
		{
			m_OnFinished();
		}
	}

	private void OnCentred(GameObject pChild)
	{
		if (m_OnCentred != null)
		{
			m_OnCentred(pChild);
		}
	}

	/// <summary>
	/// NGUI's drag messages.
	/// </summary>
	private void OnDragStart()
	{
		if (m_OnDragStart != null)
		{
			m_OnDragStart();
		}
	}

	private void OnDragEnd()
	{
		if (m_OnDragFinish != null)
		{
			m_OnDragFinish();
		}
	}
}
