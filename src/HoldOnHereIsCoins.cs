/*
 * Popup that tells the player how many coins they get toward a match entry. SetCoins must be
 * called before showing it, because that sets both the amount granted and the text. Collecting
 * adds those coins, sets the FTUX stage to CoachMatch and closes the popup.
 */
using UnityEngine;

#pragma warning disable
using Local = LocalisationEnum;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;

public class HoldOnHereIsCoins : UISingletonScreen<HoldOnHereIsCoins>
{

	private int m_Coins;

	[SerializeField]
	private UILabel m_CoinsAmount;


	protected override string m_ScreenName { get { return "HoldOnHereIsCoinsInner"; } }

	public override void ShowMenu()
	{
		base.ShowMenu();
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}

    /// <summary>
    /// Back acts like tapping collect, so the coins are always granted when the popup closes.
    /// </summary>
    protected override void BackButton()
    {
		Collect();
    }

    public void Collect()
    {
        FTUX.Level = FTUX.Stage.CoachMatch;

        User.Instance.IncrementSetting("Currency_Coins", m_Coins);

		HideMenu();
    }

	public void SetCoins(int lCoins)
	{
		m_Coins = lCoins;

		m_CoinsAmount.text = string.Format(LocMan.Instance.GetLocalisation(Local.FTUX_CoinsToPlay), lCoins);
	}
}
