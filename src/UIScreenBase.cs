using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the menu screens. A screen shows and hides the UI panel named m_ScreenName (a screen without
/// a name has no panel of its own). Shown screens form a stack: the top screen owns the back button,
/// and when it hides, the screen below it becomes the top and is shown if it is not showing yet, which
/// is how a flow pushed with PushWithoutShowing is walked through.
/// </summary>
public class UIScreenBase : MonoBehaviour
{
	public delegate void BackButtonCallback();

	private static List<UIScreenBase> s_Stack = new List<UIScreenBase>();

	/// <summary>
	/// Where the camera goes while the screen shows; none keeps the camera where it is.
	/// </summary>
	[SerializeField]
	protected Transform m_CameraPosition;

	private bool m_IsScreenActive;

	protected virtual string m_ScreenName
	{
		get { return null; }
	}

	public bool IsScreenActive
	{
		get { return m_IsScreenActive; }
	}

	public UI UiInstance
	{
		get { return SingletonMonoBehaviour<UI>.Instance; }
	}

	/// <summary>
	/// The screen that was shown or pushed last and is not hidden yet; null when there is none.
	/// Screens destroyed meanwhile (a scene load) are no longer on the stack.
	/// </summary>
	public static UIScreenBase TopScreen
	{
		get
		{
			s_Stack.RemoveAll(lScreen => lScreen == null);
			return s_Stack.Count > 0 ? s_Stack[s_Stack.Count - 1] : null;
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
	}

	/// <summary>
	/// Shows the screen's panel, puts the screen on top of the stack, gives it the back button, and
	/// calls ShowMenu_InvokeNextFrame on the next frame.
	/// </summary>
	public virtual void ShowMenu()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		if (!string.IsNullOrEmpty(m_ScreenName))
		{
			UiInstance.DisplayPanel(m_ScreenName, true);
		}
		m_IsScreenActive = true;
		s_Stack.Remove(this);
		s_Stack.Add(this);
		SetBackButton(BackButton);
		StartCoroutine(InvokeNextFrame());
	}

	public virtual void ShowMenu_InvokeNextFrame()
	{
	}

	/// <summary>
	/// Hides the screen's panel and takes the screen off the stack; when it was the top, the screen
	/// below gets the back button and is shown if it is not showing.
	/// </summary>
	public virtual void HideMenu()
	{
		m_IsScreenActive = false;
		if (!string.IsNullOrEmpty(m_ScreenName))
		{
			UiInstance.DisplayPanel(m_ScreenName, false);
		}
		bool lWasTop = TopScreen == this;
		s_Stack.Remove(this);
		if (!lWasTop)
		{
			return;
		}
		UIScreenBase lTop = TopScreen;
		if (lTop == null)
		{
			SetBackButton(null);
		}
		else if (!lTop.IsScreenActive)
		{
			lTop.ShowMenu();
		}
		else
		{
			lTop.SetBackButton(lTop.BackButton);
		}
	}

	/// <summary>
	/// What the back button does while the screen is on top: it closes the screen.
	/// </summary>
	protected virtual void BackButton()
	{
		HideMenu();
	}

	protected virtual void SetBackButton(BackButtonCallback pBackButton)
	{
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = pBackButton != null ? new GameController.backButtonDelegate(pBackButton) : null;
	}

	public UIPanel DisplayPanel(string pName, bool pShow = true)
	{
		return UiInstance.DisplayPanel(pName, pShow);
	}

	public UILabel GetLabel(string pName)
	{
		return UiInstance.GetLabel(pName);
	}

	public UISprite GetSprite(string pName)
	{
		return UiInstance.GetSprite(pName);
	}

	/// <summary>
	/// Empties the stack; with pHide, each screen that was showing is hidden too.
	/// </summary>
	public static void ClearStack(bool pHide)
	{
		List<UIScreenBase> lScreens = new List<UIScreenBase>(s_Stack);
		s_Stack.Clear();
		if (!pHide)
		{
			return;
		}
		for (int i = lScreens.Count - 1; i >= 0; i--)
		{
			if (lScreens[i] != null && lScreens[i].IsScreenActive)
			{
				lScreens[i].HideMenu();
			}
		}
	}

	/// <summary>
	/// Puts the screen on top of the stack without showing it; ShowTopStack or the hiding of the screens
	/// above it shows it later.
	/// </summary>
	public static void PushWithoutShowing(UIScreenBase pScreen)
	{
		s_Stack.Remove(pScreen);
		s_Stack.Add(pScreen);
	}

	public static void ShowTopStack()
	{
		UIScreenBase lTop = TopScreen;
		if (lTop != null)
		{
			lTop.ShowMenu();
		}
	}

	private IEnumerator InvokeNextFrame()
	{
		yield return null;
		ShowMenu_InvokeNextFrame();
	}
}
