/*
 * Represents this device's player: it identifies itself with the anonymous identifier, which marks
 * its PlayerData as IsMe, and SetScore reports each score to OnScoreChanged, which
 * ConnectPlayerMessages points at the channel or the bot.
 */
using FuzzNetClient;

public class OneOnOneLocalPlayer : OneOnOnePlayerBase
{
    #region Public API
    public OneOnOneLocalPlayer()
    {
        PlayerData.SetFuzzyIdentifier(AnonymousIdentifierManager.AnonymousIdentifier);

        // The Facebook ID is attached only when logged in, which also starts loading the profile
        // picture.
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            PlayerData.SetFacebookIdentifier(FacebookLoginManager.Singleton.facebookConnectedUserId);
        }

        PlayerData.Name = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.You);
        PlayerData.IsMe = true;
        PlayerData.IsBot = false;
    }

    public void SetScore(int lScore)
    {
        Score = lScore;

        if (OnScoreChanged != null)
        {
            OnScoreChanged.Invoke(Score);
        }
    }
    #endregion
}
