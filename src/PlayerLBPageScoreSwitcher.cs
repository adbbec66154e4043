/*
 * Switches a page between the goals board (PlayerEventLeaderboard) and the trophies board
 * (OneVsOneLeaderboard), and between local and global scope. m_LocalBoard holds the chosen scope,
 * starts as local, and is re-applied through ForceScope whenever a board is shown, so changing
 * tabs keeps the scope. While this page is enabled, the event overview object is hidden.
 */
using UnityEngine;

public class PlayerLBPageScoreSwitcher : MonoBehaviour
{
    [SerializeField]
    private PlayerEventLeaderboard m_PlayerBoard;

    [SerializeField]
    private OneVsOneLeaderboard m_OneVsOneBoard;

    [SerializeField]
    private GameObject m_EventOverview;

    private bool m_LocalBoard = true;

    void OnEnable()
    {
        m_EventOverview.SetActive(false);
    }

    void OnDisable()
    {
        m_EventOverview.SetActive(true);
    }

    public void OnGoalsSelected()
    {
        // Only one board is active at a time, and the remembered scope is applied after showing
        // it.
        m_PlayerBoard.gameObject.SetActive(true);
        m_OneVsOneBoard.gameObject.SetActive(false);
        m_PlayerBoard.ForceScope(m_LocalBoard);
    }

    public void OnTrophiesSelected()
    {
        m_OneVsOneBoard.gameObject.SetActive(true);
        m_PlayerBoard.gameObject.SetActive(false);
        m_OneVsOneBoard.ForceScope(m_LocalBoard);
    }

    public void OnLocalSelected()
    {
        m_LocalBoard = true;
        // A scope change goes to the trophy board when it is active in the hierarchy, and to the
        // goals board otherwise.
        if (m_OneVsOneBoard.gameObject.activeInHierarchy)
        {
            m_OneVsOneBoard.ForceScope(m_LocalBoard);
        } 
        else
        {
            m_PlayerBoard.ForceScope(m_LocalBoard);
        }
    }

    public void OnGlobalSelected()
    {
        m_LocalBoard = false;
        if (m_OneVsOneBoard.gameObject.activeInHierarchy)
        {
            m_OneVsOneBoard.ForceScope(m_LocalBoard);
        }
        else
        {
            m_PlayerBoard.ForceScope(m_LocalBoard);
        }
    }
}
