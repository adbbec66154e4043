/*
 * Holds the widget references for one settings row, set in the inspector in three groups: a main
 * label, icon and background; a toggle with its button and slider; and a button with its alpha
 * widget, tick, background and label. Each reference is exposed through a read-write property so
 * other code can fill in and restyle the row. There is no logic here.
 */
using UnityEngine;
using FuzzNetClient;
using FFBase;

public class SettingsPanel : MonoBehaviour
{
	#region Inspector Fields
	
	[Header("-Main-")]
	#region Main
	[SerializeField] 
	private UILabel m_MainName;
	[SerializeField] 
	private UISprite m_MainIcon;
	[SerializeField] 
	private UISprite m_MainBackground;
	#endregion
	
	/// <summary>
	/// The toggle widgets are grouped under one container object, which lets callers hide the whole
	/// toggle at once.
	/// </summary>
	[Header("-Toggle-")]
	#region Toggle
	[SerializeField] 
	private GameObject m_ToggleContainer;
	[SerializeField] 
	private UIButton m_ToggleButton;
	[SerializeField] 
	private TweenSlider m_ToggleSlider;
	#endregion
	
	/// <summary>
	/// The button group's alpha widget and tick object let callers dim the button or mark it as
	/// selected.
	/// </summary>
	[Header("-Button-")]
	#region Button
	[SerializeField] 
	private UIButton m_ButtonMain;
	[SerializeField] 
	private UIWidget m_ButtonAlpha;
	[SerializeField] 
	private GameObject m_ButtonTick;
	[SerializeField] 
	private UISprite m_ButtonBackground;
	[SerializeField] 
	private UILabel m_ButtonLabel;
	#endregion

	#endregion
	
	#region Public Accessors
	
	/// <summary>
	/// Every setter replaces the inspector reference outright, so assigning null leaves that slot
	/// empty.
	/// </summary>
	public UILabel mainName 
	{
		get { return m_MainName; }
		set { m_MainName = value; }
	}

	public UISprite mainIcon 
	{
		get { return m_MainIcon; }
		set { m_MainIcon = value; }
	}

	public UISprite mainBackground 
	{
		get { return m_MainBackground; }
		set { m_MainBackground = value; }
	}
	
	public GameObject toggleContainer 
	{
		get { return m_ToggleContainer; }
		set { m_ToggleContainer = value; }
	}
	
	public UIButton toggleButton 
	{
		get { return m_ToggleButton; }
		set { m_ToggleButton = value; }
	}
	
	public TweenSlider toggleSlider 
	{
		get { return m_ToggleSlider; }
		set { m_ToggleSlider = value; }
	}
	
	public UIButton buttonMain 
	{
		get { return m_ButtonMain; }
		set { m_ButtonMain = value; }
	}
	
	public UIWidget buttonAlpha 
	{
		get { return m_ButtonAlpha; }
		set { m_ButtonAlpha = value; }
	}
	
	public GameObject buttonTick 
	{
		get { return m_ButtonTick; }
		set { m_ButtonTick = value; }
	}
	
	public UISprite buttonBackground 
	{
		get { return m_ButtonBackground; }
		set { m_ButtonBackground = value; }
	}
	
	public UILabel buttonLabel 
	{
		get { return m_ButtonLabel; }
		set { m_ButtonLabel = value; }
	}
	#endregion
}
