/// <summary>
/// The penalty shootout screen, opened to play the run's mystery boxes and the daily kicks.
/// </summary>
public class PenaltyShootoutPage : UISingletonScreen<PenaltyShootoutPage>
{
	protected override string m_ScreenName { get { return "InnerPenaltyShootout"; } }
}
