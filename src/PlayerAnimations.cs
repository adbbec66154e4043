/*
 * Holds the fixed state-name strings for the player in each game situation, plus two properties
 * that choose a name at the moment they are read.
 */
using UnityEngine;

public static class PlayerAnimations
{
    /// <summary>
    /// Any boost state other than None forces the plain cycle; otherwise double jump wins over
    /// invincibility, and with neither active the plain cycle is returned.
    /// </summary>
    public static string EndlessCycle
    {
        get
        {
            return SingletonMonoBehaviour<PlayerController>.Instance.BoostState != PlayerController.eBoostState.None ? EndlessCycleDefault : PickupManager.Instance.DoubleJump ? EndlessCycleDoubleJump : PickupManager.Instance.Invincibility ? EndlessCycleInvincibility : EndlessCycleDefault;
        }
    }

    /// <summary>
    /// Each read calls Next again, so reading twice gives two separate draws from the four idle
    /// names.
    /// </summary>
    public static string FrontEndVariant
    {
        get
        {
            return p_FrontEndVariants.Next();
        }
    }

    private static readonly ShuffleBag<string> p_FrontEndVariants = new ShuffleBag<string>(new string[]
	{
		"IdleVariant01",
		"IdleVariant02",
		"IdleTwitch01",
		"IdleTwitch02"
	});

    /// <summary>
    /// The three cycle names are private and are reached only through EndlessCycle.
    /// </summary>
    private const string EndlessCycleDefault = "Cycle";

    private const string EndlessCycleDoubleJump = "CycleDoubleJump";

    private const string EndlessCycleInvincibility = "CycleInvincibility";

    public const string EndlessDuck = "Duck";

    public const string EndlessSlam = "Slam";

    /// <summary>
    /// EndlessHit has the same value as EndlessGlanceL, so a hit requests the same state as a left
    /// glance.
    /// </summary>
    public const string EndlessHit = "GlanceL";

    public const string EndlessGlanceL = "GlanceL";

    public const string EndlessGlanceR = "GlanceR";

    public const string EndlessBounceL = "BounceL";

    public const string EndlessBounceR = "BounceR";

    public const string EndlessSwitchL = "SwitchL";

    public const string EndlessSwitchR = "SwitchR";

    public const string EndlessJumpDescend = "JumpDescending";

    public const string EndlessJumpDescendOut = "JumpDescending_Out";

    public const string EndlessJumpAscend = "JumpAscending";

    public const string EndlessCoinJump = "CoinJump";

    public const string EndlessKick = "Kick";

    public const string EndlessPickup = "Pickup1";

    public const string EndlessTackleLose = "TackleLose1";

    public const string EndlessTackleWin = "TackleWin";

    public const string EndlessTackleWinOut = "TackleWin_Out";

    public const string EndlessKickCoinJump = "KickCoinJump";

    public const string EndlessTakeOff = "TakeOff";

    /// <summary>
    /// FrontEndIdle, FrontEndIn and FrontEndOut all resolve to "Idle"; giving one of them a new
    /// value leaves the others unchanged.
    /// </summary>
    public const string FrontEndIdle = "Idle";

    public const string FrontEndIn = "Idle";

    public const string FrontEndOut = "Idle";

    public const string FrontEndGameStart = "GameStart";

    public const string FrontEndGameRestart = "GameStartRestart";

    public const string HighScoreIdle = "HighScoreIdle";

    public const string HighScoreTwitch = "HighScoreTwitch";

    public const string HighScoreSuccess = "HighScore";

    public const string HighScoreEndRun = "RunEnd";

    public const string StorePurchase = "Purchase";

    /// <summary>
    /// The constant is spelt PenatlyIntro while its value is "PenaltyIntro", and callers must use
    /// the name as written.
    /// </summary>
    public const string PenatlyIntro = "PenaltyIntro";

    public const string PenaltyIdle = "PenaltyIdle";

    public const string PenaltyEnd = "PenaltyEnd";

    public const string PenaltyLoop = "PenaltyLoop";
}
