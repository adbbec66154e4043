/*
 * Sets up a points popup: Init tints every configured widget with the colour
 * TieredTargetController returns for the raw points, and writes the shown points as a
 * plus-prefixed label. Movement and the random word come from the BallText base when the object is
 * enabled.
 */
using UnityEngine;
using System;

[Serializable]
public class BallHitText : BallText
{
	#region Unity Methods
	[SerializeField]
	private UILabel		m_HitLabel				= null;

	[SerializeField]
	private UIWidget[]	m_ColourWidgets			= null;
	#endregion



	#region Unity Methods
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	#endregion



	#region Class Methods
	public void Init(int lPointsRaw, int lPoints)
	{
		// The colour follows lPointsRaw while the label shows lPoints, so the two values may
		// differ.
		SetColour(lPointsRaw);
		SetText(lPoints);
	}

	private void SetColour(int lPointsRaw)
	{
		if(m_ColourWidgets != null && m_ColourWidgets.Length > 0)
		{
			Color colour = TieredTargetController.Instance.GetTargetColour(lPointsRaw);

			for (int i = 0; i < m_ColourWidgets.Length; i++)
			{
				m_ColourWidgets[i].color = colour;
			}
		}
		else
		{
			Debug.LogError("[BallHitText] Not all elements exist");
		}
	}
	private void SetText(int lPoints)
	{
		if(m_HitLabel != null)
		{
			// For lPoints 250 the label reads "+250".
			m_HitLabel.text = "+" + lPoints;
		}
		else
		{
			Debug.LogError("[BallHitText] Not all elements exist");
		}
	}
	#endregion
}
