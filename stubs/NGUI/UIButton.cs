// Stand-in for NGUI's UIButton: a click (the "OnClick" message NGUI's camera sends to the touched
// object) on an enabled button runs the onClick delegates in order, with UIButton.current set to this
// button meanwhile.
using System.Collections.Generic;

public class UIButton : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The button whose click is being handled; null outside a click.
	/// </summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[UnityEngine.SerializeField]
	private bool m_IsEnabled = true;

	/// <summary>
	/// Whether the button takes clicks (a button shown greyed out does not).
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && m_IsEnabled; }
		set { m_IsEnabled = value; }
	}

	private void OnClick()
	{
		if (!isEnabled)
		{
			return;
		}
		UIButton lPrevious = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = lPrevious;
		}
	}
}
