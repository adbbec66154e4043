/*
 * Runs an end-of-run screen that credits the missions completed in the last run to a level
 * progress bar, then shows the active missions and waits for the player to continue. Five nested
 * State objects form a small state machine: intro, card display, score increment, active missions
 * and outro. Update passes each frame to the current state, and Next lets the player skip the
 * current state through ForceEndState. Missions are shown in groups no larger than the card pool,
 * and each credited mission is removed from m_CompletedMissions, so card display and score
 * increment alternate until that list is empty. Hiding the screen credits any missions still
 * pending and clears the session lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoalsEndScreen : EndFlowPage<GoalsEndScreen>
{
    protected override string m_ScreenName { get { return "GoalsEndFlowInner"; } }

    [SerializeField]
    private int m_MissionCardCount = 3;

    [Header("Level")]
    [SerializeField]
    private GameObject m_LevelContainer;

    [SerializeField]
    private GameObject m_LevelSprite;
    [SerializeField]
    private GameObject m_LevelReward;

    [SerializeField]
    private UILabel m_LevelLabel;

    [SerializeField]
    private VariableSegmentedProgress m_LevelProgress;

    [Header("Completed Missions")]
    [SerializeField]
    private MissionCard m_MissionCardPrefab;
    [SerializeField]
    private UIGrid m_MissionGrid;

    [Header("Active Missions")]
    [SerializeField]
    private MissionGroupDisplay[] m_MissionGroups;
    [SerializeField]
    private UITweener[] m_ActiveMissionTweens;

    [Header("Generic")]
    [SerializeField]
    private GameObject m_ContinueContainer;

    /// <summary>
    /// Each state object is built once in Awake and reused for every showing, so each state resets
    /// its own fields in BeginState.
    /// </summary>
    private State m_IntroState;
    private State m_ShowCardsState;
    private State m_IncrementScoreState;
    private State m_ActiveMissionState;
    private State m_OutroState;

    private State m_CurrentState;

    private MissionCard[] m_UICards;
    /// <summary>
    /// Missions from the last run that have not been credited yet; CompleteMission removes entries,
    /// so the count falls to zero as the sequence runs.
    /// </summary>
    private List<Mission> m_CompletedMissions;

    private bool hasMissionsLeft
    {
        get
        {
            return m_CompletedMissions != null && m_CompletedMissions.Count > 0;
        }
    }

    public override void Awake()
    {
        base.Awake();

        // These are created after base.Awake, and each State stores GoalsEndScreen.Instance as its
        // target when it is constructed.
        m_IntroState = new IntroState();
        m_ShowCardsState = new ShowCardsState();
        m_IncrementScoreState = new IncrementScoreState();
        m_ActiveMissionState = new ActiveMissionState();
        m_OutroState = new OutroState();

        // The array always has at least one element; the loop below fills m_MissionCardCount
        // slots, e.g. three cards for the default of 3.
        m_UICards = new MissionCard[Math.Max(1, m_MissionCardCount)];

        for (int i = 0; i < m_MissionCardCount; ++i)
        {
            m_UICards[i] = Instantiate(m_MissionCardPrefab);
            m_UICards[i].gameObject.SetActive(false);
            Generic.ObjectAttach(m_UICards[i].transform, m_MissionGrid.transform);
        }

        // With hideInactive off, the grid keeps a slot for each card while it is hidden, so the
        // layout done here stays valid when cards are switched on later.
        m_MissionGrid.hideInactive = false;
        m_MissionGrid.repositionNow = true;
    }

    public override void ShowMenu()
    {
    	base.ShowMenu();
        
        m_CompletedMissions  = MissionManager.Instance.GetCompletedLastRun();

        // With nothing to show, the screen hides itself at once, and HideMenu still clears the
        // session lists.
        if (m_CompletedMissions == null || m_CompletedMissions.Count <= 0)
        {
            HideMenu();

            return;
        }

        for (int i = 0; i < m_UICards.Length; ++i)
        {
            m_UICards[i].gameObject.SetActive(false);
        }

        // Clearing this first stops ChangeState from calling EndState on a state left over from
        // the previous showing.
        m_CurrentState = null;
        ChangeState(m_IntroState);
    }

    public override void HideMenu()
    {
    	base.HideMenu();
        // Credits any missions still pending, e.g. when the screen closes partway through, before
        // the session lists are cleared.
        CompleteAllMissions();

        MissionManager.Instance.ClearSessionList();
        MissionManager.Instance.ResetSessionProgress();
    }

    public override void Next()
    {
        // While a state is running, Next only skips that state; the base page advances only when
        // there is no current state.
        if (m_CurrentState != null)
            m_CurrentState.ForceEndState();
        else
            base.Next();
    }

    void Update()
    {
        if (m_CurrentState != null)
            m_CurrentState.Update();
    }

    /// <summary>
    /// Takes missions from the front of the pending list, min(card count, remaining), e.g. 5
    /// pending with 3 cards gives the first 3. Credited missions are removed, so the next call
    /// yields the next batch; returns null when nothing is pending.
    /// </summary>
    private Mission[] GetCurrentGroup()
    {
        if (m_CompletedMissions != null && m_CompletedMissions.Count > 0)
        {
            Mission[] group = new Mission[Math.Min(m_UICards.Length, m_CompletedMissions.Count)];

            for (int i = 0; i < group.Length; ++i)
                group[i] = m_CompletedMissions[i];
            
            return group;
        }

        return null;
    }

    /// <summary>
    /// Remove returning false makes a repeat call for the same mission do nothing. When the
    /// mission's points would reach the current level threshold (e.g. score 8 + 3 points &gt;= 10)
    /// while the level is already at or above the player's max score multiplier, both mystery box
    /// counters go up before the mission is posted.
    /// </summary>
    private void CompleteMission(Mission lMission)
    {
        if  (lMission != null && m_CompletedMissions.Remove(lMission))
        {
            var haveReachedCollectableGoal = (MissionManager.Instance.CurrentScore + lMission.GetPoints()) >= MissionManager.Instance.PointsForCurrentLevel;
            if (haveReachedCollectableGoal && MissionManager.Instance.CurrentLevel >= PlayerController.Instance.m_maxScoreMultiplier)
            {
                PlayerController.Instance.SuperMysteryBoxesCollected++;
                PlayerController.Instance.MysteryBoxesCollected++;
            }
            MissionManager.Instance.PostGameComplete(lMission);
        }
    }

    private void CompleteAllMissions()
    {
        // Index 0 is always taken because each CompleteMission call removes it.
        while (m_CompletedMissions != null && m_CompletedMissions.Count > 0)
            CompleteMission(m_CompletedMissions[0]);
    }

    /// <summary>
    /// Below the max multiplier the label shows the next multiplier, e.g. level 2 shows "x3"; at or
    /// above it, the reward object is shown instead.
    /// </summary>
    private void UpdateLevelDisplay()
    {
        if (MissionManager.Instance.CurrentLevel < PlayerController.Instance.m_maxScoreMultiplier)
        {
            m_LevelLabel.text = 'x' + (MissionManager.Instance.CurrentLevel + 1).ToString();
            m_LevelLabel.gameObject.SetActive(true);
            m_LevelSprite.SetActive(true);
            m_LevelReward.SetActive(false);
        }
        else
        {
            m_LevelLabel.gameObject.SetActive(false);
            m_LevelSprite.SetActive(false);
            m_LevelReward.SetActive(true);
        }

    }

    /// <summary>
    /// The old state is ended before the new one begins, so EndState cleanup runs before the next
    /// BeginState.
    /// </summary>
    private void ChangeState(State lNewState)
    {
        if (m_CurrentState != null)
            m_CurrentState.EndState();

        if (lNewState != null)
        {
            m_CurrentState = lNewState;
            m_CurrentState.BeginState();
        }
    }

    /// <summary>
    /// The screen calls BeginState on entry, Update every frame, ForceEndState when Next is
    /// pressed, and EndState when ChangeState leaves the state.
    /// </summary>
    private abstract class State
    {
        protected GoalsEndScreen target { get; private set; }

        public State()
        {
            target = GoalsEndScreen.Instance;
        }

        public abstract void BeginState();

        public abstract void Update();

        public abstract void ForceEndState();

        public abstract void EndState();
    }

    private class IntroState : State
    {
        /// <summary>
        /// Unscaled seconds: the bar fills at 0.35 s, and at 0.75 s the level panel appears and the
        /// cards state begins.
        /// </summary>
        const float SHOW_SCORE_TIME  = 0.35f;
        const float SHOW_LEVEL_TIME = 0.75f;

        private float m_CurrentTime;

        public IntroState()
            : base()
        {
        }

        public override void BeginState()
        {
            target.m_ContinueContainer.SetActive(false);
            target.m_LevelContainer.SetActive(false);

            target.UpdateLevelDisplay();

            UIUtil.ResetDisableTweens(target.m_ActiveMissionTweens);

            target.m_LevelProgress.SegmentCount = 0;
            target.m_LevelProgress.Value = 0;

            m_CurrentTime = 0.0f;
        }

        public override void Update()
        {
            // Unscaled time keeps the intro running when Time.timeScale is zero.
            m_CurrentTime += Time.unscaledDeltaTime;

            if (m_CurrentTime >= SHOW_SCORE_TIME)
            {
                target.m_LevelProgress.SegmentCount = MissionManager.Instance.PointsForCurrentLevel;
                target.m_LevelProgress.Value = MissionManager.Instance.CurrentScore;
            }

            if (m_CurrentTime >= SHOW_LEVEL_TIME)
            {
                target.m_LevelContainer.SetActive(true);

                target.ChangeState(target.m_ShowCardsState);
            }
        }

        public override void ForceEndState()
        {
            target.ChangeState(target.m_ShowCardsState);
        }

        /// <summary>
        /// Repeats the fill and reveal, so skipping early ends in the same display as waiting for
        /// the timer.
        /// </summary>
        public override void EndState()
        {
            target.m_LevelProgress.SegmentCount = MissionManager.Instance.PointsForCurrentLevel;
            target.m_LevelProgress.Value = MissionManager.Instance.CurrentScore;

            target.m_LevelContainer.SetActive(true);
        }
    }

    private class ShowCardsState : State
    {
        /// <summary>
        /// Card i starts its tween-in after i * 0.15 s, e.g. the third card starts after 0.30 s;
        /// the tween-out uses a shared 0.5 s delay.
        /// </summary>
        const float TWEEN_IN_DELAY_INC = 0.15f;
        const float TWEEN_OUT_DELAY = 0.5f;

        public ShowCardsState()
            : base()
        {
        }

        public override void BeginState()
        {
            // The group is not null here, because ShowMenu returns early when the list is empty
            // and IncrementScoreState enters this state only while missions remain.
            Mission[] group = target.GetCurrentGroup();

            MissionCard card = null;
            EventDelegate callback = new EventDelegate(OnTweenInFinished);

            for (int i = 0; i < group.Length; ++i)
            {
                card = target.m_UICards[i];

                card.Init(group[i], null, true);
                card.gameObject.SetActive(true);

                // Even-index cards spin in from +150 degrees and odd-index cards from -150
                // degrees, starting at double scale and fully transparent.
                card.TweenRotation(150.0f * ((i & 1) == 0 ? 1.0f : -1.0f), 0.0f, i * TWEEN_IN_DELAY_INC);
                card.TweenScale(Vector2.one * 2.0f, Vector2.one, i * TWEEN_IN_DELAY_INC);
                // Only the last card, which has the longest delay, carries the callback that
                // starts the tween-out.
                card.TweenAlpha(0.0f, 1.0f, i * TWEEN_IN_DELAY_INC, (i == group.Length - 1 ? callback : null));
            }
        }

        private void OnTweenInFinished()
        {
            MissionCard card = null;
            EventDelegate callback = new EventDelegate(OnTweenOutFinished);

            for (int i = 0; i < target.m_MissionCardCount; ++i)
            {
                card = target.m_UICards[i];

                // Each card spins back out toward the angle it came from, shrinks to zero and
                // fades.
                card.TweenRotation(0.0f, 150.0f * ((i & 1) == 0 ? 1.0f : -1.0f), TWEEN_OUT_DELAY);
                card.TweenScale(Vector2.one, Vector2.zero, TWEEN_OUT_DELAY);
                card.TweenAlpha(1.0f, 0.0f, TWEEN_OUT_DELAY, (i == 0 ? callback : null));
            }
        }

        private void OnTweenOutFinished()
        {
            // The group shown is still pending here; IncrementScoreState credits it.
            target.ChangeState(target.m_IncrementScoreState);
        }

        public override void Update()
        {
        }

        /// <summary>
        /// Skipping credits every pending mission at once, sets the bar to its final values and
        /// bypasses the score animation.
        /// </summary>
        public override void ForceEndState()
        {
            target.CompleteAllMissions();
            target.UpdateLevelDisplay();

            target.m_LevelProgress.SegmentCount = MissionManager.Instance.PointsForCurrentLevel;
            target.m_LevelProgress.Value = MissionManager.Instance.CurrentScore;

            target.ChangeState(target.m_ActiveMissionState);
        }

        public override void EndState()
        {
            for (int i = 0; i < target.m_MissionCardCount; ++i)
                target.m_UICards[i].gameObject.SetActive(false);
        }


    }

    private class IncrementScoreState : State
    {
        /// <summary>
        /// The bar advances one point per 0.25 s tick.
        /// </summary>
        private const float INCREMENT_TIME = 0.25f;

        private float m_IncrementTimer;
        private int m_IncreaseAmount;

        public IncrementScoreState()
            : base()
        {
        }

        /// <summary>
        /// Credits the whole group to MissionManager straight away and keeps the sum of its points,
        /// which the bar then shows one point per tick, e.g. missions worth 2 and 3 take 5 ticks or
        /// 1.25 s.
        /// </summary>
        public override void BeginState()
        {
            Mission[] group = target.GetCurrentGroup();

            m_IncrementTimer = 0.0f;
            m_IncreaseAmount = 0;
            
            for (int i = 0; i < group.Length; ++i)
            {
                m_IncreaseAmount += group[i].GetPoints();
                target.CompleteMission(group[i]);
            }
        }

        public override void Update()
        {
            if ((m_IncrementTimer += Time.unscaledDeltaTime) >= INCREMENT_TIME)
            {
                m_IncrementTimer = 0.0f;

                // A full bar is checked before any decrement, so the tick after the bar fills only
                // resets it to the next level's segment count and plays the level tweens.
                if (target.m_LevelProgress.Value == target.m_LevelProgress.SegmentCount)
                {
                    target.UpdateLevelDisplay();

                    target.m_LevelProgress.SegmentCount = MissionManager.Instance.PointsForCurrentLevel;
                    target.m_LevelProgress.Value = 0;

                    UIUtil.PlayTweens(target.m_LevelContainer, true);
                }
                else if (m_IncreaseAmount <= 0)
                {
                    if (target.hasMissionsLeft)
                        target.ChangeState(target.m_ShowCardsState);
                    else
                        target.ChangeState(target.m_ActiveMissionState);
                }
                else
                {
                    --m_IncreaseAmount;
                    ++target.m_LevelProgress.Value;
                }
            }
        }

        public override void ForceEndState()
        {
            target.CompleteAllMissions();
            target.UpdateLevelDisplay();

            target.m_LevelProgress.SegmentCount = MissionManager.Instance.PointsForCurrentLevel;
            target.m_LevelProgress.Value = MissionManager.Instance.CurrentScore;

            target.ChangeState(target.m_ActiveMissionState);
        }

        public override void EndState()
        {
        }
    }

    private class ActiveMissionState : State
    {
        public ActiveMissionState()
            : base()
        {
        }

        public override void BeginState()
        {
            // Display groups are paired with active mission groups by index, so GetActiveMissions
            // must return at least as many groups as m_MissionGroups holds.
            MissionGroup[] missionGroups = MissionManager.Instance.GetActiveMissions();

            for (int i = 0; i < target.m_MissionGroups.Length; ++i)
                target.m_MissionGroups[i].Init(missionGroups[i].Missions, false, false);

            UIUtil.PlayTweens(target.m_ActiveMissionTweens);
            // Replaces the longest tween's finish handlers, so the outro starts only after every
            // active-mission tween has played.
            UIUtil.GetMaxTimeTween(target.m_ActiveMissionTweens).onFinished = new List<EventDelegate>() { new EventDelegate(OnTweenInFinished) };
        }

        private void OnTweenInFinished()
        {
            target.ChangeState(target.m_OutroState);
        }

        public override void Update()
        {
        }

        public override void ForceEndState()
        {
            // Tweens are finished at once so the panels stay in their final positions when
            // skipped.
            UIUtil.FinishTweens(target.m_ActiveMissionTweens);
            target.ChangeState(target.m_OutroState);
        }

        public override void EndState()
        {
        }
    }

    private class OutroState : State
    {
        public OutroState()
            : base()
        {
        }

        public override void BeginState()
        {
            // ForceEndState here hides the menu, so the next Next press closes the screen.
            target.m_ContinueContainer.SetActive(true);
        }

        public override void Update()
        {
        }

        public override void ForceEndState()
        {
            target.HideMenu();
        }

        public override void EndState()
        {
        }
    }
}
