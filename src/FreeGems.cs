/*
 * Offers a number of gems in a popup: ShowMenu stores the count and a callback, and accepting
 * credits the gems, hides the popup and runs the callback once.
 */
using System;



using CodeStage.AntiCheat.ObscuredTypes;



public class FreeGems : UISingletonScreen<FreeGems>
{
	protected override string m_ScreenName
	{
		get
		{
			return "FreeGemsPopup";
		}
	}



	private ObscuredInt m_GemsOffered = 0;

	private System.Action m_Callback;



	#region Class Methods    
	public void ShowMenu(int count, System.Action callback)
	{
		this.m_GemsOffered = count;
		this.m_Callback = callback;

		base.ShowMenu();
	}

	public void OnAcceptClicked()
	{
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", (int)m_GemsOffered);
		this.m_GemsOffered = 0;

		base.HideMenu();

		if (m_Callback != null)
		{
			m_Callback();
			// Cleared after the call so that a later click cannot run it again.
			m_Callback = null;
		}
	}
	#endregion
}
