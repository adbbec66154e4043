// Stand-in for NGUI's UIInput: holds the text of an input field. UIInput.current is the field whose
// change is being handled, as NGUI sets it for its handlers; OnSelect is the message NGUI sends when
// the field gains or loses the focus.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	[SerializeField]
	private string m_Value = string.Empty;

	public string value
	{
		get { return m_Value; }
		set { m_Value = value; }
	}

	protected virtual void OnSelect(bool pIsSelected)
	{
	}
}
