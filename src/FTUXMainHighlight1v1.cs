/*
 * Hides the 1v1 highlight overlay panel and opens the one-vs-one match selection screen in its
 * place.
 */
using UnityEngine;

using Local = LocalisationEnum;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;

public class FTUXMainHighlight1v1 : MonoBehaviour 
{
    public void HideMenu()
	{
        UI.Instance.DisplayPanel("Highlight1v1Inner", false);
        UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
    }
}
