/*
 * Sets the FTUX stage to Done, hides the practice highlight overlay, then calls the main menu's
 * endless-click handler.
 */
using UnityEngine;

using Local = LocalisationEnum;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;

public class FTUXMainHighlightPractice : MonoBehaviour
{
    public void Done()
	{
        FTUX.Level = FTUX.Stage.Done;

        UI.Instance.DisplayPanel("HighlightPracticeInner", false);

        UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
    }
}
