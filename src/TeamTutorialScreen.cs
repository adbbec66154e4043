/// <summary>
/// The teams tutorial, shown over the team join page; the tutorial buttons wait while it is open.
/// </summary>
public class TeamTutorialScreen : UISingletonScreen<TeamTutorialScreen>
{
	protected override string m_ScreenName { get { return "InnerTeamTutorial"; } }
}
