/*
 * A singleton screen registered as "Disclaimer" with no behaviour of its own.
 */
using UnityEngine;

public class DisclaimerPopup : UISingletonScreen<DisclaimerPopup>
{
	protected override string m_ScreenName
	{
		get { return "Disclaimer"; }
	}
}
