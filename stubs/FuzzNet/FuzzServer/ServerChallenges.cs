// Stand-in for the game's online server: friend challenges, bot replays, the event and daily
// challenges, score challenges between friends and pokes.
using System;
using System.Collections.Generic;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.HugoTrollRace2.Challenge;
using FuzzNetClient.HugoTrollRace2.DailyChallenge;
using FuzzNetClient.HugoTrollRace2.FriendChallenge;
using FuzzNetClient.HugoTrollRace2.FriendInteraction;
using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.Challenge;
using ChallengeState = FuzzNetClient.Challenge.Core.ChallengeState;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		public partial class Player
		{
			/// <summary>
			/// Who has poked the player.
			/// </summary>
			public readonly List<string> PokedBy = new List<string>();
		}

		/// <summary>
		/// A replay and the player it came from.
		/// </summary>
		public class StoredReplay
		{
			public string Owner;
			public BotReplay Replay;
		}

		/// <summary>
		/// A score challenge on a board, sent to Recipient.
		/// </summary>
		public class StoredFriendChallenge
		{
			public string Recipient;
			public FriendChallenge Challenge;
		}

		private long m_LastChallengeId;

		/// <summary>
		/// Every friend challenge, as the server keeps it.
		/// </summary>
		public readonly List<WelrovioChallenge> Challenges = new List<WelrovioChallenge>();

		public readonly List<StoredReplay> Replays = new List<StoredReplay>();

		/// <summary>
		/// The event challenges (Resources/FuzzServer/EventChallenges): each runs for its days from
		/// the start of the server's current week (Monday, UTC).
		/// </summary>
		public ChallengeResponse EventChallenges;

		/// <summary>
		/// The daily words (Resources/FuzzServer/DailyWords), one a day of the year in turn.
		/// </summary>
		public string[] DailyWords;

		public readonly List<StoredFriendChallenge> FriendChallenges = new List<StoredFriendChallenge>();

		private void RegisterChallenges()
		{
			EventChallenges = Load<ChallengeResponse>("FuzzServer/EventChallenges");
			List<object> lWords = LoadJson("FuzzServer/DailyWords") as List<object>;
			DailyWords = lWords == null ? new string[0] : lWords.ConvertAll(w => (string)w).ToArray();

			Register<ProposeChallenge>((pRequest, pPlayer) =>
			{
				Player lChallengee = GetPlayer(pRequest.ChallengeeIdentifier);
				WelrovioChallenge lChallenge = new WelrovioChallenge
				{
					ChallengeId = ++m_LastChallengeId,
					ChallengeType = pRequest.ChallengeType,
					ChallengerIdentifier = pPlayer.Identifier,
					ChallengeeIdentifier = lChallengee.Identifier,
					State = ChallengeState.CREATED.ToString(),
					ProposedTimestamp = Now,
					Score = pRequest.Score,
					Metadata = FuzzNetClientTools.Copy(pRequest.Replay)
				};
				Challenges.Add(lChallenge);
				return null;
			});

			Register<GetWelrovioChallenges>((pRequest, pPlayer) =>
			{
				List<FuzzNetClient.Challenge.Core.Challenge> lMine = new List<FuzzNetClient.Challenge.Core.Challenge>();
				foreach (WelrovioChallenge lChallenge in Challenges)
				{
					if (lChallenge.ChallengerIdentifier == pPlayer.Identifier || lChallenge.ChallengeeIdentifier == pPlayer.Identifier)
					{
						lChallenge.Challenger = Profile(GetPlayer(lChallenge.ChallengerIdentifier));
						lChallenge.Challengee = Profile(GetPlayer(lChallenge.ChallengeeIdentifier));
						lMine.Add(lChallenge);
					}
				}
				return new GetChallengesResponse { Challenges = lMine.ToArray() };
			});

			Register<AttemptChallenge>((pRequest, pPlayer) => MoveChallenge(pRequest.ChallengeId, pPlayer, false, ChallengeState.Accepted, ChallengeState.CREATED));

			Register<RejectChallenge>((pRequest, pPlayer) => MoveChallenge(pRequest.ChallengeId, pPlayer, false, ChallengeState.REJECTED, ChallengeState.CREATED));

			Register<CompleteChallenge>((pRequest, pPlayer) =>
			{
				WelrovioChallenge lChallenge = FindChallenge(pRequest.ChallengeId);
				ChallengeState lResult = lChallenge == null ? ChallengeState.CREATED : lChallenge.Score > pRequest.Score ? ChallengeState.WIN : lChallenge.Score < pRequest.Score ? ChallengeState.LOST : ChallengeState.TIE;
				FuzzNetClientSerialisable lAnswer = MoveChallenge(pRequest.ChallengeId, pPlayer, false, lResult, ChallengeState.CREATED, ChallengeState.Accepted);
				if (lAnswer == null)
				{
					lChallenge.ChallengeeScore = pRequest.Score;
				}
				return lAnswer;
			});

			Register<AcknowledgeCompletedChallenge>((pRequest, pPlayer) =>
			{
				// A challenge left unanswered past the configuration's expiry hours is over too.
				WelrovioChallenge lChallenge = FindChallenge(pRequest.ChallengeId);
				object lHours;
				bool lExpired = lChallenge != null && GenericConfiguration != null && GenericConfiguration.TryGetValue("ChallengeExpiryTime", out lHours)
					&& Now - lChallenge.ProposedTimestamp > Convert.ToInt64(lHours) * 3600000L;
				return MoveChallenge(pRequest.ChallengeId, pPlayer, true, ChallengeState.COMPLETEACKNOWLEDGED, ChallengeState.WIN, ChallengeState.TIE, ChallengeState.LOST, ChallengeState.REJECTED, lExpired ? ChallengeState.CREATED : ChallengeState.WIN);
			});

			Register<BotReplaySubmission>((pRequest, pPlayer) =>
			{
				Replays.Add(new StoredReplay { Owner = pPlayer.Identifier, Replay = FuzzNetClientTools.Copy(pRequest.ReplayData) });
				return null;
			});

			Register<BotReplayRequest>((pRequest, pPlayer) =>
			{
				StoredReplay lFound = Replays.FindLast(r => r.Owner != pPlayer.Identifier && r.Replay.Config == pRequest.Config && r.Replay.Seed == pRequest.Seed)
					?? Replays.FindLast(r => r.Owner != pPlayer.Identifier && r.Replay.Config == pRequest.Config);
				return new BotReplayResponse { BotData = lFound == null ? null : lFound.Replay };
			});

			Register<EventChallengeRequest>((pRequest, pPlayer) =>
			{
				DateTime lToday = FuzzNetTime.UtcNow.Date;
				long lWeekStart = FuzzNetTime.DateTimeToEpoch(lToday.AddDays(-(((int)lToday.DayOfWeek + 6) % 7)));
				ChallengeResponse lResponse = FuzzNetClientTools.Copy(EventChallenges) ?? new ChallengeResponse { m_Challenges = new FuzznetChallengeBasic[0] };
				foreach (FuzznetChallengeBasic lChallenge in lResponse.m_Challenges)
				{
					FuzznetEventChallenge lEvent = lChallenge as FuzznetEventChallenge;
					if (lEvent != null)
					{
						lEvent.m_EndTime = lWeekStart + lEvent.m_EndTime - lEvent.m_StartTime;
						lEvent.m_StartTime = lWeekStart;
					}
				}
				return lResponse;
			});

			Register<DailyChallengeRequest>((pRequest, pPlayer) =>
			{
				DateTime lLocal = FuzzNetTime.UtcNow.AddMilliseconds(pRequest.TimeZoneOffset);
				if (DailyWords.Length == 0)
				{
					return new OperationFailedEntryNotFoundError("No daily words.");
				}
				return new DailyChallengeResponse
				{
					DayOfYear = lLocal.DayOfYear,
					DailyWord = DailyWords[lLocal.DayOfYear % DailyWords.Length],
					SecondsRemaining = (lLocal.Date.AddDays(1) - lLocal).TotalSeconds
				};
			});

			Register<GetFriendChallenges>((pRequest, pPlayer) =>
			{
				List<FriendChallenge> lOpen = new List<FriendChallenge>();
				foreach (StoredFriendChallenge lStored in FriendChallenges)
				{
					if (lStored.Recipient == pPlayer.Identifier && lStored.Challenge.State != HugoTrollRace2.FriendChallenge.ChallengeState.complete.ToString())
					{
						lOpen.Add(lStored.Challenge);
					}
				}
				return new GetFriendChallengesResponse { FriendChallenges = lOpen.ToArray() };
			});

			Register<CompleteFriendChallenge>((pRequest, pPlayer) =>
			{
				StoredFriendChallenge lStored = FriendChallenges.Find(c => c.Recipient == pPlayer.Identifier && c.Challenge.ChallengeId == pRequest.ChallengeId);
				if (lStored == null)
				{
					return new OperationFailedEntryNotFoundError("No such challenge.");
				}
				lStored.Challenge.State = HugoTrollRace2.FriendChallenge.ChallengeState.complete.ToString();
				return null;
			});

			Register<PokeFriend>((pRequest, pPlayer) =>
			{
				GetPlayer(pRequest.FriendIdentifier).PokedBy.Add(pPlayer.Identifier);
				return null;
			});
		}

		private WelrovioChallenge FindChallenge(long pChallengeId)
		{
			return Challenges.Find(c => c.ChallengeId == pChallengeId);
		}

		/// <summary>
		/// Moves the challenge to pTo when the player is its challenger (or challengee) and it is in
		/// one of pFrom; null on success, else the error.
		/// </summary>
		private FuzzNetClientSerialisable MoveChallenge(long pChallengeId, Player pPlayer, bool pByChallenger, ChallengeState pTo, params ChallengeState[] pFrom)
		{
			WelrovioChallenge lChallenge = FindChallenge(pChallengeId);
			if (lChallenge == null || (pByChallenger ? lChallenge.ChallengerIdentifier : lChallenge.ChallengeeIdentifier) != pPlayer.Identifier)
			{
				return new OperationFailedEntryNotFoundError("No such challenge for this player.");
			}
			if (Array.IndexOf(pFrom, (ChallengeState)Enum.Parse(typeof(ChallengeState), lChallenge.State)) < 0)
			{
				return new FuzzNetError("The challenge is " + lChallenge.State + ".");
			}
			lChallenge.State = pTo.ToString();
			return null;
		}
	}
}
