using UnityEngine;

/// <summary>
/// Puts the tweens below it back at their start, so a panel shown again animates from the beginning.
/// </summary>
public class ResetAnimations : MonoBehaviour
{
	public void DoReset()
	{
		foreach (UITweener lTween in GetComponentsInChildren<UITweener>(true))
		{
			lTween.ResetToBeginning();
		}
	}
}
