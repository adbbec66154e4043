/*
 * Sequencer event that plays a named clip on the player's Hugo animation. FireEvent fetches the
 * clip from the player's animation manager and starts it with the set wrap mode and speed.
 * ProcessEvent then poses the animation at the time it is given by sampling, and StopEvent stops
 * the player's Animation. Update keeps the event's Duration matched to the clip unless the clip
 * loops.
 */
using WellFired;
using UnityEngine;

namespace WellFired
{
	[USequencerFriendlyName("Play Animation (Character)")]
	[USequencerEvent("BrivaRo/Play Animation")]
	public class USCharacterPlayAnimEvent : USEventBase 
	{
		#region Variables
		// Visible Public Variables
		public string 	animationName 			= string.Empty;
		public float 	playbackSpeed 			= 1;
		public WrapMode wrapMode;
		
		// Internal Public Variables
		AnimationClip animationClip;
		#endregion

		/// <summary>
		/// A 2 second clip at playbackSpeed 2 gives a Duration of 1; looping events keep their set
		/// Duration.
		/// </summary>
		public void Update()
		{
			if(wrapMode != WrapMode.Loop && animationClip != null)
				Duration = animationClip.length / playbackSpeed;
		}
		
		public override void FireEvent()
		{
			animationClip = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.FindAnimationClip(animationName);

			// An unknown clip name leaves animationClip null, so ProcessEvent also returns early.
			if (!animationClip)
			{
				return;
			}

			Animation lHugoAnimation = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.m_Animation;
			if (!lHugoAnimation)
			{
				Debug.Log("Attempting to play an animation on a GameObject without an Animation Component from USPlayAnimEvent.FireEvent");
				return;
			}

			lHugoAnimation.wrapMode = wrapMode;
			lHugoAnimation.Play(animationClip.name);
			var state = lHugoAnimation[animationClip.name];
			if (!state)
			{
				return;
			}
			state.speed = playbackSpeed;
		}
		
		public override void ProcessEvent(float deltaTime)
		{
			Animation myAnimation = null;

			if(SingletonMonoBehaviour<PlayerController>.Instance != null && SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager != null)
			{
				myAnimation = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.m_Animation;
			}

			if (!animationClip)
			{
				return;
			}
			
			// This only runs when the player's animation manager has no Animation. AffectedObject's
			// own Animation is then used, and one is added to it only when it has none.
			if(!myAnimation)
				myAnimation = AffectedObject.GetComponent<Animation>();
			if(!myAnimation)
			{
				Debug.LogError("Trying to play an animation : " + animationClip.name + " but : " + AffectedObject + " doesn't have an animation component, we will add one, this time, though you should add it manually");
				myAnimation = AffectedObject.AddComponent<Animation>();
			}
			
			// A clip missing from the Animation is added under its own name, so the state lookup
			// below finds it.
			if(myAnimation[animationClip.name] == null)
			{
				Debug.LogError("Trying to play an animation : " + animationClip.name + " but it isn't in the animation list. I will add it, this time, though you should add it manually.");					
				myAnimation.AddClip(animationClip, animationClip.name);
			}

			var animationState = myAnimation[animationClip.name];
			// Play runs only when the clip is not already playing, so repeated calls do not
			// restart it.
			if (!myAnimation.IsPlaying(animationClip.name))
			{
				myAnimation.wrapMode = wrapMode;
				myAnimation.Play(animationClip.name);
			}

			// The time is set to the passed value times speed (0.5 at speed 2 gives 1.0). The
			// state is enabled just long enough for Sample to pose the object, then disabled
			// again, so the pose comes from sampling rather than from playback.
			animationState.speed = playbackSpeed;
			animationState.time = deltaTime * playbackSpeed;
			animationState.enabled = true;
			myAnimation.Sample();
			animationState.enabled = false;
		}

		public override void StopEvent()
		{
			// Returns without stopping anything when AffectedObject is unset, even though only the
			// player's Animation is stopped.
			if( !AffectedObject )
				return;
			
			if(SingletonMonoBehaviour<PlayerController>.Instance != null && SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager != null)
			{
				Animation lAnimation = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.m_Animation;
				
				if(lAnimation)
				{
					lAnimation.Stop();
				}
			}
		}
	}
}
