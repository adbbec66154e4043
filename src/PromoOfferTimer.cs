/*
 * While its object is active, a coroutine rewrites the label every second with the current popup
 * offer's remaining time, optionally after a localized time-left prefix; a missing remaining time
 * shows as zero.
 */
using System;
using System.Collections;
using UnityEngine;

public class PromoOfferTimer : MonoBehaviour
{
	[SerializeField]
	private UILabel m_TimerLabel;
	[SerializeField]
	private bool m_ShowTimeRemainingPrefix;

	private void OnEnable()
	{
		StartCoroutine(UpdateTimer());
	}

	private void OnDisable()
	{
		StopCoroutine("UpdateTimer");
	}

	private IEnumerator UpdateTimer()
	{
		// The prefix is built once each time the coroutine starts, not on every tick.
		string lTimePrefix = string.Empty;

		if (m_ShowTimeRemainingPrefix)
		{
			lTimePrefix = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.TimeLeft) + " ";
		}

		while (gameObject.activeSelf)
		{
			m_TimerLabel.text = lTimePrefix + GetTimeRemainingAsString();
			
			yield return new WaitForSeconds(1 /*Seconds*/);
		}
	}

	string GetTimeRemainingAsString()
	{
		TimeSpan timeRemaining = PromoOfferController.Instance.GetCurrentPopupOfferTimeRemaining() ?? new TimeSpan(0,0,0);

		return timeRemaining.ToReadableStringWithDays();
	}
}
