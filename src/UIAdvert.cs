/*
 * Exposes public callback methods for several advert networks, a Chartboost request method and two
 * coroutines; none does anything beyond waiting six seconds.
 */
using UnityEngine;
using System.Collections;

public class UIAdvert : MonoBehaviour
{
	void Start () {
	
	}

	public void AdColonyCallback()
	{
	}

	public void ChartboostCallback()
	{
	}
	
	public void FlurryBannerCallback()
	{
	}
	
	public void FlurryFullCallback()
	{
	}

	public void TapJoyCallback()
	{
	}

	public void VungleCallback()
	{
	}

	void AutoRequestChartboost(string reason)
	{
	}
	
	IEnumerator AutoHideFlurry()
	{
		yield return new WaitForSeconds(6f);
	}
	
	IEnumerator AutoRefreshTapjoy()
	{
		yield return new WaitForSeconds(6f);
	}
}
