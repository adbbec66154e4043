using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.Challenge;

/// <summary>
/// The opponent of a received challenge: plays back the challenger's recorded run, the challenge's
/// replay (its Metadata); with no challenge (a new one) it scores nothing.
/// </summary>
public class ChallengeBot : OneOnOneReplayBot
{
	public FuzzNetClient.Challenge.Core.Challenge Challenge { get; private set; }

	public ChallengeBot(WelrovioChallenge pChallenge)
		: base(pChallenge != null ? pChallenge.Metadata as BotReplay : null)
	{
		Challenge = pChallenge;
	}
}
