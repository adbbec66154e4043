using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/// <summary>
/// Base of the event board pages: a scrolling grid of bracket dividers and entries for the local
/// or the global scope, fetched again whenever the page is enabled or the scope is chosen.
/// </summary>
public abstract class EventLeaderboardBase : MonoBehaviour
{
	public enum BOARD_SCOPE
	{
		LOCAL,
		GLOBAL
	}

	[SerializeField] protected GameObject m_WaitIndicator;
	[SerializeField] protected GameObject m_DividerPrefab;
	[SerializeField] protected GameObject m_BoardEntryPrefab;
	[SerializeField] protected GameObject m_BoardYouEntryPrefab;
	[SerializeField] protected UIGrid m_EntriesGrid;
	[SerializeField] protected UIPanel m_ScrollPanel;
	[SerializeField] protected UIScrollView m_ScrollView;

	protected BOARD_SCOPE m_Scope = BOARD_SCOPE.LOCAL;
	protected bool m_FetchingLocal;
	protected bool m_FetchingGlobal;

	/// <summary>
	/// One bit for each bracket that the shown board holds.
	/// </summary>
	protected int m_ValidBrackets;
	protected int m_MinBracket;
	protected LeaderboardBracket[] m_Brackets;

	protected virtual void OnEnable()
	{
		UpdateBoard();
	}

	public void OnLocalSelected()
	{
		m_Scope = BOARD_SCOPE.LOCAL;
		UpdateBoard();
	}

	public void OnGlobalSelected()
	{
		m_Scope = BOARD_SCOPE.GLOBAL;
		UpdateBoard();
	}

	protected abstract void UpdateBoard();

	protected abstract void OnLeaderboardAvailable(FuzzNetRequest req);

	/// <summary>
	/// Told by the dividers when one crosses the top of the view, and once after each rebuild.
	/// </summary>
	protected virtual void OnDividerViewChanged(bool above, int bracket)
	{
	}
}
