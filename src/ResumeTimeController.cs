/*
 * Each time the panel is enabled, sets the time tween's duration to the HTR2GlobalConfig revival
 * delay minus its reduction times the outfit power. The other tweens get that duration plus
 * m_UITweenOverlap, and then every tween restarts.
 */
using UnityEngine;

public class ResumeTimeController : MonoBehaviour {

	//public
	[SerializeField] private UITweener m_TimeTween;
	[SerializeField] private UITweener[] m_UITweens;

	[SerializeField] private float m_UITweenOverlap;


	private void OnEnable()
	{		
		float timeStart = HTR2GlobalConfig.Instance.GetRevivalDelayTime(5.0f);

		float timeReduce = HTR2GlobalConfig.Instance.GetRevivalDelayReduction(0) * OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.SaveMeRevivalDelay);
		m_TimeTween.duration = timeStart - timeReduce;
		Restart(m_TimeTween);

        for(int i = 0; i < m_UITweens.Length; ++i) {
            m_UITweens[i].duration = timeStart - timeReduce + m_UITweenOverlap;
            Restart(m_UITweens[i]);
        }
	}

	/// <summary>Plays the tween again from its start, each time the panel shows.</summary>
	private void Restart(UITweener pTween)
	{
		pTween.ResetToBeginning();
		pTween.PlayForward();
	}
}
