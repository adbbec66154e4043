using UnityEngine;

/// <summary>
/// The penalty shootout screen, opened to play the run's mystery boxes and the daily kicks. Each
/// kick opens a box: one for each box the run brought (its super boxes first), else one for the
/// daily or video shootout that opened the page. When none is left the kicks' purchase screen
/// shows over the page; coming back from it (PlayAgain or a free shootout) gives one kick more.
/// </summary>
public class PenaltyShootoutPage : UISingletonScreen<PenaltyShootoutPage>
{
	/// <summary>
	/// Shows what the last kick won.
	/// </summary>
	[SerializeField]
	private UILabel m_PrizeLabel = null;

	/// <summary>
	/// The kicks left that are not the run's boxes.
	/// </summary>
	private int m_Kicks = 0;

	protected override string m_ScreenName { get { return "InnerPenaltyShootout"; } }

	public override void ShowMenu()
	{
		m_Kicks = PlayerController.Instance.MysteryBoxesCollected > 0 ? 0 : 1;
		m_PrizeLabel.text = string.Empty;
		base.ShowMenu();
	}

	/// <summary>
	/// Opens a box: draws its prize, credits it and shows it; the run's boxes are spent first.
	/// </summary>
	public void Kick()
	{
		PlayerController lPlayer = PlayerController.Instance;
		MysteryBoxManager.EMysteryBoxType lType = lPlayer.SuperMysteryBoxesCollected > 0 ? MysteryBoxManager.EMysteryBoxType.Super : MysteryBoxManager.EMysteryBoxType.Standard;
		if (lPlayer.MysteryBoxesCollected > 0)
		{
			lPlayer.MysteryBoxesCollected--;
			lPlayer.SuperMysteryBoxesCollected = Mathf.Max(0, lPlayer.SuperMysteryBoxesCollected - 1);
		}
		else
		{
			m_Kicks--;
		}

		MysteryBoxPrizeDistribution.MysteryBoxPrize lPrize = MysteryBoxManager.Instance.GenerateRandomPrize(lType);
		MysteryBoxManager.Instance.RewardPlayerForPrize(lPrize);
		m_PrizeLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MysteryBox_Prize), lPrize.quantityAwarded,
			LocalisationManager.Instance.GetLocalisationPlural(lPrize.m_Id, lPrize.quantityAwarded));

		if (lPlayer.MysteryBoxesCollected == 0 && m_Kicks < 1)
		{
			// The kick that PlayAgain or a free shootout brings when the purchase screen hides.
			m_Kicks = 1;
			UISingletonScreen<DailyShootoutPurchase>.Instance.ShowMenu();
		}
	}
}
