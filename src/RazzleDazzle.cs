using UnityEngine;

/// <summary>
/// The sparkle over a tile: its tweens play while it is shown; ResetRazzleDazzle starts them over.
/// </summary>
public class RazzleDazzle : MonoBehaviour
{
	public void ResetRazzleDazzle()
	{
		UITweener[] lTweens = GetComponentsInChildren<UITweener>(true);
		for (int i = 0; i < lTweens.Length; ++i)
		{
			lTweens[i].ResetToBeginning();
			lTweens[i].PlayForward();
		}
	}

	public void SetActive(bool pActive)
	{
		gameObject.SetActive(pActive);
	}
}
