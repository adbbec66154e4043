/// <summary>
/// The 1v1 and tournament match selection screen; opening it plays its opening advert once until
/// the flag is reset.
/// </summary>
public class OneVsOneMatchSelectionScreen : UISingletonScreen<OneVsOneMatchSelectionScreen>
{
	private bool m_AdvertShown = false;

	protected override string m_ScreenName
	{
		get { return "OneVsOneMatchSelection"; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();

		if ( !m_AdvertShown )
		{
			m_AdvertShown = true;
			ShowOneTimeOpeningAdvert();
		}
	}

	public void ResetAdvertFlag()
	{
		m_AdvertShown = false;
	}
}
