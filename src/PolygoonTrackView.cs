/*
 * Drives one polygoon enemy on top of the lane-walker base. The base walks the spline and calls
 * UpdateModelPosition, which pins the model's z to the spline point, advances a PolygoonBaseState
 * state machine and keeps the collider on the model. TakeModels pulls the model and optional
 * collision assets from the themed pool, fills the shared state data and starts the idle state.
 * ReturnModels undoes this and must pair with it, since each take adds a pause handler that only a
 * return removes. Pausing mutes the model's audio, and resuming fades it back in through a
 * coroutine.
 */
using UnityEngine;


public class PolygoonTrackView : LaneWalkerTrackViewBase, IInvincibleHitReceiver
{
	// Layers that a valid raycast to a platform could hit
	private const float kClimbRaycastDistance = 3;
	private const int kClimbRaycastLayer = (1 << 28) | (1 << 11) | (1 << 10) | (1 << 8);
	private static readonly Vector3 kClimbRaycastOffset = (Vector3.up * 2.0f);
	private static readonly Vector3 kClimbRaycastDirection = Vector3.down;

	// Model components
	AssetToken modelToken;
	AssetToken collisionToken;

	// Caches the model components for fast access in the future
	PolygoonModel p_Model;
	PolygoonCollision p_Collision;
	Animation p_ModelAnimator;

	// Used to construct Polygoon states, is kept constant over the
	// lifetime of this view
	PolygoonData p_Data;

	// Initialised once per enemy type, not once per enemy!
	PolygoonSharedData p_PolygoonSharedData;
	// Dynamic, will update the model every frame that it's active
	PolygoonBaseState p_PolygoonState;

	// AudioSource tweening
	Coroutine p_AudioUpCoroutine;

