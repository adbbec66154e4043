using UnityEngine;


/// <summary>
/// An input field that has the capability to auto clear based on its Awake/OnSelect state.
/// </summary>

public class FFAutoClearInput : FFValidatedInput
{
	private string m_ClearText;
	
	/// <summary>
	/// Whatever text the field holds at Start becomes the placeholder that is cleared on selection.
	/// </summary>
	private void Start()
	{
		m_ClearText = value;
	}
	
	protected override void OnSelect( bool isSelected )
	{
		base.OnSelect( isSelected );
		
		//if input field is selected, clear
		if ( isSelected && value.Equals( m_ClearText ) )
		{
			value = string.Empty;
		}
		//if input is deselected, return to clear input
		else if ( !isSelected && string.IsNullOrEmpty( value ) )
		{
			// Leaving the field empty restores the placeholder.
			value = m_ClearText;
		}
	}
}
