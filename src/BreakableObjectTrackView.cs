/*
 * Shows a track object that swaps its intact model for a broken one the first time the player
 * collides with it. TakeModel subscribes to the collision component's event, and ReturnModel
 * unsubscribes before releasing the model. OnBreakableCollision moves the state from Original to
 * Broken once and plays the sound and particles. UpdateActive switches the collision object and
 * the model children to match.
 */
using UnityEngine;

public class BreakableObjectTrackView : TrackObjectTrackView
{
    public enum eState
    {
        Original,
        Broken
    }

    public const float kSFXVolume = 1f;

    [SerializeField]
    private eState state;

    [SerializeField]
    private BreakableObjectModel breakableModel;

    [SerializeField]
    private BreakableObjectCollision breakableCollision;

    public override void OnAppliedToTrack(TrackBase pParentTrack, TrackServiceProvider pServiceProvider, TrackLayerCache pLayerCache, ResourceMan.Context pThemeContext, ITrackObjectData pData, float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, float pTrackLayerScale)
	{
		base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
		state = eState.Original;
		// UpdateActive skips whatever is not loaded yet; TakeModel calls it again once the model
		// exists.
		UpdateActive(state);
	}

	protected override void TakeModel()
	{
		base.TakeModel();
		breakableModel = modelToken.GetCachedComponent<BreakableObjectModel>();
		breakableCollision = collisionToken.GetCachedComponent<BreakableObjectCollision>();
		breakableCollision.OnBreakableCollision += OnBreakableCollision;
		// Reapplies the stored state, so a model taken after breaking shows the broken variant.
		UpdateActive(state);
	}

	protected override void ReturnModel()
	{
		// Unsubscribing before the reference is dropped stops a pooled collision component from
		// calling this view later.
		breakableCollision.OnBreakableCollision -= OnBreakableCollision;
		breakableCollision = null;
		breakableModel = null;
		base.ReturnModel();
	}

	private void OnBreakableCollision(BreakableObjectCollision pSender)
	{
		// Only the first hit counts; collision is switched off once the object is Broken.
		if (state == eState.Original)
		{
			state = eState.Broken;
			UpdateActive(state);
			if (breakableModel.sfx != null && (bool)SingletonMonoBehaviour<AudioPoolManager>.Instance)
			{
				SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(breakableModel.sfx, 1f, 1f, false, null);
			}
			if (!string.IsNullOrEmpty(breakableModel.particlesName))
			{
				// Particles play on the player's transform, at the model placeholder's position
				// and rotation.
				SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayOnTransform(breakableModel.particlesName, SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform, breakableModel.particlePlaceholder.transform.position, breakableModel.particlePlaceholder.transform.rotation);
			}
		}
	}

	public void UpdateActive(eState activeState)
	{
		if (collisionToken != null)
		{
			collisionToken.assetGameObject.SetActive(activeState == eState.Original);
		}
		if (breakableModel != null)
		{
			breakableModel.original.SetActive(state == eState.Original);
			// The broken child is optional; original is used without a check.
			if (breakableModel.broken != null)
			{
				breakableModel.broken.SetActive(state == eState.Broken);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDrawGizmos()
	{
		DrawGizmos(false);
	}

	protected override void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
}
