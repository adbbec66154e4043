/*
 * Represents the opponent in a realtime match; its score and state change only through messages
 * OneOnOneData forwards to ProcessIncomingMessage, and each change is passed on through
 * OnScoreChanged or OnStateChanged.
 */
using UnityEngine;
using FuzzNetClient.RealtimeChannel.Server.Channel;

public class OneOnOneRemotePlayer : OneOnOnePlayerBase
{
    #region Public API
    public OneOnOneRemotePlayer()
    {
        PlayerData.IsBot = false;
        PlayerData.IsMe = false;
    }
    #endregion
    #region Internal Methods

    public void ProcessIncomingMessage(ClientMessageContainer lMessage)
    {
        if (lMessage.Message is OneOnOneData.SyncScoreMessage)
        {
            // Score updates count only while the opponent is Running, so scores arriving before it
            // starts or after it completes are dropped.
            if (State == PlayerState.Running)
            {
                OneOnOneData.SyncScoreMessage lScoreMessage = lMessage.Message as OneOnOneData.SyncScoreMessage;

                Score = lScoreMessage.Score;

                if (OnScoreChanged != null)
                {
                    OnScoreChanged.Invoke(Score);
                }
            }
        }
        else if (lMessage.Message is OneOnOneData.SetStateMessage)
        {
            // State messages are always applied, and an empty state string becomes Unknown.
            State = (lMessage.Message as OneOnOneData.SetStateMessage).State;

            if (OnStateChanged != null)
            {
                OnStateChanged.Invoke(State);
            }
        }
    }
    #endregion
}
