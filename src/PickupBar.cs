using System;
using UnityEngine;
using BrivaRo.PickupManager;

/// <summary>
/// A HUD bar for an active pickup: its icon and the share of its time left. When the pickup ends
/// the bar hands itself to the out-complete callback, which puts it back in the pool.
/// </summary>
public class PickupBar : MonoBehaviour
{
	public UISprite m_Icon;
	public UIProgressBar m_Bar;

	private FFActivePickup m_ActivePickup;
	private Action<PickupBar> m_OnOutComplete;
	private ePickups m_Pickup;

	public ePickups Pickup { get { return m_Pickup; } }

	public void Initialise(FFActivePickup pPickup, string pIcon, Action<PickupBar> pOnOutComplete)
	{
		m_ActivePickup = pPickup;
		m_OnOutComplete = pOnOutComplete;
		m_Pickup = PickupManager.Instance.TypeToPickup(pPickup.GetPickupType());
		if (m_Icon != null)
			m_Icon.spriteName = pIcon;
		UpdateBar();
	}

	void Update()
	{
		if (m_ActivePickup == null)
			return;

		if (PickupManager.Instance.GetActivePickup(m_ActivePickup.GetPickupType()) == m_ActivePickup)
		{
			UpdateBar();
			return;
		}

		m_ActivePickup = null;
		Action<PickupBar> lOnOutComplete = m_OnOutComplete;
		m_OnOutComplete = null;
		if (lOnOutComplete != null)
			lOnOutComplete(this);
	}

	void UpdateBar()
	{
		if (m_Bar != null)
			m_Bar.value = m_ActivePickup.Duration > 0.0f ? Mathf.Clamp01(m_ActivePickup.TimeLeft / m_ActivePickup.Duration) : 0.0f;
	}
}
