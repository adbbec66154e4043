/*
 * Shows one challenge reward inside the reward list. Init copies the DataPack's name, summary and
 * amount into labels, and parses the reward type to show the matching icon and prepare a share
 * text. It shows the share button only when the Facebook SDK reports a login. Pressing share posts
 * a feed entry: ordinary rewards use the prepared text, while friend-challenge rewards use a
 * localised gloat naming the active challenger. _FacebookCallback then shows an error message or
 * hides the button.
 */
using UnityEngine;
using Facebook.Unity;

public class ChallengeRewardTile : MonoBehaviour
{
    /// <summary>
    /// Data for one tile, passed through ChallengeRewardScreen to Init; m_Reward carries the reward
    /// type name and amount.
    /// </summary>
    public class DataPack
    {
        public string m_ChallengeName;
        public string m_ChallengeSummary;
        public FuzzNetClient.HugoTrollRace2.Challenge.FuzznetChallengeReward m_Reward;
        public bool m_WasFriendChallengeReward;
    }

    [Header("-Labels-")]
    public UILabel m_ChallengeName;
    public UILabel m_ChallengeSummary;
	public UILabel m_ValueLabel;

    [Header("-Icons-")]
    public GameObject m_CoinsIcon;
    public GameObject m_GemsIcon;
    public GameObject m_BoostsIcon;
    public GameObject m_BoardsIcon;

    [Header("-Other-")]
    public UIButton m_ShareButton;
    /// <summary>
    /// Share text for ordinary rewards, set by Init from the parsed type. A type outside the four
    /// handled cases leaves it unchanged.
    /// </summary>
    string m_ShareMessage;
    DataPack m_DataPack;

    public void Init(DataPack lData)
    {
        m_DataPack = lData;

        m_ChallengeName.text = m_DataPack.m_ChallengeName;
        m_ChallengeSummary.text = m_DataPack.m_ChallengeSummary;
		m_ValueLabel.text = m_DataPack.m_Reward.m_RewardValue.ToString();

        // The type string is parsed by name. Each handled case turns on exactly one icon and turns
        // off the other three.
        ChallengeManager.ChallengeRewardType type = (ChallengeManager.ChallengeRewardType)System.Enum.Parse(typeof(ChallengeManager.ChallengeRewardType), m_DataPack.m_Reward.m_RewardType);
		switch (type)
		{
            case ChallengeManager.ChallengeRewardType.Boosts:
                m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue + " Boosts from a Hugo Troll Race Challenge!";

                m_CoinsIcon.SetActive(false);
                m_GemsIcon.SetActive(false);
                m_BoostsIcon.SetActive(true);
                m_BoardsIcon.SetActive(false);
                break;
            case ChallengeManager.ChallengeRewardType.Coins:
                m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue + " Coins from a Hugo Troll Race Challenge!";

                m_CoinsIcon.SetActive(true);
                m_GemsIcon.SetActive(false);
                m_BoostsIcon.SetActive(false);
                m_BoardsIcon.SetActive(false);
                break;
            case ChallengeManager.ChallengeRewardType.Gems:
                m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue + " Gems from a Hugo Troll Race Challenge!";

                m_CoinsIcon.SetActive(false);
                m_GemsIcon.SetActive(true);
                m_BoostsIcon.SetActive(false);
                m_BoardsIcon.SetActive(false);
                break;
            case ChallengeManager.ChallengeRewardType.Skateboards:
                m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue + " Skateboards from a Hugo Troll Race Challenge!";

                m_CoinsIcon.SetActive(false);
                m_GemsIcon.SetActive(false);
                m_BoostsIcon.SetActive(false);
                m_BoardsIcon.SetActive(true);
                break;
        }

        // Login state is read once, at Init; a later change does not update the button's
        // visibility.
        bool loggedIn = FB.IsLoggedIn;
        
        if (!loggedIn)
            m_ShareButton.gameObject.SetActive(false);
        else
        {
            m_ShareButton.gameObject.SetActive(true);
            
            // Assigning a new list replaces any earlier handler, so initialising a tile again does
            // not add a second share handler.
            m_ShareButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(_ShareButtonPressed) };
        }
    }

    void _ShareButtonPressed()
    {
        // Both branches check login again, since it may have changed after Init; friend-challenge
        // rewards ignore m_ShareMessage.
        if (!m_DataPack.m_WasFriendChallengeReward)
        {
            if (FB.IsLoggedIn)
            {
                System.Uri myAppLink = new System.Uri("http://www.game-studio.example");
                FB.FeedShare(string.Empty, myAppLink, "Hugo Troll Race 2", string.Empty, m_ShareMessage, null, string.Empty, _FacebookCallback);
            }
        }
        else
        {
            if (FB.IsLoggedIn)
            {
                string message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_FriendVictoryGloat);
                // The '#' placeholder in the gloat is replaced by the challenger's display name
                // from ChallengeManager's active friend challenge, so this path needs one to be
                // set.
                message = message.Replace("#", SingletonMonoBehaviour<ChallengeManager>.Instance.ActiveFriendChallenge.Challenger.DisplayName);

                System.Uri myAppLink = new System.Uri("http://www.game-studio.example");
                FB.FeedShare(string.Empty, myAppLink, "Hugo Troll Race 2", string.Empty, message, null, string.Empty, _FacebookCallback);
            }
        }
    }

    void _FacebookCallback(IShareResult lResult)
    {
        // A non-empty error shows a message and leaves the button available for another try.
        // Otherwise the button is hidden, so the same reward cannot be shared again from this
        // tile.
        if (!string.IsNullOrEmpty(lResult.Error))
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage("Facebook", "Unable to post", null, null, false);
        }
        else
        {
            m_ShareButton.gameObject.SetActive(false);
        }
    }
}
