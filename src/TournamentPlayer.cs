/*
 * Tracks one tournament participant and its last reported state. The constructor sorts the
 * identifier into three cases: the own identifier gets the local name and Facebook data, an
 * identifier starting with "BOT_" becomes a bot, and any other identifier starts an asynchronous
 * extra-data request. UpdateState applies incoming TournamentStateMessages.
 */
using UnityEngine;
using FuzzNetClient;

public class TournamentPlayer
{
    public enum TournamentState
    {
        Unknown,

        Idle,
        Ready,
        InGame,

        Abandoned,

        Eliminated
    }

    public class TournamentStateMessage : FuzzNetClientSerialisable
    {
        public string Identifier = null;

        public TournamentState State = TournamentState.Unknown;
    }

    public PlayerData PlayerData;

    private TournamentState m_CurrentState;

    public bool Connected = false;

    public TournamentPlayer(string lIdentifier)
    {
        PlayerData = new PlayerData();

        PlayerData.SetFuzzyIdentifier(lIdentifier);

        m_CurrentState = TournamentState.Unknown;

        if (PlayerData.IsMe)
        {
            if (FacebookLoginManager.Singleton.IsLoggedIn())
            {
                PlayerData.SetFacebookIdentifier(FacebookLoginManager.Singleton.facebookConnectedUserId);
            }

            PlayerData.Name = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.You);

            WaitingForOpponentData = false;
        }
        else if (lIdentifier.StartsWith("BOT_") == false)
        {
            // Reached only for an identifier that is neither the own one nor "BOT_"-prefixed;
            // stays true until the extra-data request answers.
            WaitingForOpponentData = true;

            SingletonMonoBehaviour<TournamentManager>.Instance.Utils.GetPlayerExtraData(PlayerData, delegate (bool lSuccess)
            {
                WaitingForOpponentData = false;

                if (!lSuccess)
                {
                    Debug.LogError("Failed to obtain opponent data.");
                }

            });
        }
        else
        {
            // Checked after IsMe, so the own identifier is never treated as a bot.
            PlayerData.IsBot = true;
            // Drops the four-character prefix: "BOT_X7" yields the name "X7".
            PlayerData.Name = lIdentifier.Substring(4);
        }
    }

    public bool WaitingForOpponentData { get; private set; }

    public void UpdateState(TournamentStateMessage lMessage)
    {
        m_CurrentState = lMessage.State;

        // Sets Connected only for non-final states; Abandoned or Eliminated leave it as it was
        // rather than clearing it.
        if (m_CurrentState != TournamentState.Abandoned && m_CurrentState != TournamentState.Eliminated)
        {
            Connected = true;
        }
    }

    /// <summary>
    /// For bots the stored state is ignored and the caller's lForceIfBot is returned.
    /// </summary>
    public TournamentState GetState(TournamentState lForceIfBot)
    {
        if (PlayerData.IsBot)
        {
            return lForceIfBot;
        }
        else
        {
            return m_CurrentState;
        }
    }

    public TournamentState GetState()
    {
        return m_CurrentState;
    }
}
