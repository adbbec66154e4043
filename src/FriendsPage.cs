/*
 * Builds the friends leaderboard and handles two per-friend actions on it. Once connected, it
 * fetches the friends' scores and then their run counts, and rebuilds the grid with one tile per
 * score. Each tile gets the run counter whose user identifier matches that entry. Poke sends a
 * request to the friend, records the time locally and hides the pressed button. Collect sends a
 * request and, on success, grants coins, zeroes the counter and refreshes the tile. Both actions
 * are bound by method name through EventDelegate, so OnPoke and OnCollect must keep their names
 * and single parameter.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient.Bulletins;
using FuzzNetClient.Impl;
using FuzzNetClient.Leaderboards.Standard;
using UnityEngine;

using Random = UnityEngine.Random;
using Local = LocalisationEnum;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;
using Meta = SingletonMonoBehaviour<MissionManager>;
#pragma warning disable 108
public class FriendsPage : SocialPageBase
{
	[HeaderAttribute("-= Colours =-")] 
	[SerializeField]
	protected ColourData					m_RowColour =			new ColourData {
																	BgColor = new Color(0.77f, 0.77f, 0.77f, 1),
																	FgColor = new Color(1, 1, 1, 1)
																};

    [SerializeField]
    protected ColourData					m_MeRowColour =			new ColourData
                                                                {
                                                                    BgColor = new Color(0.33f, 0.41f, 0.8f, 1),
                                                                    FgColor = new Color(1, 1, 1, 1)
                                                                };

    /// <summary>
    /// Distance the grid is moved down after each rebuild, once its position has been reset.
    /// </summary>
    [SerializeField]
    private float m_RepositionOffset;

    protected override void OnConnected()
	{
        base.OnConnected();

        // Run counts are requested only after scores arrive. A null from either request shows the
        // same refresh error and returns, so the grid is not rebuilt and the loading indicator
        // stays visible.
        LeaderboardHelper.GetFriendsLeaderboard(true, lScores =>
        {
            if (lScores == null)
            {
                _DisplayError(LocMan.Instance.GetLocalisation(Local.Error_LeaderboardRefreshing));
                return;
            }

            LeaderboardHelper.GetFriendsRunCounts(lRuns =>
            {
                if (lRuns == null)
                {
                    _DisplayError(LocMan.Instance.GetLocalisation(Local.Error_LeaderboardRefreshing));
                    return;
                }

                _GenerateFriendsLeaderboardContent(lScores, lRuns);
            });

        });
    }

	private void _GenerateFriendsLeaderboardContent(LeaderboardEntry[] lScores, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.FriendRunCounter[] lRunCounts)
	{
		// Existing rows are destroyed first, so repeated connections rebuild the list rather than
		// append to it.
		m_FFGrid.transform.DestroyChildren();
		for(int i = 0 ; i < lScores.Length; i++) 
		{
			LeaderboardEntry lEntry =	lScores[i];
			GameObject lRowGO =			Instantiate(m_ListTemplate);
			lRowGO.name =				"LBEntry_" + i;
			
			lRowGO.transform.ObjectAttach(m_FFGrid.transform);

			FuzzNetClient.HugoTrollRace2.LeaderboardOverride.FriendRunCounter lFriendRunCounter = null;
            // Linear ordinal match on user identifier. If no counter matches, the counter stays
            // null, the tile shows 0 runs and no poke is offered.
            for (int j = 0; j < lRunCounts.Length; ++j)
	        {
	            if (lRunCounts[j].User.Identifier.Equals(lScores[i].User.Identifier, StringComparison.Ordinal))
	            {
	                lFriendRunCounter = lRunCounts[j];
	                break;
	            }
	        }

		    RunCountLeaderboardTile lScoreTile = lRowGO.GetComponent<RunCountLeaderboardTile>();

            // The counter is stored as the delegate's first parameter and passed back to OnCollect
            // or OnPoke on click. Collect is always supplied, even when the counter is null.
            EventDelegate lCollect = new EventDelegate(this, "OnCollect");
		    lCollect.parameters[0].value = lFriendRunCounter;

            EventDelegate lPoke = new EventDelegate(this, "OnPoke");
		    lPoke.parameters[0].value = lFriendRunCounter;

		    // Poke is withheld when there is no counter or no identifier, because OnPoke reads the
		    // friend's identifier straight from the counter.
		    if ( lFriendRunCounter == null || lFriendRunCounter.User == null || string.IsNullOrEmpty(lFriendRunCounter.User.Identifier))
		    {
		        lPoke = null;
		    }

            ColourData bColour = lEntry.IsMe ? m_MeRowColour : m_RowColour;
            // Rank is the position in the score array plus one, so the first entry shows 1.
            lScoreTile.Init(lEntry, (lFriendRunCounter == null) ? 0 : lFriendRunCounter.Count, i + 1, lCollect, lPoke, this);
		}

		// The drag control is switched on only when there is at least one row. It is never
		// switched off here.
		if(lScores.Length > 0)
		{
			m_DragControll.SetActive(true);
		}
		
		m_ItemTable.Reposition();
		m_FFGrid.ResetPosition();
        m_FFGrid.transform.localPosition -= Vector3.up * m_RepositionOffset;
		m_LoadingIndicator.SetActive(false);
	}

	/// <summary>
	/// Runs from a tile's poke button, which is only wired when the counter has a non-empty
	/// identifier.
	/// </summary>
	public void OnPoke(FuzzNetClient.HugoTrollRace2.LeaderboardOverride.FriendRunCounter lFriendRunCounter)
	{
	    string lFriendIdentifier = lFriendRunCounter.User.Identifier;

        string lMyName;
        User.Instance.GetSetting("FacebookName", out lMyName);
        string lPokeMessage = string.Format(LocMan.Instance.GetLocalisation(Local.PokeMessage), lMyName);

        var lPokeRequest = new FuzzNetClient.HugoTrollRace2.FriendInteraction.PokeFriend(lFriendIdentifier)
                           {
                               fuzznetRequestCompleteCallback = (FuzzNetClient.FuzzNetRequest lReq) =>
                               {
                                    // The option sent with the request reports network errors as
                                    // FuzzNet errors. Either that or a missing response counts as
                                    // failure, which is logged as a "PokeFriendFailed" metric with
                                    // no mission progress.
                                    if (lReq.fuzznetResponse == null || lReq.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
                                    {
                                        Debug.LogError("Could not poke friend. " + lReq.fuzznetError.message);
                                        string text = "PokeFriendFailed";
                                        var lEventParams = new Dictionary<string, string>();
                                        lEventParams.Add("Error Message", lReq.fuzznetError.message);
                                        MetricsManager.LogEventWithParameters(text, lEventParams, false);
                                        return;
                                    }

                                    Meta.Instance.IncrementMissionScore(Mission.EObjectiveType.k_pokeFriends, 1);

                                    MetricsManager.LogEvent("PokeFriend", false, true);
                                    return;
                               }
                           };
        GameController.Instance.fuzzNetter.Send(lPokeRequest, new FuzzNetClient.BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });

        // The time is written as soon as the request is sent, without waiting for the reply. Its
        // value is milliseconds since the Unix epoch, and the key is per friend, as in "LastPoke-"
        // followed by the identifier.
        User.Instance.SetSetting(string.Format("{0}-{1}","LastPoke", lFriendIdentifier), (long)(FuzzNetClient.FuzzNetTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        // The pressed button loses its handlers and is hidden, so the same tile cannot poke twice.
        UIButton.current.onClick.Clear();
        UIButton.current.gameObject.SetActive(false);
        }

	void OnCollect(FuzzNetClient.HugoTrollRace2.LeaderboardOverride.FriendRunCounter lFriendRunCounter)
	{
	    // The pressed button is kept here because the completion callback runs later and needs it
	    // to find the tile to refresh.
	    UIButton activeButton = UIButton.current;
        var lCollect = new FuzzNetClient.HugoTrollRace2.LeaderboardOverride.CollectFriendRaceCount
		{
            Identifiers = new[] { lFriendRunCounter.User.Identifier },
            fuzznetRequestCompleteCallback = (lReq) =>
            {
                if(lReq.fuzznetError != null)
                {
                    MoonBug.LogWarning("[Leaderboards]Error collecting from friend: " + lReq.fuzznetError.message);
                    return;
                }

                // On success, a fixed 250 coins are granted per collect. The counter is zeroed and
                // the tile is redrawn with 0 runs, which keeps the data and display in step.
                int coinsFromCollect = 250;
                lFriendRunCounter.Count = 0;
                
                User.Instance.IncrementSetting("Currency_Coins", coinsFromCollect);
                Meta.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectFriendCoins, 1);

                var lRunCount = activeButton.GetComponentInParent<RunCountLeaderboardTile>();
                lRunCount.RefreshRuns(0);
            }
        };

        GameController.Instance.fuzzNetter.Send(lCollect, new FuzzNetClient.BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
    }
}
