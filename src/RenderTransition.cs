using UnityEngine;

/// <summary>
/// A "Trigger_EffectsManager" track trigger: when the player runs through it, the look blends
/// into the named zone's effects state over the next m_Length units of track.
/// </summary>
public class RenderTransition : MonoBehaviour
{
	public string m_ZoneName;
	public float m_Length = 50.0f;

	public void TriggerTransition()
	{
		SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect(m_ZoneName, null, false, m_Length, 0.0f);
	}
}
