/*
 * Simulates an opponent that follows the local player's score: each player point has about a 90%
 * chance of queuing a bot point, released after a random delay of up to half a second. After the
 * player completes, a timer every 4 to 10 seconds adds a further point with about a 50% chance.
 * The bot's score never exceeds the player's score in MatchManager's active match. The owner must
 * call Update each frame, and it counts unscaled time, so Time.timeScale does not slow it.
 */
using UnityEngine;

public class OneOnOneMirrorBot : OneOnOnePlayerBase
{
    #region Private Vars
    /// <summary>
    /// Points owed to the bot but not yet scored.
    /// </summary>
    private int m_PendingScore = 0;

    private OneOnOnePlayerBase.PlayerState m_OpponentState;

    private float m_Delay = 0;

    private float m_FakeTimer = 0;
    private float m_FakeIntervalMin = 4;
    private float m_FakeIntervalMax = 10;

    private float m_RandMirrorScoreControl = .90f;      //Probablilty of bot actually scoring every time the player scores.

    private float m_RandFakeScoreControl = .5f;         //Probablilty of bot scoring every n seconds
    #endregion
    #region Public API
    public OneOnOneMirrorBot()
    {
        PlayerData.Name = GenerateBotName();
        PlayerData.SetFuzzyIdentifier("MirrorBot");
        PlayerData.IsBot = true;
        PlayerData.IsMe = false;

        CurrentlyConnected = true;
        m_FakeTimer = _GetFakeTimeInterval();
        m_PendingScore = 0;
        m_Delay = 0;
    }

    public override void Update()
    {
        base.Update();

        // The delay counts down only while points are queued; reaching zero releases one point.
        if (m_PendingScore > 0 && m_Delay > 0)
        {
            m_Delay -= Time.unscaledDeltaTime;
            if (m_Delay <= 0)
            {
                _Score();
            }
        }

        if (m_FakeTimer > 0)
        {
            m_FakeTimer -= Time.unscaledDeltaTime;
            if (m_FakeTimer <= 0)
            {
                m_FakeTimer = _GetFakeTimeInterval();

                // Random.value at or above 0.5 fires about half the time, and only once the player
                // has completed.
                if (m_OpponentState == PlayerState.Completed && Random.value >= m_RandFakeScoreControl)
                {
                    m_PendingScore++;
                    _Score();
                }
            }
        }
    }

    private void _Score()
    {
        Debug.Log(string.Format("[Bot] Score event for mirror bot. Scores = Player - {0} / Bot - {1}", SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.Score, Score));

        // Capped at the player's score: with player 5 and bot 5, Min(6, 5) leaves the bot at 5,
        // though the queued point is still used up. Score is set directly, so OnScoreChanged does
        // not fire.
        Score = Mathf.Min(Score + 1, SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.Score);

        m_PendingScore--;

        // Remaining queued points get a fresh delay, so they arrive one at a time.
        if (m_PendingScore > 0)
        {
            m_Delay = Random.Range(0f, .5f);
        }
    }

    private float _GetFakeTimeInterval()
    {
        return Random.Range(m_FakeIntervalMin, m_FakeIntervalMax);
    }

    public override void OpponentScoreChanged(int lScore)
    {
        if (Random.value < m_RandMirrorScoreControl)
        {
            m_PendingScore++;

            // A delay already running is kept, so rapid player points don't postpone the next bot
            // point.
            if (m_Delay <= 0)
            {
                m_Delay = Random.Range(0f, .5f);
            }
        }
    }

    public override void OpponentStateChanged(PlayerState lState)
    {
        m_OpponentState = lState;
        // The bot copies Running and Unknown but never Completed or Abandoned, so its own state is
        // left as it was when the player finishes or leaves.
        if (lState != PlayerState.Abandoned && lState != PlayerState.Completed)
        {
            SetState(lState);
            Debug.Log("Mirror bot state set to : " + lState);
        }
        else if (lState == PlayerState.Completed)
        {
            m_FakeTimer = _GetFakeTimeInterval();
        }
    }
    #endregion
}
