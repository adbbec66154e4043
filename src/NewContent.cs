/*
 * A message screen announcing new content; on show it fills four labels from localised format
 * strings, and it always reports itself ready to the message manager.
 */
using UnityEngine;

public class NewContent : UISingletonScreen<NewContent>, MessageScreens.IMessage {
    [SerializeField] UILabel m_TitleLabel;
    [SerializeField] UILabel m_BoardLabel;
    [SerializeField] UILabel m_Outfit1Label;
    [SerializeField] UILabel m_Outfit2Label;
    protected override string m_ScreenName { get { return "NewContent"; } }

    public override void ShowMenu()
    {
        // Labels are filled after the base ShowMenu has run.
        base.ShowMenu();
        // The title is the welcome format filled with the localised current city.
        m_TitleLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Update_Welcome_City), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.CurrentCity));
        string outfit1 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.New_Outfit_Description_2);
        string outfit2 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.New_Outfit_Description_3);
        string outfit3 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.New_Outfit_Description_4);
        string outfitText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.OutfitGeneric);
        m_Outfit1Label.text = string.Format(outfit1, outfitText);
        // Formats are nested here: the outfit text goes into the first description, and that
        // result into the second description's format.
        m_BoardLabel.text = string.Format(outfit2, string.Format(outfit1, outfitText));
        m_Outfit2Label.text = string.Format(outfit3, outfitText);
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg) {}

    public bool ReadyToDisplayMessage()
    {
        // Always ready, so this screen never holds back its own display.
        return true;
    }

    public void OnMessageManagerWillShow() {}
    public void OnTestMessage(out object pMessageData)// for the test menu
    {
        // No test data is provided.
        pMessageData = null;
    }


}
