// Stand-in for NGUI's UITexture: holds the texture and the part of it the game shows (no drawing).
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField]
	private Texture m_MainTexture;
	[SerializeField]
	private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return m_MainTexture; }
		set { m_MainTexture = value; }
	}

	public Rect uvRect
	{
		get { return m_UVRect; }
		set { m_UVRect = value; }
	}
}
