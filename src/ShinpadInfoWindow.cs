/*
 * Shows the shinpad info window by cycling through its info bars one per call. Each call rewinds
 * and disables the previous bar's tween, then moves to the next index, wrapping to zero. It plays
 * that bar's tween and the window's entry tween, and shows the matching localised description.
 */
using System;
using UnityEngine;

public class ShinpadInfoWindow : MonoBehaviour
{
	[Serializable]
	private class InfoBar
	{
		[SerializeField]
		private UITweener m_Tween;

		public UITweener GetTween()
		{
			return m_Tween;
		}
	}

	[SerializeField]
	private UILabel m_TipLabel;

	[SerializeField]
	private UITweener m_EntryTween;

	[SerializeField]
	private InfoBar[] m_InfoBars;

	[SerializeField]
	private string m_Category;

	private UITweener m_ActiveTween;

	/// <summary>
	/// Entry i describes info bar i; both arrays are read with the same index.
	/// </summary>
	private LocalisationEnum[] m_ItemDescriptions = new LocalisationEnum[5]
	{
		LocalisationEnum.Shinpad_Desc_TargetDistance,
		LocalisationEnum.Shinpad_Desc_RevivalDelay,
		LocalisationEnum.Shinpad_Desc_BallRetrieval,
		LocalisationEnum.Shinpad_Desc_RunSpeed,
		LocalisationEnum.Shinpad_Desc_PolygoonProtection
	};

	/// <summary>
	/// Starting at -1 makes the first ShowInfoTip call land on index 0.
	/// </summary>
	private int m_InfoIndex = -1;

	private void Awake()
	{
		m_InfoIndex = -1;
	}

	public string GetCategory()
	{
		return m_Category;
	}

	public void ShowInfoTip()
	{
		// The previous bar is rewound and disabled so only the new bar animates.
		if (m_ActiveTween != null)
		{
			m_ActiveTween.PlayForward();
			m_ActiveTween.ResetToBeginning();
			m_ActiveTween.enabled = false;
		}
		m_InfoIndex++;
		if (m_InfoIndex >= m_InfoBars.Length)
		{
			m_InfoIndex = 0;
		}
		InfoBar infoBar = m_InfoBars[m_InfoIndex];
		m_TipLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_ItemDescriptions[m_InfoIndex]);
		m_ActiveTween = infoBar.GetTween();
		m_ActiveTween.ResetToBeginning();
		m_ActiveTween.PlayForward();
		m_EntryTween.ResetToBeginning();
		m_EntryTween.PlayForward();
	}
}
