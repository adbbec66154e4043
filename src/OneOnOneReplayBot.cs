/*
 * Opponent that replays a recorded score timeline. Each timestamp in the BotReplay is one point,
 * and Update awards the next point once elapsed match time reaches it, then raises OnScoreChanged.
 * The bot marks itself Completed when the match timer reaches zero, and otherwise copies the
 * opponent's state.
 */
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;
using FuzzNetClient.Welrovio.BotReplay;

public class OneOnOneReplayBot : OneOnOnePlayerBase
{
    BotReplay m_Replay;
    /// <summary>
    /// This is both the next timestamp to play and, after each step, the bot's score.
    /// </summary>
    int m_Index;

    public OneOnOneReplayBot(BotReplay lReplayData)
    {
        PlayerData.Name = GenerateBotName();
        PlayerData.SetFuzzyIdentifier("ReplayBot");
        PlayerData.IsBot = true;
        PlayerData.IsMe = false;
        CurrentlyConnected = true;
        m_Index = 0;
        SetReplayData(lReplayData);
    }

    protected void SetReplayData(BotReplay lReplayData, bool lBypassTimeCheck = false)
    {
        m_Replay = lReplayData;

        if (m_Replay != null && m_Replay.Timestamps != null && !lBypassTimeCheck)
        {
            m_Index = 0;

            // Jump early to any stale timestamps at the being recorded
            // could happen in tough environments (Low framerate / high latency)
            while (m_Index < m_Replay.Timestamps.Length && m_Replay.Timestamps[m_Index] < 0.0f)
            {
                m_Index++;
            }
        }
    }

    public override void Update()
    {
        float currentDuration = MatchManager.Instance.ActiveOneOnOne.MatchDuration - MatchManager.Instance.TimeRemaining;

        // At most one point is awarded per frame, so several timestamps that are already due are
        // released over consecutive frames.
        if (m_Replay != null && m_Replay.Timestamps != null && m_Index < m_Replay.Timestamps.Length && m_Replay.Timestamps[m_Index] <= currentDuration)
        {
            Debug.Log("[Bot] Score event for timestamp: " + m_Replay.Timestamps[m_Index]);

            m_Index++;
            this.Score = m_Index;

            if (OnScoreChanged != null)
            {
                OnScoreChanged(Score);
            }
        }

        if (State != PlayerState.Completed && MatchManager.Instance.TimeRemaining <= 0.0f)
        {
            SetState(OneOnOnePlayerBase.PlayerState.Completed);
        }
    }

    public override void OpponentStateChanged(PlayerState lState)
    {
        SetState(lState);
        Debug.Log("ReplayBot state set to : " + lState);
    }
}
