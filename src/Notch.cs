/*
 * Switches a notch between two tween groups, intro and ping. Starting one group resets and
 * disables the other, so only one group runs at a time.
 */
using UnityEngine;

public class Notch : MonoBehaviour 
{
	[SerializeField] private UITweener[] p_TweenIn;
	[SerializeField] private UITweener[] p_TweenPing;
	
	public void PlayTweenIn()
	{
		for ( int i = 0; i < p_TweenPing.Length; ++i )
		{
			p_TweenPing[i].ResetToBeginning();
			p_TweenPing[i].enabled = false;
		}

		for ( int i = 0; i < p_TweenIn.Length; ++i )
        {
			p_TweenIn[i].PlayForward();	
			p_TweenIn[i].enabled = true;
		}
	}
	
	public void PlayTweenPing()
	{
		for ( int i = 0; i < p_TweenIn.Length; ++i )
		{
			p_TweenIn[i].ResetToBeginning();
			p_TweenIn[i].enabled = false;
		}

		for ( int i = 0; i < p_TweenPing.Length; ++i )
        {
			p_TweenPing[i].PlayForward();	
			p_TweenPing[i].ResetToBeginning();
			p_TweenPing[i].enabled = true;
		}
	}

	/// <summary>
	/// Resets and disables only the ping tweens. The intro tweens keep their current state.
	/// </summary>
	public void ResetTweens()
	{
		for ( int i = 0; i < p_TweenPing.Length; ++i )
		{
			p_TweenPing[i].ResetToBeginning();
			p_TweenPing[i].enabled = false;
		}
	}

}
