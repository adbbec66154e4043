using UnityEngine;
using UnityEngine.Serialization;
using System;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;

/// <summary>
/// Blends sky, fog and bloom from the current zone state towards the next. Colour follows the
/// player's forward distance and bloom follows time.
/// </summary>
public class EffectsManager : SingletonMonoBehaviour<EffectsManager>, ValidationUtility.IValidatable 
{
	#region variables
	private float m_BloomTime					= 1.0f;
	private float m_BloomTimeDelta;
	private float m_TransitionStartPosition		= 1;
	private float m_TransitionLength;
	private float m_DistanceCurve				= 0.1f;

	private TransitionData m_TransitionData;
	private bool	m_TransitionMusic;

    [FormerlySerializedAs("m_Camera")]
    public Camera m_MainCamera = null;
    public GameObject m_SkyCameraRoot = null;
    public Texture2D m_GradientTexture = null;
	[FormerlySerializedAs("m_Settings")]
	public List<EffectsState> m_EffectStates = null;
	private BloomOptimized m_FastBloom = null;

    [NonSerialized]
    EffectsState m_LastEffect;
	[NonSerialized]
	EffectsState m_NextEffect;

	[SerializeField]
	EffectsState m_CurrentEffect;
	public EffectsState CurrentEffect { get { return m_CurrentEffect; } }

	[NonSerialized]
	public bool editMode = false;
	public bool useHSBColorLerp = true;
	#endregion

	#region methods
	void Start()
    {
		if (m_MainCamera != null)
		{
            m_FastBloom = m_MainCamera.GetComponent<BloomOptimized>();
            if (m_FastBloom != null)
                m_FastBloom.enabled = false;
		}
	}

	void ValidationUtility.IValidatable.RunValidation() 
	{
	}

	public bool IsTransitioning()
	{
		return (m_NextEffect != null);
	}

	void LateUpdate()
    {
		if(m_NextEffect != null)
		{
			m_BloomTime -= Time.deltaTime;
			
			if(m_BloomTime < 0)
				m_BloomTime = 0;
			
			// Colour progress is the player's z past the start position divided by the transition
			// length. For example, a start of 100, length of 50 and z of 125 give 0.5.
			float lColourTransition = Mathf.Clamp01( (PlayerController.Instance.GetHugoCollisionFront().z - m_TransitionStartPosition) / m_TransitionLength );
			
			//Calculate bloom amount over time using bloom time and bloom curve
			float lBloomFactor = 1.0f - (m_BloomTime * m_BloomTimeDelta);
			lBloomFactor = m_NextEffect.BloomCurve.Evaluate(lBloomFactor);

			//Currenteffect is this frames zone data, so lerp between last frames zone data and next frames zone data to get a smooth transition
			//lerp of zero would be lastframes zone data and 1 will be next frames
			//bloom factor is calculated from the bloom time and bloom curve from the next frames zone data
			m_CurrentEffect.Lerp(m_LastEffect, m_NextEffect, lColourTransition, lBloomFactor, useHSBColorLerp);
			m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, m_FastBloom, m_GradientTexture);
			
			// If the bloomTime has well and truely run out and we've passed the transition length
            if (m_BloomTime == 0 && lColourTransition >= 1f)
			{
				m_CurrentEffect = m_NextEffect;
				m_NextEffect = null;
				m_LastEffect = null;
			}
		}

		if(editMode)
		{
			m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, m_FastBloom, m_GradientTexture);
		}
    }
	#endregion

	#region Effects Methods
	public string FindZoneName(ResourceMan.Context lThemeContext)
	{
		// Contexts are scanned from the last one back to the first, so the most specific zone with
		// an effects state is picked.
		int lContextIndex = lThemeContext.count;
		while(--lContextIndex >= 0)
		{
			for(int j = 0; j < m_EffectStates.Count; ++j)
			{
				if(m_EffectStates[j].effectName == lThemeContext[lContextIndex])
				{
					return lThemeContext[lContextIndex];
				}
			}
		}
		return null;
	}
	
	public EffectsState FindEffectsState(string lZoneName)
	{
		for(int j = 0; j < m_EffectStates.Count; ++j)
		{
			if(m_EffectStates[j].effectName == lZoneName)
			{
				return m_EffectStates[j];
			}
		}
		return null;
	}
	
	public void DoEffect(string lZoneName, TransitionData lTransitionData = null, bool lMusic = false, float lTransitionLength = 0, float lStartTransitionOffset = 0)
	{
		EffectsState lState = FindEffectsState(lZoneName);
		if(lState != null)
		{
			DoEffect(lState, lTransitionData, lMusic, lTransitionLength, lStartTransitionOffset);
		}
	else
		{
			DebugUtil.LogError("[EffectsManager] Unknown transition: " + lZoneName);
		}
	}

	public void DoEffect(EffectsState lEffect, TransitionData lTransitionData, bool lMusic = false, float lTransitionLength = 0, float lStartTransitionOffset = 0)
	{
		MoonBug.Log(string.Format("[Effects] Zone Change : {0} evaluated at Unscaled Distance: (Unscaled:{1}) ", lEffect.effectName, PlayerController.Instance.DistanceUnscaled), false);

		m_NextEffect = null;
		
		if(lEffect.renderChange)
		{
			// The state is applied at once, with no blending, if there is no current state yet or
			// the requested length is 0.
			if(m_CurrentEffect == null || Mathf.Approximately(lTransitionLength,0))
			{
				//Create a new effects state to render
				m_CurrentEffect = new EffectsState();
				//copy over the data of the effect to transition to so thats its ready
				m_CurrentEffect.CopyFrom(lEffect);
				//Apply the effect
				m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, m_FastBloom, m_GradientTexture);
				if( lEffect.audioChange )
				{
				}

				m_LastEffect = null;
				m_NextEffect = null;
				m_TransitionMusic = false;
				m_BloomTime = 0;
				m_TransitionData = null;
				m_TransitionLength = m_TransitionStartPosition = 0;
			}
			else
			{
				//Create a new Effects State to store the effect we want to lerp to later.
				m_NextEffect = new EffectsState();
				//Copy the Data of the effect we want to lerp to in
				m_NextEffect.CopyFrom(lEffect);

				//Create a new Effects State to store the effect we are lerping from.
				m_LastEffect = new EffectsState();
				//Copy the Data of the current effect in effect into the last effect object
				m_LastEffect.CopyFrom(m_CurrentEffect);

				//Set the last effect bloom time
				m_BloomTime = Mathf.Max(0.001f, m_LastEffect.bloomTime);

				//Reciprocal of the bloom time
				m_BloomTimeDelta = 1.0f / m_BloomTime;

				// The colour blend starts at the player's present front z, shifted forward by the
				// offset.
				m_TransitionStartPosition = PlayerController.Instance.GetHugoCollisionFront().z + lStartTransitionOffset;
				m_TransitionData = lTransitionData;
				m_TransitionLength = lTransitionLength;
				m_TransitionMusic = true;
			}
		}
	}
	#endregion
		
	public float GetMaxDrawDistance()
	{
		return m_CurrentEffect.fog2End;
	}
}
