/*
 * Watches this object's world Y each frame and calls a callback when it crosses a fixed trigger
 * line, passing the crossing direction (true when now above) and the bracket index given to
 * SetData. Update does nothing until SetData supplies a callback.
 */
using UnityEngine;

public class BracketDivider : MonoBehaviour
{
	//	Editor ----
	[SerializeField]				protected UILabel		m_LeagueTitle;
	[SerializeField]				protected UILabel		m_Boundaries;
	[SerializeField]				protected LeagueIcon	m_Icon;

	//	Private ---
	protected float														m_TriggerLine;
	protected System.Action<bool, int>									m_TriggerCallback;
	/// <summary>
	/// Null until the first Update after a callback exists, and afterwards it only moves when a
	/// crossing fires, so each crossing triggers once; landing exactly on the line does not count.
	/// </summary>
	private float?														m_prevY				= null;
	protected int														m_Index;

//	Public -------
	public virtual void SetData( FuzzNetClient.Welrovio.FacebookClan.LeaderboardBracket bracket, float triggerPos, System.Action<bool, int> callback )
	{
		m_Index = bracket.index;
		m_TriggerLine = triggerPos;
		m_LeagueTitle.text = TeamManager.GetLeagueName( bracket.index );
		m_Boundaries.text = bracket.upper.ToString();
		m_Icon.SetLeague( bracket.index );
		m_TriggerCallback = callback;
	}

	private void Update()
	{
		if( m_TriggerCallback != null )
		{
			if( m_prevY == null ){
				m_prevY = transform.position.y;
				return;
			}

			Vector3 currentPos = transform.position;
			if ( ( m_prevY > m_TriggerLine && currentPos.y < m_TriggerLine ) || ( m_prevY < m_TriggerLine && currentPos.y > m_TriggerLine ) ){
				m_TriggerCallback( currentPos.y > m_TriggerLine, m_Index );
				m_prevY = currentPos.y;
			}
		}
	}
}
