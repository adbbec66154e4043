using UnityEngine;

/// <summary>
/// The in-run pause menu. Show pauses the game (UI.Pause) and opens the menu; its resume button
/// (Resume) closes it and unpauses with the resume countdown (UI.Unpause); Hide, called as the run
/// is left for the main menu, closes it and unpauses without the countdown.
/// </summary>
public class PauseMenu : SingletonMonoBehaviour<PauseMenu>
{
	/// <summary>The menu's objects, shown while paused.</summary>
	public GameObject m_Menu;

	private bool m_Active;

	public bool IsActive()
	{
		return m_Active;
	}

	public void Show()
	{
		if (m_Active)
			return;

		m_Active = true;
		if (m_Menu != null)
			m_Menu.SetActive(true);
		SingletonMonoBehaviour<UI>.Instance.Pause();
	}

	public void Hide()
	{
		Close(false);
	}

	public void Resume()
	{
		Close(true);
	}

	private void Close(bool pShowResume)
	{
		if (!m_Active)
			return;

		m_Active = false;
		if (m_Menu != null)
			m_Menu.SetActive(false);
		SingletonMonoBehaviour<UI>.Instance.Unpause(pShowResume);
	}
}
