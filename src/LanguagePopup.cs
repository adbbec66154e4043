/*
 * Popup screen that lists selectable languages and stores the chosen language code. Each time the
 * menu is shown, the table is cleared and rebuilt with one row per code, and each row's button
 * calls back with that code. Picking a language hides the popup, shows a notice, and saves the
 * code to player preferences.
 */
using UnityEngine;

public class LanguagePopup : UISingletonScreen<LanguagePopup>
{
	public UITable m_table;
	public GameObject m_languageRowPrefab;

	private readonly string[] _allLanguages = new[] { "en", "us", "fr", "it", "de", "es", "no", "sv", "fi", "da", "pt", "pt_br", "ru", "tr", "zh_cn", "th", "pl", "vi" };

	protected override string m_ScreenName
	{
		get
		{
			return "Language";
		}
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();

		// Build the table
		CreateLanguageList();
	}

	private void CreateLanguageList()
	{
		// Clear the table
		Generic.DestroyChildren(m_table.transform);

		// Walks from the last code down to index 0, so rows are created in reverse array order.
		for (int i = _allLanguages.Length; (--i) >= 0; )
		{
			GameObject obj = (GameObject) Instantiate(m_languageRowPrefab);
			UILabel label = obj.transform.GetComponentInChildren<UILabel>();
			label.text = LocalisationManager.Instance.GetLocalisation(string.Format("Language_{0}", _allLanguages[i]));

			UIButton button = obj.transform.GetComponentInChildren <UIButton> ();
			// The handler is bound by method name with one string parameter, so renaming
			// SwitchLanguage or changing its signature breaks every row's click.
			EventDelegate eventDelegate = new EventDelegate(this, "SwitchLanguage");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(_allLanguages[i]);
			button.onClick.Add(eventDelegate);

			Generic.ObjectAttach(obj.transform, m_table.transform);
		}

		m_table.Reposition();
		m_table.GetComponent<FFGrid>().ResetPosition();
	}

	void SwitchLanguage(string lang)
	{
		HideMenu();

		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Language), 
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Language_Reset),
			null, null, false);

		PlayerPrefs.SetString("GameLanguage", lang);
	}
}
