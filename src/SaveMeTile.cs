using UnityEngine;

/// <summary>
/// A tile of the end-of-run screen: a title, a line under it and an icon.
/// </summary>
public class SaveMeTile : MonoBehaviour
{
	public UILabel m_Title;
	public UILabel m_SubTitle;
	public UISprite m_Icon;

	public void InitWithSprite(string pTitle, string pSubTitle, string pSpriteName)
	{
		m_Title.text = pTitle;
		m_SubTitle.text = pSubTitle;
		m_Icon.spriteName = pSpriteName;
	}
}
