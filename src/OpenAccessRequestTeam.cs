/*
 * Adds a settable callback to TeamDataSmallBar that is invoked with this GameObject when request
 * access is selected; with no callback set, selection does nothing.
 */
using UnityEngine;

public class OpenAccessRequestTeam : TeamDataSmallBar
{
	public delegate void OnOpenRequestSlotSelectedDelegate( GameObject self );

	private OnOpenRequestSlotSelectedDelegate	m_RequestCallback;

	public void OnRequestAccessSelected()
	{
		if( m_RequestCallback != null )
		{
			m_RequestCallback( gameObject );
		}
	}
	
	public void setRequestCallback( OnOpenRequestSlotSelectedDelegate callback )
	{
		m_RequestCallback = callback;
	}
}
