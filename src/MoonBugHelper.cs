/*
 * Holds fixed integer ids for debug functions and debug toggles as named constants, which gives
 * the ids readable names. FuncId values run from -1 to 31, and ToggleId values form a separate
 * numbering that starts again at 0.
 */
using UnityEngine;

public class MoonBugHelper
{
    /// <summary>
    /// The scoop-token pickup uses -1, outside the 0 to 31 run of the other function ids.
    /// </summary>
    public const int FuncId_Pickup_ScoopToken = -1;
    public const int FuncId_Optimisation = 0;
    public const int FuncId_Toggle1390Build = 1;
    public const int FuncId_EndlessOverview = 2;
    public const int FuncId_DifficultyInfo = 3;
    public const int FuncId_CameraFXDebug = 4;
    public const int FuncId_InstantiateTester = 5;
    public const int FuncId_AdMobVideo = 6;
    public const int FuncId_AdMobInterstitial = 7;
    public const int FuncId_Pickup_CoinJump = 8;
    public const int FuncId_Pickup_DoubleJump = 9;
    public const int FuncId_Pickup_RocketBoost = 10;
    public const int FuncId_Pickup_Magnet = 11;
    public const int FuncId_Pickup_MysteryBox = 12;
    public const int FuncId_Pickup_MysteryBoxGold = 13;
    public const int FuncId_Pickup_Letter = 14;
    public const int FuncId_ToggleDebugStart = 15;
    public const int FuncId_ToggleGameOverview = 16;
    public const int FuncId_KnockerLeft = 17;
    public const int FuncId_KnockerRight = 18;
    public const int FuncId_DailyEventDebugWindow = 19;
    public const int FuncId_ShowRateMe = 20;
    public const int FuncId_AddTokens = 21;
    public const int FuncId_AddManyTokens = 22;
    public const int FuncId_CompleteWeeklyHunt = 23;
    public const int FuncId_ToggleMessagemanagerMenu = 24;
    public const int FuncId_Pickup_GiftBox = 25;
    public const int FuncId_UnlockGoalTutorials = 26;
    public const int FuncId_Pickup_Invincibility = 27;
    public const int FuncId_AddTickets = 28;
    public const int FuncId_AddGold = 29;
    public const int FuncId_AddGoal = 30;
    public const int FuncId_MissionsComplete = 31;

    //Toggles
    public const int ToggleId_Invincibility = 0;
    /// <summary>
    /// The toggle ids skip 6, 7 and 9, so they do not form a contiguous range.
    /// </summary>
    public const int ToggleId_Advance = 1;
    public const int ToggleId_TopSpeed = 2;
    public const int ToggleId_DebugControls = 3;
    public const int ToggleId_SlideRunning = 4;
    public const int ToggleId_Lod = 5;
    public const int ToggleId_Everyplay = 8;
    public const int ToggleId_SFX = 10;
    public const int ToggleId_UI = 11;
    public const int ToggleId_FaceChanges = 12;
    public const int ToggleId_LaneItems = 13;
    public const int ToggleId_Decorations = 14;
    public const int ToggleId_BaseMesh = 15;
    public const int ToggleId_EndlessHUD = 16;
    public const int ToggleId_LocalNotificationTest = 17;
    public const int ToggleId_1vs1MirrorSeed = 18;
}
