/*
 * Each time the kick popup is enabled, the base class sets its movement and word first, and then
 * one colour drawn at random from m_Colours is applied to every widget in m_ColourWidgets.
 */
using UnityEngine;

using System;



[Serializable]
public class BallKickText : BallText
{
	#region Unity Methods
	[SerializeField]
	private UIWidget[]	m_ColourWidgets			= null;

	[SerializeField]
	private Color[]		m_Colours				= null;
	#endregion



	#region Unity Methods
	protected override void OnEnable()
	{
		base.OnEnable();

		SetColour();
	}
	#endregion



	#region Class Methods
	private void SetColour()
	{
		if(m_Colours != null && m_ColourWidgets != null && m_Colours.Length > 0 && m_ColourWidgets.Length > 0)
		{
			Color rndColour = m_Colours[UnityEngine.Random.Range(0, m_Colours.Length)];

			for (int i = 0; i < m_ColourWidgets.Length; i++)
			{
				m_ColourWidgets[i].color = rndColour;
			}
		}
		else
		{
			Debug.LogError("[BallKickText] Not all elements exist");
		}
	}
	#endregion
}
