// Stand-in for NGUI's UILabel: holds the text, font size and colours the game sets.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	private string m_Text = string.Empty;
	[SerializeField]
	private int m_FontSize = 16;
	[SerializeField]
	private Color m_EffectColor = Color.black;
	[SerializeField]
	private Color m_GradientTop = Color.white;
	[SerializeField]
	private Color m_GradientBottom = Color.white;

	public string text
	{
		get { return m_Text; }
		// Stores null as given; NGUI's label turns a null text into an empty string.
		set { m_Text = value; }
	}

	public int fontSize
	{
		get { return m_FontSize; }
		set { m_FontSize = value; }
	}

	public Color effectColor
	{
		get { return m_EffectColor; }
		set { m_EffectColor = value; }
	}

	public Color gradientTop
	{
		get { return m_GradientTop; }
		set { m_GradientTop = value; }
	}

	public Color gradientBottom
	{
		get { return m_GradientBottom; }
		set { m_GradientBottom = value; }
	}
}
