/*
 * Tutorial opponent that trails the human player. It shows a coach hint one second into the match,
 * and may add a point each time the player scores while staying one point below. It copies the
 * player's state changes except abandoning and completing.
 */
using UnityEngine;

public class OneOnOneCoachBot : OneOnOnePlayerBase
{
    /// <summary>
    /// This is static, so CurrentMatchDuration reports the duration given to the most recently
    /// constructed coach bot, for every instance.
    /// </summary>
    static int s_Duration = 0;

    public static int CurrentMatchDuration { get { return s_Duration; } }

    float lTimePlayed;

    public OneOnOneCoachBot(int lDuration) : base()
    {
        s_Duration = lDuration;

        PlayerData.Name = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Coach);
        PlayerData.SetFuzzyIdentifier("Coach");
        PlayerData.IsBot = true;
        PlayerData.IsMe = false;
        CurrentlyConnected = true;

        lTimePlayed = 0.0f;
    }

    public override void Update()
    {
        // The hint opens once: after the timer passes 1 second, this guard stops accumulating
        // time.
        if (lTimePlayed < 1.0f)
        {
            lTimePlayed += Time.deltaTime;

            if (lTimePlayed >= 1.0f)
            {
                UISingletonScreen<CoachHint>.Instance.ShowMenu();
            }
        }

        base.Update();
    }

    public override void OpponentScoreChanged(int lScore)
    {
        if (lScore < 1)
        {
            return;
        }

        // 50/50 chance to go up when the player goes up, should stay 1 below the player
        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            this.Score++;

            // Example: with the player at 3 and the bot at 2, the bot goes to 3 and is clamped
            // back to 2. When the player first reaches 1, a bot step to 1 is clamped to 0.
            if (this.Score > lScore - 1) // should always be 1 below the player score
            {
                this.Score = lScore - 1;
            }
        }
    }

    public override void OpponentStateChanged(PlayerState lState)
    {
        // Abandoned and Completed are not copied, so the bot does not leave or finish just because
        // the player did.
        if (lState != PlayerState.Abandoned && lState != PlayerState.Completed)
        {
            SetState(lState);
            UnityEngine.Debug.Log("Coach bot state set to : " + lState);
        }
    }
}
