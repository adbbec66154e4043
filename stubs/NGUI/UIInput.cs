// Stand-in for NGUI's UIInput: holds the text of an input field. UIInput.current is the field whose
// change is being handled, as NGUI sets it for its handlers; Submit (the player's Enter) runs the
// onSubmit delegates; OnSelect is the message NGUI sends when the field gains or loses the focus.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField]
	private string m_Value = string.Empty;

	public string value
	{
		get { return m_Value; }
		set { m_Value = value; }
	}

	public void Submit()
	{
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}

	protected virtual void OnSelect(bool pIsSelected)
	{
	}
}
