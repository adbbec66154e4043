/*
 * Shows the coach-mode hint screen with the current match duration in its localised text, and
 * moves the FTUX stage to Practice when shown. The back button is ignored while it is open.
 */
using UnityEngine;

using Local = LocalisationEnum;
using User = SingletonMonoBehaviour<User>;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;

public class CoachHint : UISingletonScreen<CoachHint>
{
	[SerializeField]
    private UILabel m_Label;

    protected override string m_ScreenName { get { return "CoachHintInner"; } }

    public override void ShowMenu()
	{
        m_Label.text = string.Format(LocMan.Instance.GetLocalisation(Local.FTUX_CoachMode), OneOnOneCoachBot.CurrentMatchDuration);

        FTUX.Level = FTUX.Stage.Practice;

		base.ShowMenu();
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}

    protected override void BackButton()
    {
    }


}
