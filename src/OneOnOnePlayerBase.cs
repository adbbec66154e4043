/*
 * Shared base for the local, remote and bot players in a match. It holds PlayerData, score, state,
 * a connection flag and two change delegates that OneOnOneData wires together. Subclasses override
 * Update and the opponent handlers, which do nothing here.
 */
using System;

public abstract class OneOnOnePlayerBase
{
    public enum PlayerState
    {
        Unknown,
        Running,
        Completed,
        Abandoned
    }

    public delegate void PlayerScoreChangeDelegate(int lPlayerscore);
    public delegate void PlayerStateChangeDelegate(PlayerState lState);

    #region Public Vars
    public PlayerData PlayerData;

    public PlayerScoreChangeDelegate OnScoreChanged;

    public PlayerStateChangeDelegate OnStateChanged;

    public int Score = 0;

    public bool CurrentlyConnected = false;

    public PlayerState State = PlayerState.Unknown;
    #endregion

    #region Public API
    public OneOnOnePlayerBase()
    {
        PlayerData = new PlayerData();
        Score = 0;
        State = PlayerState.Unknown;
    }

    public virtual void Update() { }

    public virtual void OpponentScoreChanged(int lScore) { }

    public virtual void OpponentStateChanged(PlayerState lState) { }

    /// <summary>
    /// Stores the state, then notifies OnStateChanged if one is set.
    /// </summary>
    public virtual void SetState(PlayerState lState)
    {
        State = lState;
        if (OnStateChanged != null)
        {
            OnStateChanged(lState);
        }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Generate a random bot name for the match
    /// </summary>
    protected string GenerateBotName()
    {
        string lStringy = Guid.NewGuid().ToString ();
        int lAccumulator = 0;

        for (int i = 0; i < lStringy.Length; i++)
        {
            int lCharCode = Convert.ToInt32(lStringy[i]);
            // Characters past the middle add a power of two; C# masks an int shift count to its
            // low five bits, so '0' (code 48) gives 1 << 16 = 65536.
            if (i > lStringy.Length >> 1)
            {
                lCharCode = 1 << lCharCode;
            }
            lAccumulator += lCharCode;
        }

        // The sum becomes digits, cut to the first six or left-padded with zeros to six: 12345678
        // becomes "123456" and 4321 becomes "004321".
        lStringy = lAccumulator.ToString();

        if (lStringy.Length > 6) {
            lStringy = lStringy.Substring(0, 6);
        }
        else
        {
            lStringy = lStringy.PadLeft (6, '0');
        }

        return string.Format("Player_{0}", lStringy);
    }
    #endregion
}
