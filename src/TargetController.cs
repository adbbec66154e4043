/*
 * Plays serialized show or hide tween sets on a given transform through the shared FFTweenManager.
 * Set picks the position, rotation and scale tweens for the requested animation and starts all
 * three on the target.
 */
using UnityEngine;

public class TargetController : SingletonMonoBehaviour<TargetController> {
	public enum TargetAnimation {
		Show,
		Hide
	}

	[System.Serializable]
	public class TweenAnimation {
		// Use these
		[SerializeField]
		private FFTweenPosition m_TweenPosition;
		[SerializeField]
		private FFTweenRotation m_TweenRotation;
		[SerializeField]
		private FFTweenScale m_TweenScale;

		public FFTweenPosition tweenPosition { get { return m_TweenPosition; } }
		public FFTweenRotation tweenRotation { get { return m_TweenRotation; } }
		public FFTweenScale tweenScale { get { return m_TweenScale; } }

		public void Validate() {
		}
	}

	[SerializeField]
	TweenAnimation m_AnimateShow;
	[SerializeField]
	TweenAnimation m_AnimateHide;

	public override void Awake() {
		base.Awake();

		m_AnimateShow.Validate();
		m_AnimateHide.Validate();
	}

	/// <summary>
	/// When enabling, existing tweens on lTarget are cleared first so the new set replaces them.
	/// When disabling, the clear comes after the three tween calls, so everything registered for
	/// lTarget is removed, including the tweens just set. An unknown enum value only logs an error.
	/// </summary>
	public void Set(TargetAnimation lAnimation, Transform lTarget, bool lEnabled) {
		TweenAnimation lSelectedAnimation = null;
		switch (lAnimation) {
			case TargetAnimation.Show:
				lSelectedAnimation = m_AnimateShow;
				break;
			case TargetAnimation.Hide:
				lSelectedAnimation = m_AnimateHide;
				break;
			default:
				Debug.LogError("[TargetController] Trying to set target tweens to an unknow animation.");
				break;
		}

		if (lSelectedAnimation != null) {
			if (lEnabled) {
				SingletonMonoBehaviour<FFTweenManager>.Instance.DeregisterTweenAll(lTarget);
			}
			FFTweenPosition.TweenPosition(lTarget, lSelectedAnimation.tweenPosition);
			FFTweenRotation.TweenRotation(lTarget, lSelectedAnimation.tweenRotation);
			FFTweenScale.TweenScale(lTarget, lSelectedAnimation.tweenScale);
			if (!lEnabled) {
				SingletonMonoBehaviour<FFTweenManager>.Instance.DeregisterTweenAll(lTarget);
			}
		}
	}
}
