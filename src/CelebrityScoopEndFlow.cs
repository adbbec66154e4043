/*
 * Closes the weekly-hunt results screen in two stages. First it waits for every child progress bar
 * to finish animating. Then it offers any pending weekly or overall prize in a popup before
 * letting the player move on. ShowMenu clears the proceed flag, the next-frame hook collects the
 * bars and starts the polling coroutine, and that coroutine sets the flag again when it finishes.
 * Collect handles the popup button according to which layout is showing, and Next either cuts
 * running bar animations short or advances the flow.
 */
using System.Collections;
using UnityEngine;

public class CelebrityScoopEndFlow : EndFlowPage<CelebrityScoopEndFlow>
{
    #region Unity Editor Fields

    [SerializeField]
    private GameObject m_WeeklyPopup;

    [SerializeField]
    private UISprite m_WeeklyPrizeSprite;

    [SerializeField]
    private UILabel m_WeeklyPrizeLabel;

    [SerializeField]
    private GameObject m_GrandPrizeLayout;

    [SerializeField]
    private GameObject m_StandardLayout;

    #endregion Unity Editor Fields

    #region Instance Members

    /// <summary>
    /// Filled from the child hierarchy when the screen appears, or lazily by Next if Next runs
    /// first.
    /// </summary>
    private ClippedProgressBar[] m_ProgBars;

    /// <summary>
    /// Gates base.Next; it is false from ShowMenu until the bar wait finishes or the grand prize is
    /// equipped.
    /// </summary>
    private bool m_AbleToProceed;

    #endregion Instance Members

    #region UISingletonScreen Members

    protected override string m_ScreenName
    {
        get { return "InnerScoopEndFlow"; }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        m_AbleToProceed = false;
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        m_ProgBars = GetComponentsInChildren<ClippedProgressBar>();

        StartCoroutine(_WaitForBarAnimations());
    }

    private IEnumerator _WaitForBarAnimations()
    {
        bool lAnimating = true;
        // Polls once per frame; the loop exits only after a whole pass finds no bar animating, and
        // it still yields that frame first.
        while (lAnimating)
        {
            lAnimating = false;
            for (int i = 0; i < m_ProgBars.Length; i++)
            {
                if (m_ProgBars[i].IsAnimating)
                {
                    lAnimating = true;
                    break;
                }
            }

            yield return null;
        }

        // A pending weekly prize takes priority; the overall prize is offered here only when no
        // weekly prize is waiting, and otherwise after the weekly one is collected.
        if (SingletonMonoBehaviour<WeeklyHuntManager>.Instance.WaitingToAwardPrize)
        {
            DisplayWeeklyPrizeCollect();
        }
        else if (SingletonMonoBehaviour<WeeklyHuntManager>.Instance.WaitingToAwardOverallPrize)
        {
            DisplayOverallPrizeCollect();
        }

        m_AbleToProceed = true;
    }

    private void DisplayWeeklyPrizeCollect()
    {
        m_StandardLayout.SetActive(true);
        m_GrandPrizeLayout.SetActive(false);

        int lCurrentWeek = SingletonMonoBehaviour<WeeklyHuntManager>.Instance.GetCurrentWeek();
        m_WeeklyPrizeSprite.spriteName = SingletonMonoBehaviour<WeeklyHuntManager>.Instance.GetPrizeImage(lCurrentWeek);
        m_WeeklyPrizeLabel.text = string.Format("x{0}", SingletonMonoBehaviour<WeeklyHuntManager>.Instance.GetPrizeQuantity(lCurrentWeek));
        m_WeeklyPopup.SetActive(true);
    }

    private void DisplayOverallPrizeCollect()
    {
        m_StandardLayout.SetActive(false);
        m_GrandPrizeLayout.SetActive(true);
        m_WeeklyPopup.SetActive(true);
    }

    #endregion UISingletonScreen Members

    #region Button Pressed Routines

    public void Collect()
    {
        if (m_StandardLayout.activeInHierarchy)
        {
            SingletonMonoBehaviour<WeeklyHuntManager>.Instance.CollectPrize();
            m_WeeklyPopup.SetActive(false);

            // After the weekly prize, the grand prize popup follows straight away only if the
            // overall hunt is complete and the reward product is not yet owned.
            if (SingletonMonoBehaviour<WeeklyHuntManager>.Instance.IsOverallComplete() && !SingletonMonoBehaviour<User>.Instance.CheckPurchase(
                SingletonMonoBehaviour<WeeklyHuntManager>.Instance.RewardProduct.ItemId))
            {
                DisplayOverallPrizeCollect();
            }
        }
        else if (m_GrandPrizeLayout.activeInHierarchy)
        {
            SingletonMonoBehaviour<WeeklyHuntManager>.Instance.EquipReward(SingletonMonoBehaviour<WeeklyHuntManager>.Instance.RewardProduct);
            m_WeeklyPopup.SetActive(false);

            // Set directly so Next can advance even if the bar wait has not yet finished.
            m_AbleToProceed = true;
            Next();
        }
    }

    public override void Next()
    {
        if (m_ProgBars == null)
        {
            m_ProgBars = GetComponentsInChildren<ClippedProgressBar>();
        }

        // A press while any bar is still animating snaps all bars to their end and returns without
        // advancing; a second press then proceeds.
        bool lAnimating = false;
        for (int i = 0; i < m_ProgBars.Length; i++)
        {
            if (m_ProgBars[i].IsAnimating)
            {
                lAnimating = true;
                m_ProgBars[i].ForceAnimationEnd();
            }
        }

        //this allows us to end the animation without proceeding
        if (!lAnimating && m_AbleToProceed)
            base.Next();
        else
            Debug.Log("Skipped animation of progress bars");
    }
    #endregion Button Pressed Routines
}
