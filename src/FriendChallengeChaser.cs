/*
 * Puts one challenger's score into the friend chase ahead of the usual friend list. The
 * constructor keeps the challenger's name and result. It sets the trail to int.MaxValue so the
 * challenger can show from the start of a run. Below that result each fetch pushes a synthetic
 * challenger entry; once the result is reached, the base friend fetch takes over and the normal
 * trail returns.
 */
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.HugoTrollRace2;
using FuzzNetClient.HugoTrollRace2.FriendChallenge;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class FriendChallengeChaser : FriendChaser
{
	private int m_FriendChallengeScore;
	private string m_FriendChallengeDisplayName;
	private string m_FriendChallengeImageUrl;

	public FriendChallengeChaser(FriendChallenge lChallenge)
	{
		m_FriendChallengeDisplayName = lChallenge.Challenger.DisplayName;
		m_FriendChallengeImageUrl = lChallenge.Challenger.ImageUrl;
		m_FriendChallengeScore = lChallenge.Result;

		m_ScoreMaximumTrail = System.Int32.MaxValue;
	}

	protected override void _FetchNextFriends(int lCurrentScore)
	{
		if (m_FriendChaserDisabled)
		{
			return;
		}

		if (lCurrentScore >= m_FriendChallengeScore)
		{
			base._FetchNextFriends(lCurrentScore);

			m_ScoreMaximumTrail = SCORE_MAXIMUM_TRAIL;
		}
		else
		{
			TeamPlayerData nTeamPlayerData = new TeamPlayerData();
			nTeamPlayerData.name = m_FriendChallengeDisplayName;
			nTeamPlayerData.bestRunGoals = m_FriendChallengeScore;

			// UpdateProgress calls this when the chase stack is empty, so this entry becomes its
			// only item.
			m_FriendChaseScores.Push(nTeamPlayerData);
		}
	}
}
