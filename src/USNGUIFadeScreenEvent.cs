/*
 * Sequencer event that fades the screen through a coloured UI panel. Setup shows the CutsceneFlash
 * panel and tints its sprite once per showing. ProcessEvent sets the panel alpha from fadeCurve,
 * which by default rises from 0 to 1 over one second, holds until three and falls to 0 at four.
 * End and Undo hide the panel and drop the reference, so the next firing shows it again. Every
 * step does nothing outside play mode.
 */
using WellFired;
using UnityEngine;


#pragma warning disable 0618
[USequencerFriendlyName("NGUI Fade Screen")]
[USequencerEvent("BrivaRo/NGUI Fade Screen")]
public class USNGUIFadeScreenEvent : USEventBase
{
	#region variables
	//Visible Properties

	public AnimationCurve fadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1), new Keyframe(3, 1), new Keyframe(4, 0));
	public Color fadeColour = Color.black;

	public UILayer uiLayer;
	public static Texture2D texture = null;

	//Hidden Properties
	float currentCurveSampleTime = 0;
	#endregion

	#region methods

	// Plot entrance point
	public override void FireEvent()
	{
		//Ensure we are in playmode, otherwise don't do anything..
		if(Application.isPlaying)
		{
			Setup();
			m_FadePanel.alpha = 0;
		}
	}
	
	public override void ProcessEvent(float deltaTime)
	{
		if(Application.isPlaying)
		{
			Setup();

			currentCurveSampleTime = deltaTime;
			float lAlpha = fadeCurve.Evaluate(currentCurveSampleTime);
			// Clamped to 0..1, so a curve value of 1.2 gives full opacity.
			lAlpha = Mathf.Min( Mathf.Max(0, lAlpha), 1 );
			m_FadePanel.alpha = lAlpha;
		}
	}

	public override void EndEvent ()
	{
		if(Application.isPlaying)
		{
			UI.Instance.DisplayPanel("CutsceneFlash", false);
			m_FadePanel = null;
		}
	}
	
	public override void StopEvent ()
	{
		UndoEvent();
	}
	
	public override void UndoEvent()
	{
		if(Application.isPlaying)
		{
			Setup();
			
			currentCurveSampleTime = 0.0f;
			m_FadePanel.alpha = 0;
			
			UI.Instance.DisplayPanel("CutsceneFlash", false);
			m_FadePanel = null;
		}
	}
	
	#endregion

	#region private members
	UIPanel m_FadePanel = null;

	void Setup()
	{
		if(m_FadePanel == null)
		{
			m_FadePanel = UI.Instance.DisplayPanel("CutsceneFlash", true);
			UI.Instance.GetSprite("ManagedSprite CutsceneFlash").color = fadeColour;
		}
	}
	#endregion
}
