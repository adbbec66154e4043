/*
 * Shared modal message screen with three button layouts: a single acknowledgement, yes/no, and
 * Facebook-or-cancel. Each Display method plays a sound (except the Facebook one), shows the
 * screen, activates one button group, fills the title and message labels, stores the callbacks and
 * picks which button the back action imitates. The tick and cross handlers hide the screen before
 * running their stored callback. The labels are found by name in Start, so the Display methods
 * rely on Start having run.
 */
using UnityEngine;

public class Message : UISingletonScreen<Message>
{
	[Header("-Button Groups-")]
	public GameObject m_SimpleGroup;
	public GameObject m_YesNoGroup;
	public GameObject m_FacebookOrCancelGroup;

	public UISprite m_MessageIcon;
	/// <summary>
	/// These are shared by all three layouts: tick holds the simple, yes or Facebook action, and
	/// cancel holds the no action.
	/// </summary>
	private System.Action m_TickCallback;
	private System.Action m_CancelCallback;
	private UILabel m_TitleLabel;
	private UILabel m_MessageLabel;

	[SerializeField] private AudioPoolClip m_MessageShow;
	[SerializeField] private AudioPoolClip m_MessageError;
    
	protected override string m_ScreenName { get { return "Message"; } }

	private System.Action m_BackButtonAction;
    
	public override void Start()
	{
		base.Start();
		
		_GetLabels();
	}
	
	protected override void BackButton()
	{
		// Routes the back action to the button chosen by the last Display call: tick for a simple
		// message, cross for the other two.
		m_BackButtonAction();
	}

	public void DisplaySimpleMessage(string lTitle, string lMessage, System.Action lCallback = null, string lIcon = null, bool lError = false)
	{
		if(lError)
		{
			m_MessageError.PlayClip();
		}
		else
		{
            m_MessageShow.PlayClip();
		}

		ShowMenu();
		
		// All groups are switched off first so only the requested layout shows, whatever was shown
		// before.
		_DisableAllButtonSets();
		m_SimpleGroup.SetActive(true);
	
		// Set Data
		m_TitleLabel.text = lTitle;
		m_MessageLabel.text = lMessage;
		m_TickCallback = lCallback;

		// Back acts like the single tick button, so the callback also runs on back.
		m_BackButtonAction = OnTickPressed;
		
		SetMessageIcon(lIcon);
	}
	
	public void DisplayYesNoMessage(string lTitle, string lMessage, System.Action lYesCallback, System.Action lNoCallback = null, string lIcon = null, bool lError = false)
	{
		if(lError)
		{
			m_MessageError.PlayClip();
		}
		else
		{
            m_MessageShow.PlayClip();
		}

		ShowMenu();
		
		_DisableAllButtonSets();
		m_YesNoGroup.SetActive(true);
		
		// Set Data
		m_TitleLabel.text = lTitle;
		m_MessageLabel.text = lMessage;
		m_TickCallback = lYesCallback;
		m_CancelCallback = lNoCallback;

		// Back counts as a no and runs the no callback when one was given.
		m_BackButtonAction = OnCrossPressed;
		
		SetMessageIcon(lIcon);
	}

	public void DisplayFacebookOrCancelMessage(string lTitle, string lMessage, System.Action lFacebookCallback, System.Action lNoCallback = null, string lIcon = null)
	{
		ShowMenu();
		
		_DisableAllButtonSets();
		m_FacebookOrCancelGroup.SetActive(true);
		
		// Set Data
		m_TitleLabel.text = lTitle;
		m_MessageLabel.text = lMessage;
		m_TickCallback = lFacebookCallback;
		m_CancelCallback = lNoCallback;

		m_BackButtonAction = OnCrossPressed;
		
		SetMessageIcon(lIcon);
	}
	
	public void DisplayConnectionRequired(System.Action lCallback = null, string lIcon = null)
	{
		// Shows the offline title and connection-needed text as a simple message without an icon.
		DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation (LocalisationEnum.OfflineMsgTitle),  LocalisationManager.Instance.GetLocalisation (LocalisationEnum.NeedConnection), lCallback, null);
	}
	
	private void SetMessageIcon(string lSpriteName)
	{
		// A null name hides the icon; any other name sets the sprite and shows it.
		if(lSpriteName != null)
		{
			UI.Instance.SetSprite(m_MessageIcon, lSpriteName);
			m_MessageIcon.gameObject.SetActive(true);
		}
		else if(m_MessageIcon != null)
		{
			m_MessageIcon.gameObject.SetActive(false);
		}
	}
	
	// Button Actions
	public void OnTickPressed()
	{
		// Hiding first means a callback that opens another message is not then closed by this
		// one's hide.
		HideMenu();
		if(m_TickCallback != null)
			m_TickCallback();
	}
	
	public void OnCrossPressed()
	{
		HideMenu();
		if(m_CancelCallback != null)
			m_CancelCallback();
	}

	public void OnClosePressed()
	{
		// Going through BackButton makes the close button act as tick or cross, depending on the
		// current layout.
		BackButton();
	}

	
	private void _GetLabels()
	{
		// Labels are looked up by their managed names and kept; a label that is already set is not
		// replaced.
		if(m_TitleLabel == null)
			m_TitleLabel = UI.Instance.GetLabel("ManagedLabel MessageTitle");
		if(m_MessageLabel == null)
			m_MessageLabel = UI.Instance.GetLabel("ManagedLabel MessageMessage");
	}
	
	private void _DisableAllButtonSets()
	{
		m_SimpleGroup.SetActive(false);
		m_YesNoGroup.SetActive(false);
		m_FacebookOrCancelGroup.SetActive(false);
	}
	
	// Test
	[ContextMenu("Test Simple Message")]
	private void TestSimpleMessage()
	{
		DisplaySimpleMessage("Test Message", "This is a big long test message. Check it all out", delegate() {
            
			Debug.Log("[Message] Test Result: You selected Yes"); 
            
		});
	}
	[ContextMenu("Test YesNo Message")]
	private void TestYesNoMessage()
	{
		DisplayYesNoMessage("Test Message", "This is a big long test message. Check it all out", 
		                    delegate() { Debug.Log("[Message] Test Result: You selected Yes"); }, 
		                    delegate() {Debug.Log("[Message] Test Result: You selected No"); }
		                    );
	}
	[ContextMenu("Test Facebook Message")]
	private void TestFacebookMessage()
	{
		DisplayFacebookOrCancelMessage("Test Message", "This is a big long test message. Check it all out", 
		                    delegate() { Debug.Log("[Message] Test Result: You selected Yes"); }, 
		                    delegate() {Debug.Log("[Message] Test Result: You selected No"); }
		                    );
	}
}
