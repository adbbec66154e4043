/*
 * Fills one day tile of a daily reward chain with its day label, quantity, colours, a claimed
 * tick, a slightly larger scale for the focused day and an optional sparkle effect.
 */
using UnityEngine;

/// <summary>
/// Show a cell within the daily reward chain (with sparkle for today and checkmark for claimed)
/// </summary>
public class DailyChallengeTile : MonoBehaviour 
{	
	#region Editor Exposed Vars
	[SerializeField] private 	UILabel		m_DayLabel			= null;
	[SerializeField] private 	UILabel		m_QuantityLabel		= null;
	[SerializeField] private 	UISprite	m_BackgroundSprite	= null;
	[SerializeField] private 	UISprite	m_BorderSprite		= null;
	[SerializeField] private	GameObject	m_Tick				= null;
	[SerializeField] private	RazzleDazzle m_RazelDazzel		= null;
	#endregion
	
	public void Init(	string lDayLabel,
						bool lFocus,
						int lQuantity,
						Color lBgColour,
						Color lBorderColour,
						bool lTicked,
						bool lSparkle)
	{
		m_DayLabel.text 			= lDayLabel;
		m_QuantityLabel.text 		= lQuantity.ToString();

		m_BackgroundSprite.color 	= lBgColour;
		// The border sprite is optional and is tinted only when assigned.
		if (m_BorderSprite != null)
		{
			m_BorderSprite.color 		= lBorderColour;
		}

		m_Tick.SetActive(lTicked);
		transform.localScale = Vector3.one * (lFocus ? 1.1f : 1f);

		// The sparkle is reset each time before it is switched on or off.
		m_RazelDazzel.ResetRazzleDazzle();
		m_RazelDazzel.enabled = lSparkle;
		m_RazelDazzel.SetActive(lSparkle);
	}
}