	/////////////////////////////////////////
	/// Monobehaviour Interface - Engine Magic
	/////////////////////////////////////////
	//
	//

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}

	//
	//
	/////////////////////////////////////////
	//// Public interface
	/////////////////////////////////////////
	//
	//

	public override void OnAppliedToTrack(TrackBase pParentTrack,
										  TrackServiceProvider pServiceProvider,
										  TrackLayerCache pLayerCache,
										  ResourceMan.Context pThemeContext,
										  ITrackObjectData pData,
										  float pTrackLayerDistanceOffset,
										  float pTrackLayerDistanceMax,
										  float pTrackLayerScale)
	{
		p_AudioUpCoroutine = null;

		// Cache data before calling OnAppliedToTrack to take models first so no null ref is hit
		p_Data = (PolygoonData)pData;

		// The base call ends by force-showing the models, so a freshly applied polygoon is visible
		// even outside the player's range.
		base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
	}

	public override void UpdateAssetsInRange(float pDistViewToHugo,
											 float pAssetRangeAhead,
											 float pAssetRangeBehind)
	{
		// Raising smaller distances to the activator point stops the base walk from going
		// negative. For example, with activatorDistance 30 and a view distance of 10, the distance
		// is treated as 30, the walk is 0 and the walker stays at its start position.
		if (pDistViewToHugo < this.activatorDistance)
		{
			pDistViewToHugo = this.activatorDistance;
		}

		base.UpdateAssetsInRange(pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind);
	}

	protected override void UpdateModelPosition(UpdateType pUpdate,
												float pTotalDistanceTravelled,
												float pCurrentCurveDistance,
												TrackRefSpline pCurrentCurve,
												float pScaleZ = 1.0f)
	{
		// Update model
		if ((pUpdate & UpdateType.Model) == UpdateType.Model && p_PolygoonState != null)
		{
			ICurvyBaked lSpline = pCurrentCurve.GetCachedFromTrack();
			float lTF = lSpline.DistanceToTF(pCurrentCurveDistance);

			Vector3 lSplinePosition = lSpline.InterpolateFast(lTF);

			// Only z follows the spline, and x and y keep the model's current values, so lateral
			// and vertical motion is left to the states.
			Vector3 lPosition = modelToken.assetTransform.position;
			lPosition.z = lSplinePosition.z;

			modelToken.assetTransform.position = lPosition;

			// A state returns itself to continue or another state to switch, and SetState ends the
			// old one before beginning the new one.
			PolygoonBaseState lNewState = p_PolygoonState.OnUpdateState(pTotalDistanceTravelled);
			if (lNewState != p_PolygoonState)
			{
				// Swap state
				SetState(lNewState);
			}
		}

		// This runs for every update type, including the Collision-only call made on application,
		// so the collider always copies the model's world position.
		collisionToken.assetTransform.position = modelToken.assetTransform.position;
	}

	/// <summary>
	/// Null is allowed on either side, which lets callers end the current state without starting
	/// another.
	/// </summary>
	void SetState(PolygoonBaseState lNewState)
	{
		if (p_PolygoonState != null)
		{
			p_PolygoonState.OnEndState();
		}

		p_PolygoonState = lNewState;

		if (p_PolygoonState != null)
		{
			p_PolygoonState.OnBeginState();
		}
	}

	/// <summary>
	/// Toggles the pooled objects rather than this GameObject, whose activity the pickup-state
	/// callback sets separately.
	/// </summary>
	protected override void SetModelsActive(bool active)
	{
		modelToken.assetGameObject.SetActive(active);
		collisionToken.assetGameObject.SetActive(active);
	}

	/// <summary>
	/// This is true from TakeModels until ReturnModels.
	/// </summary>
	public override bool HasModels
	{
		get { return modelToken != null; }
	}

	public Transform ballBone
	{
		get {return p_Model.ballBone;}
	}

	public override void TakeModels()
	{
		Vector3 lModelOffsetPosition;
		Quaternion lModelOffsetRotation;
		this.data.GetLaneWalkerTotalSplineOffset(0.0f,
												 out lModelOffsetPosition,
												 out lModelOffsetRotation);

		serviceProvider.themedAssetProvider.TakeAsset(this.data.modelPrefabPath, themeContext, out this.modelToken);

		modelToken.assetTransform.parent = this._transform;
		modelToken.assetTransform.localPosition = lModelOffsetPosition;
		modelToken.assetTransform.localRotation = Quaternion.identity;
		modelToken.assetTransform.localScale = Vector3.one;
		modelToken.assetGameObject.SetActive(true);

		if (!string.IsNullOrEmpty(this.data.collisionPrefabPath))
		{
			serviceProvider.themedAssetProvider.TakeAsset(this.data.collisionPrefabPath, themeContext, out this.collisionToken);

			collisionToken.assetTransform.parent = this._transform;
			p_Collision = collisionToken.GetCachedComponent<PolygoonCollision>();

			p_Collision.OnPolygoonCollisionEnter = null;
			p_Collision.OnPolygoonTriggerEnter = OnTriggerEnterInternal;
			p_Collision.OnPolygoonTriggerExit = null;

			collisionToken.assetTransform.localPosition = Vector3.zero;
			collisionToken.assetTransform.localRotation = Quaternion.identity;
			collisionToken.assetTransform.localScale = new Vector3(1, 1, 1);

			p_Model = modelToken.GetCachedComponent<PolygoonModel>();
			p_ModelAnimator = p_Model.animation;
		}

		// The shared data is created on the first take only. SetData then refreshes it with each
		// newly taken model, collision and this view.
		if (p_PolygoonSharedData == null)
		{
			p_PolygoonSharedData = new PolygoonSharedData(p_ModelAnimator);
		}

		p_Model.p_AudioSource.Stop();
		p_PolygoonSharedData.SetData(modelToken.assetTransform, p_ModelAnimator, this, this.p_Data, p_Model, p_Collision);

		SetState(p_PolygoonSharedData.p_IdleState); // Should never be null

		// Each take adds one handler, so without a matching ReturnModels a second take would make
		// PauseCallback run twice.
		SingletonMonoBehaviour<UI>.Instance.PauseCallback += PauseCallback;

		p_Model.p_AudioSource.volume = 1.0f;
	}

	public override void ReturnModels()
	{
		if (p_ModelAnimator != null)
		{
			p_ModelAnimator.Stop();
			p_ModelAnimator = null;
		}

		// collsions can be null in the prefab
		if (collisionToken != null)
		{
			this.collisionToken.Return();
			this.collisionToken = null;
		}

		this.modelToken.Return();
		this.modelToken = null;
		// The current state's OnEndState runs after both tokens have already gone back to the
		// pool.
		SetState(null);

		SingletonMonoBehaviour<UI>.Instance.PauseCallback -= PauseCallback;

		// Restoring full volume stops a polygoon returned while paused from coming back muted.
		p_Model.p_AudioSource.volume = 1.0f;
		p_Model.p_AudioSource.Stop();
	}

	void PauseCallback(bool lState)
	{
		// Stopping the running fade keeps it from raising the volume again during the pause.
		if (lState)//Going To Pause
		{
			if (p_AudioUpCoroutine != null)
			{
				StopCoroutine(p_AudioUpCoroutine);
			}
			p_Model.p_AudioSource.volume = 0.0f;
		}
		else
		{
			p_AudioUpCoroutine = StartCoroutine(TweenVolumeUp());

		}
	}

	System.Collections.IEnumerator TweenVolumeUp()
	{
		float lElapsed = 0.0f;
		// The volume rises linearly with elapsed time, so at 0.25 seconds it is 0.25, and it ends
		// at 1 after about a second.
		while (lElapsed < 1.0f)
		{
			lElapsed += Time.deltaTime;
			p_Model.p_AudioSource.volume = Mathf.Min(lElapsed, 1.0f);

			yield return new WaitForEndOfFrame();
		}

		p_Model.p_AudioSource.volume = 1.0f;
	}

	public float GetTimeUntilCollision()
	{
		if ((modelToken != null) && (modelToken.assetTransform != null))
		{
			// Calculate time until collision
			float lOurPosition = modelToken.assetTransform.position.z;
			float lHugoPosition = SingletonMonoBehaviour<PlayerController>.Instance.m_FloorTransform.position.z;
			float lDistance = lOurPosition - lHugoPosition;

			float lHugoVelocity = SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity;
			float lOurVelocity = SpeedFactor;
			float lPolygoonVelocity = lHugoVelocity - lOurVelocity; // Hugo moves at constant speed polygoons always get closer to hug

			// The z gap is divided by the closing speed. For example, a gap of 20 with speeds 10
			// and 4 gives about 3.33 seconds. A polygoon behind the player gives a negative time,
			// and equal speeds divide by zero.
			float lTimeToCollision = lDistance / lPolygoonVelocity;
			return lTimeToCollision;
		}
		else
		{
			return 0.0f;
		}
	}

	/* IInvincibleHitReceiver */
	public override void OnInvincibleHit()
	{
		// Ending the state stops model updates and player-hit handling, while both tokens stay
		// held until ReturnModels.
		TrackObjectCollision.OnDestructableHit();

		// Reset models to idle state
		SetState(null);
		modelToken.assetGameObject.SetActive(false);
		collisionToken.assetGameObject.SetActive(false);
	}

	/////////////////////////////////////////
	//// Collision Callbacks
	/////////////////////////////////////////
	//
	//

	void OnTriggerEnterInternal(PolygoonCollision lSender)
	{
		// Contacts are ignored while no state is active, as after an invincible hit.
		if (p_PolygoonState != null)
		{
			p_PolygoonState.OnPlayerHit();
		}
	}

	//
	//
	/////////////////////////////////////////
	//// Private Impl Methods
	/////////////////////////////////////////
	//
	//

	// Could be more generalisedly implemented
	private int GetLane(Vector3 lPosition)
	{
		// x is divided by 3 and rounded, so x = -3.2 gives lane -1 and x = 4.4 gives lane 1.
		return Mathf.RoundToInt(lPosition.x / 3);
	}
}
