/*
 * Tracks the player's current score against a stack of friends' best runs and raises events to
 * show or hide the chase, or to report a passed friend. UpdateProgress is the per-update entry
 * point. With an empty stack it calls _FetchNextFriends, which asks TeamManager for friends and is
 * guarded by m_IsFetchInProgress. The completion callback fills the stack with the lowest score on
 * top, adding the local player's top run when it is positive. A fetch that yields no one sets
 * m_FriendChaserDisabled, and every later update and fetch then returns early.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient;

public class FriendChaser
{
    public delegate void PassedFriendDelegate(TeamPlayerData lPassedFriend);
    public event PassedFriendDelegate OnPassedFriend;

    public delegate void ShouldShowFriendChaseDelegate(TeamPlayerData lNewFriend);
    public event ShouldShowFriendChaseDelegate OnShouldShowFriendChase;

	public delegate void ShouldHideFriendChaseDelegate();
	public event ShouldHideFriendChaseDelegate OnShouldHideFriendChase;

	public const int SCORE_MAXIMUM_TRAIL = 999999999;
	/// <summary>
	/// How far below the top entry's score the player may be for the chase to show; UpdateProgress
	/// compares the current score with bestRunGoals minus this value.
	/// </summary>
	protected int m_ScoreMaximumTrail = SCORE_MAXIMUM_TRAIL;

   	/// <summary>
   	/// After a fetch the next entry to beat is on top, and entries below it have equal or higher
   	/// scores.
   	/// </summary>
   	protected Stack<TeamPlayerData> m_FriendChaseScores;
    protected bool m_IsFetchInProgress;
    protected bool m_FriendChaserDisabled;
    private bool m_FriendsFetched;

    protected int m_CurrentValue;

    protected bool m_CurrentlyDisplayingFriendChase;
    /// <summary>
    /// Holds the most recently popped entry; each completed fetch resets it to null.
    /// </summary>
    private TeamPlayerData m_LastBeaten;

	public TeamPlayerData DisplayableFriendChase
	{
		get
		{
			if (m_CurrentlyDisplayingFriendChase && m_FriendChaseScores.Count > 0)
			{
				return m_FriendChaseScores.Peek();
			}

			return null;
		}
	}

    public TeamPlayerData LastFriendBeaten
    {
        get { return m_LastBeaten;  }
    }

    public int DisplayableScoreDifference
    {
		get
		{
			if (m_CurrentlyDisplayingFriendChase && m_FriendChaseScores.Count > 0)
			{
				// Points still needed to reach the shown friend, e.g. a top of 500 and a current
				// 320 give 180.
				return m_FriendChaseScores.Peek().bestRunGoals - m_CurrentValue;
			}

			return 0;
		}
	}

    public FriendChaser()
    {
		m_FriendChaseScores = new Stack<TeamPlayerData>();
    }
	
	protected virtual void _FetchNextFriends(int lCurrentScore)
	{
		if (m_IsFetchInProgress || m_FriendChaserDisabled)
		{
			return;
		}

		m_IsFetchInProgress = true;

		SingletonMonoBehaviour<TeamManager>.Instance.FetchFriends(_OnGetFriendChaseStreamComplete);
    }

    protected virtual void _OnGetFriendChaseStreamComplete(FuzzNetRequest lRequest)
    {
        var nFriends = new List<TeamPlayerData>();

		// Leftover entries are discarded and logged so the new list is not mixed with stale ones.
		if (m_FriendChaseScores.Count > 0)
		{
			m_FriendChaseScores.Clear();

			Debug.LogError("[FriendChaser] m_FriendChaseScores must be empty before filling from server.");
		}
		
        // An error or any other response type leaves the list empty, so at most the local player
        // entry gets added.
        if (lRequest.fuzznetError == null && lRequest.fuzznetResponse is NFBMultiUserDataResponse)
        {
            var nUserResponse = lRequest.fuzznetResponse as NFBMultiUserDataResponse;

            if (nUserResponse.users != null)
            {
                nFriends.AddRange(nUserResponse.users);
            }
        }

        AddUserToChase(nFriends);

        // An empty list here means no friends and no positive top run; once the flag is set, every
        // later UpdateProgress returns early.
        if (nFriends.Count <= 0)
        {
            m_FriendChaserDisabled = true;

			if (OnShouldHideFriendChase != null)
			{
                OnShouldHideFriendChase();
            }
        }

        // Sorting highest first and pushing in that order leaves the lowest on top: 300, 120 and
        // 50 are pushed in turn and 50 is peeked first.
        nFriends = nFriends.OrderBy(lData => -lData.bestRunGoals).ToList();

        for (int i = 0; i < nFriends.Count; i++)
        {
            m_FriendChaseScores.Push(nFriends[i]);
        }

        m_LastBeaten = null;
        m_IsFetchInProgress = false;
        m_FriendsFetched = true;
    }

	private void AddUserToChase(List<TeamPlayerData> lUsers)
	{
		if (lUsers != null)
		{
			var nTopRun = GameStats.Get(GameStats.eGameStat.TopRun);

			// if current user has no topRun skip because of bad data
			if (nTopRun > 0)
			{
				lUsers.Add(PlayerEntry(GameStats.Get(GameStats.eGameStat.TopRun)));
			}
		}
	}

	/// <summary>
	/// The local player as a chase entry, named "You", with the given goals.
	/// </summary>
	private TeamPlayerData PlayerEntry(int lBestRunGoals)
	{
		var nUser = new TeamPlayerData();

		nUser.uid = AnonymousIdentifierManager.AnonymousIdentifier;
		nUser.fbid = FacebookLoginManager.Singleton.facebookConnectedUserId;
		nUser.bestRunGoals = lBestRunGoals;
		nUser.name = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.You);

		return nUser;
	}

    public void UpdateProgress(int lScore, int lCoins, int lDistance)
    {
        if (m_FriendChaserDisabled)
        {
            return;
        }
        m_CurrentValue = lScore;

        var nNextFriend = m_FriendChaseScores.Count > 0 ? m_FriendChaseScores.Peek() : null;

        if (nNextFriend == null)
        {
            m_CurrentlyDisplayingFriendChase = false;

            // In this class m_IsFetchInProgress makes repeated updates on an empty stack start at
            // most one request.
            _FetchNextFriends(m_CurrentValue);

			if (OnShouldHideFriendChase != null)
			{
				OnShouldHideFriendChase();
			}
        }
        else if (m_CurrentValue >= nNextFriend.bestRunGoals)
        {
            // Raising the player's own last entry instead of popping it keeps the stack non-empty,
            // so no new fetch starts.
            if(m_FriendChaseScores.Count < 2 && string.Equals(AnonymousIdentifierManager.AnonymousIdentifier, nNextFriend.uid))
			{
				// Top user is this player. Adjust HighScore and don't show chase.
				nNextFriend.bestRunGoals = m_CurrentValue;
			}
			else
			{
				m_LastBeaten = m_FriendChaseScores.Pop();

				if (OnPassedFriend != null)
				{
					OnPassedFriend(nNextFriend);
				}

				m_CurrentlyDisplayingFriendChase = false;

                if (OnShouldHideFriendChase != null)
                {
                    OnShouldHideFriendChase();
                }

                // Every fetched friend passed with no player entry: end the chase on the current
                // score, so a new fetch does not bring them back.
                if (m_FriendsFetched && m_FriendChaseScores.Count == 0)
                {
                    m_FriendChaseScores.Push(PlayerEntry(m_CurrentValue));
                }
            }
        }
        else if (m_CurrentValue > nNextFriend.bestRunGoals - m_ScoreMaximumTrail)
        {
            // The show event fires only on the change from hidden to shown; later updates just
            // keep the flag set.
            if (!m_CurrentlyDisplayingFriendChase && OnShouldShowFriendChase != null)
            {
                OnShouldShowFriendChase(nNextFriend);
            }
            m_CurrentlyDisplayingFriendChase = true;
        }
        else
        {
            // Likewise, hide fires only when the chase was showing.
            if (m_CurrentlyDisplayingFriendChase && OnShouldHideFriendChase != null)
            {
                OnShouldHideFriendChase();
            }
            m_CurrentlyDisplayingFriendChase = false;
        }
    }
}
