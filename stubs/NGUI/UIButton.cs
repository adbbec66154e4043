// Stand-in for NGUI's UIButton: a click (the "OnClick" message NGUI's camera sends to the touched
// object) runs the onClick delegates in order, with UIButton.current set to this button meanwhile.
using System.Collections.Generic;

public class UIButton : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The button whose click is being handled; null outside a click.
	/// </summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private void OnClick()
	{
		if (!enabled)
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
