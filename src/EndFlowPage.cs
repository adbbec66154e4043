/*
 * Base for end-of-match pages: showing reveals an optional full-screen button wired to Next,
 * hiding conceals it, and unless overridden Next and BackButton both just hide the page.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndFlowPage<T> : UISingletonScreen<T> where T : class
{
	public override void ShowMenu()
	{
		base.ShowMenu();
		if (this.m_FullScreenButton != null)
		{
			this.m_FullScreenButton.gameObject.SetActive(true);
			// Assigning a new list replaces any earlier handlers instead of adding to them.
			this.m_FullScreenButton.onClick = new List<EventDelegate>
			{
				new EventDelegate(new EventDelegate.Callback(this.Next))
			};
		}
	}

	public override void HideMenu()
	{
		base.HideMenu();
		if (this.m_FullScreenButton != null)
		{
			this.m_FullScreenButton.gameObject.SetActive(false);
		}
	}

	public virtual void Next()
	{
		this.HideMenu();
	}

	protected override void BackButton()
	{
		this.Next();
	}

	[SerializeField]
	private UIButton m_FullScreenButton;
}
