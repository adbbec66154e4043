// Stand-in for NGUI's UISprite: holds the atlas sprite name and fill amount the game sets (no drawing).
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField]
	private string m_SpriteName = string.Empty;
	[SerializeField]
	private float m_FillAmount = 1f;

	public string spriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value; }
	}

	public float fillAmount
	{
		get { return m_FillAmount; }
		set { m_FillAmount = value; }
	}
}
