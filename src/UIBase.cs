using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the interface: finds its panels, and the managed sprites, labels and buttons, by object
/// name anywhere below the UI root's parent (inactive ones included), and shows or hides panels by
/// name, telling the OnPanelEnabled / OnPanelDisabled listeners.
/// </summary>
public class UIBase<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T>
{
	public event Action<UIPanel> OnPanelEnabled;
	public event Action<UIPanel> OnPanelDisabled;

	/// <summary>
	/// Panels by object name; the first found of a name wins.
	/// </summary>
	protected Dictionary<string, UIPanel> m_PanelList = new Dictionary<string, UIPanel>();

	private Dictionary<string, UISprite> m_SpriteList = new Dictionary<string, UISprite>();
	private Dictionary<string, UILabel> m_LabelList = new Dictionary<string, UILabel>();
	private Dictionary<string, UIButton> m_ButtonList = new Dictionary<string, UIButton>();

	public override void Awake()
	{
		base.Awake();
		Collect(m_PanelList);
	}

	/// <summary>
	/// Shows or hides the named panel and returns it; null when there is no such panel.
	/// </summary>
	public UIPanel DisplayPanel(string pName, bool pShow = true)
	{
		UIPanel lPanel = GetPanel(pName);
		if (lPanel == null)
		{
			return null;
		}
		lPanel.gameObject.SetActive(pShow);
		Action<UIPanel> lListeners = pShow ? OnPanelEnabled : OnPanelDisabled;
		if (lListeners != null)
		{
			lListeners(lPanel);
		}
		return lPanel;
	}

	/// <summary>
	/// Hides every panel that is not inside another panel, so the panels inside keep their own state.
	/// </summary>
	public void DisableAllPanels()
	{
		foreach (UIPanel lPanel in new List<UIPanel>(m_PanelList.Values))
		{
			if (lPanel != null && (lPanel.transform.parent == null || lPanel.transform.parent.GetComponentInParent<UIPanel>() == null))
			{
				DisplayPanel(lPanel.name, false);
			}
		}
	}

	public virtual UIPanel GetPanel(string pName)
	{
		return Find(m_PanelList, pName);
	}

	public UISprite GetSprite(string pName)
	{
		return Find(m_SpriteList, pName);
	}

	public UILabel GetLabel(string pName)
	{
		return Find(m_LabelList, pName);
	}

	public UIButton GetButton(string pName)
	{
		return Find(m_ButtonList, pName);
	}

	/// <summary>
	/// Shows the named sprite of the atlas on the widget; false when there is no widget or no name.
	/// </summary>
	public bool SetSprite(UISprite pSprite, string pSpriteName)
	{
		if (pSprite == null || string.IsNullOrEmpty(pSpriteName))
		{
			return false;
		}
		pSprite.spriteName = pSpriteName;
		return true;
	}

	/// <summary>
	/// The named component from the list, which is filled again from the hierarchy when the name is
	/// missing (or its object was destroyed), so objects added later are found too.
	/// </summary>
	private TC Find<TC>(Dictionary<string, TC> pList, string pName) where TC : Component
	{
		TC lFound;
		if (pName == null || !pList.TryGetValue(pName, out lFound) || lFound == null)
		{
			Collect(pList);
			pList.TryGetValue(pName ?? string.Empty, out lFound);
		}
		return lFound;
	}

	private void Collect<TC>(Dictionary<string, TC> pList) where TC : Component
	{
		pList.Clear();
		Transform lRoot = transform.parent != null ? transform.parent : transform;
		foreach (TC lComponent in lRoot.GetComponentsInChildren<TC>(true))
		{
			if (!pList.ContainsKey(lComponent.name))
			{
				pList.Add(lComponent.name, lComponent);
			}
		}
	}
}
