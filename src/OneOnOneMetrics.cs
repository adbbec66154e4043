/*
 * Builds string parameter dictionaries for the start, end and forfeit of a 1v1 match and sends
 * them through MetricsManager as events named "OneOnOne_" plus the event kind. Some values are
 * computed at logging time from MatchManager.Instance's remaining time and active match, so they
 * describe the match only while that state is still current. Missing players or opponents are
 * reported as "error_null" rather than leaving the key out.
 */
using UnityEngine;
using System.Collections.Generic;

public static class OneOnOneMetrics
{
	private const string METRIC_EVENT_KEY = "OneOnOne";
	
	/// <summary>
	/// Enum member names become the suffix of the event name through ToString, so renaming a member
	/// changes the logged event name.
	/// </summary>
	private enum eMetricEvent
	{
		StartRun,
		EndRun,
		Forfeit
	}
	
	public static void LogStartRun(OneOnOneData data)
	{
		if (data != null)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("opponent_type", GetOpponentTypeString(data.mOpponent));
			param.Add("seed", data.MatchSeed.ToString());
			param.Add("category", data.Config.Category == null ? "error_null" : data.Config.Category.ToString());
			LogEvent(eMetricEvent.StartRun, param);
		}
	}

	public static void LogEndRun(OneOnOneData data)
	{
		if (data != null)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("match_time", data.Config.duration.ToString());
			param.Add("run_time", GetRunTimeString((int)data.Config.duration));
			// "finished" is "true" only when the timer ran out, so a run that ends with time left
			// reports "false".
			param.Add("finished", (MatchManager.Instance.TimeRemaining <= 0f ? "true" : "false"));
			param.Add("user_score", data.mPlayer == null ? "error_null" : data.mPlayer.Score.ToString());
			param.Add("opponent_score", data.mOpponent == null ? "error_null" : data.mOpponent.Score.ToString());
			param.Add("winner", GetWinnerString(data.mPlayer, data.mOpponent));
			param.Add("max_revives", data.Config.revives.ToString());
			param.Add("used_revives", GetUsedRevivesString((int)data.Config.revives));
			LogEvent(eMetricEvent.EndRun, param);
		}
	}

	public static void LogForfeit(OneOnOneData data)
	{
		if (data != null)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("remaining_time", GetTimeRemainingString());
			param.Add("user_score", data.mPlayer == null ? "error_null" : data.mPlayer.Score.ToString());
			param.Add("opponent_score", data.mOpponent == null ? "error_null" : data.mOpponent.Score.ToString());
			param.Add("winner", GetWinnerString(data.mPlayer, data.mOpponent));

			LogEvent(eMetricEvent.Forfeit, param);
		}
	}

	/// <summary>
	/// Events with no parameters are dropped. Each public logger adds at least three, so a non-null
	/// data object always produces an event.
	/// </summary>
	private static void LogEvent(eMetricEvent metricEvent, Dictionary<string, string> parameters)
	{
		if (parameters != null && parameters.Count > 0)
		{
			MetricsManager.LogEventWithParameters(
				string.Format("{0}_{1}", METRIC_EVENT_KEY, metricEvent.ToString()), 
				parameters
			);
		}
	}

	/// <summary>
	/// Equal scores, including both at zero, give "draw".
	/// </summary>
	private static string GetWinnerString(OneOnOnePlayerBase user, OneOnOnePlayerBase opponent)
	{
		string winnerString = null;
		if (user != null && opponent != null)
		{
			if (user.Score > opponent.Score)
			{
				winnerString = "user";
			}
			else if (user.Score < opponent.Score)
			{
				winnerString = "opponent";
			}
			else
			{
				winnerString = "draw";
			}
		}
		else
		{
			winnerString = "error_null";
		}
		return winnerString;
	}

	private static string GetOpponentTypeString(OneOnOnePlayerBase opponent)
	{
		string opponentString = null;
		if (opponent == null)
		{
			opponentString = "error_null";
		}
		else if (opponent is OneOnOneRemotePlayer)
		{
			opponentString = "remote_player";
		}
		else if (opponent is OneOnOneMirrorBot)
		{
			opponentString = "mirror_bot";
		}
		else if (opponent is OneOnOneReplayBot)
		{
			opponentString = "replay_bot";
		}
		else
		{
			// Any other subclass, such as the coach bot or a challenge bot, is reported as
			// "error_" followed by its type name.
			opponentString = string.Format("error_{0}",opponent.GetType().ToString());
		}
		return opponentString;
	}

	private static string GetTimeRemainingString()
	{
		// Adding 0.5 before truncating rounds non-negative times to the nearest second, so 12.6
		// becomes 13. Negative remaining time is clamped to 0.
		return Mathf.Max(0, (int)(MatchManager.Instance.TimeRemaining + 0.5f)).ToString();
	}

	private static string GetRunTimeString(int duration)
	{
		// Example: a duration of 90 with 30.4 seconds remaining gives 90 - 30 = 60.
		int runTime = duration - (int)(MatchManager.Instance.TimeRemaining + 0.5f);
		return Mathf.Max(0, runTime).ToString();
	}

	private static string GetUsedRevivesString(int maxRevives)
	{
		string usedRevivesString = null;
		if (MatchManager.Instance.ActiveOneOnOne == null)
		{
			usedRevivesString = "error_null";
		}
		else
		{
			// Example: 3 max revives with 1 still available gives "2". The value is clamped at 0
			// if more revives are available than the config allows.
			usedRevivesString = Mathf.Max(0, maxRevives - MatchManager.Instance.ActiveOneOnOne.RevivesAvailable).ToString();
		}
		return usedRevivesString;
	}

}
