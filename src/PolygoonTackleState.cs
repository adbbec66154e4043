/*
 * Tackle state. It turns collision off and plays slide-in followed by the slide loop, with slide
 * audio. Neither update nor a hit leaves this state; a hit plays the get-up animation and still
 * hurts the player.
 */
using UnityEngine;

public class PolygoonTackleState : PolygoonBaseState
{
	public PolygoonTackleState(PolygoonSharedData lData, float lMinSwitchTime) : base(lData, lMinSwitchTime) { }

	public override void		OnBeginState()
	{
		p_Data.p_TrackCollision.SetActiveCollision(false);
		p_Data.p_Animation.Play(PolygoonSharedData.kAnimTackleIn, PlayMode.StopAll);
		p_Data.p_Animation.PlayQueued(PolygoonSharedData.kAnimTackleLoop);
		p_Data.p_TrackModel.PlayAudioLocal(p_Data.p_TrackModel.m_Slide);
	}

	public override PolygoonBaseState	OnUpdateState(float lTotalDistanceTravelled)
	{
		return this;
	}

	public override PolygoonBaseState	OnPlayerHit()
	{
		p_Data.p_Animation.Play(PolygoonSharedData.kAnimTackleOut, PlayMode.StopAll);
		SingletonMonoBehaviour<PlayerController>.Instance.HurtHugoSoft(p_Data.p_TrackCollision, true);
		return this;
	}

	public override void		OnEndState()
	{

	}
}
