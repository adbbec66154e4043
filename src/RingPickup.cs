using UnityEngine;

/// <summary>
/// Coin ring pickup: child coins rotate with the player's speed, scale up as the player gets near,
/// and once picked up are pulled towards the player.
/// </summary>
public class RingPickup : PickupBase
{
	public float maxScaleDistance;
	public float scaleTransitionDistance;
	public AnimationCurve scaleCurve;
	public Transform coinRoot;
	public float rotateSpeed;
	CoinPickup[] coins;
	Transform[] coinTrans;
	Vector3[] localCoinPositions;
	bool isPickedUp;
	public float pickupMagnetStrength = 150f;
	public float pickedUpRotateFactor = 4f;
	
	public override void Awake()
	{
		base.Awake();
		coins = gameObject.GetComponentsInChildren<CoinPickup>(true);
		coinTrans = new Transform[coins.Length];
		localCoinPositions = new Vector3[coins.Length];
		for(int i = 0; i < coins.Length; i++)
		{
			coinTrans[i] = coins[i].transform;
			// Stores each coin's start position in ring-local space so that pooled reuse can put
			// the coins back after they have been pulled away.
			localCoinPositions[i] = m_CachedTransform.InverseTransformPoint(coinTrans[i].position);
		}
	}
	
	public void ResetCoinPositions()
	{
		for(int i = 0; i < coins.Length; i++)
		{
			coinTrans[i].position = m_CachedTransform.TransformPoint(localCoinPositions[i]);
			// Coins ignore ordinary pickup handling until the ring itself is collected.
			coins[i].m_BehaviourFlags |= eBehaviour.IgnoredByPickup;
			coins[i].gameObject.SetActive(true);
		}
	}
	
	override public void OnEnable()
	{
		base.OnEnable();
		ResetCoinPositions();
		isPickedUp = false;
	}
	
	override public void OnDisable()
	{
		//don't call OnDisable for the coins when the ring has been picked up
		if(!isPickedUp)
		{
			base.OnDisable();
		}
	}

	public void ArrangeChildCoins()
	{
		CoinPickup[] coins = transform.GetComponentsInChildren<CoinPickup>(true);
		for(int i = 0; i < coins.Length; i++)
		{
			coins[i].name = "Coin " + i;
			// Each coin gets a start rotation offset spread over 180°, e.g. 4 coins give 0, 45, 90
			// and 135.
			coins[i].localRotOffset = (i * 180f) / coins.Length;
			float thetaRad = -Mathf.PI / 180.0f * ((360f * i) / coins.Length);
		
			//put the child coins around the parent
			coins[i].transform.localPosition = new Vector3( -Mathf.Sin(thetaRad) * 1.5f, Mathf.Cos(thetaRad) * 1.5f, 0f);
		}
	}

	override public void OnPickup()
	{ 
		base.OnPickup();
		isPickedUp = true;
		
		for(int i = 0; i < coins.Length; i++)
		{
			// Clearing the flag lets the normal pickup logic collect each coin.
			coins[i].m_BehaviourFlags &= ~eBehaviour.IgnoredByPickup;
		}
		
		//make sure none of the coins are suppressed by a magnet as we are destroying the game object so we can't reset the coin values
		base.OnDisable();
	}

	void Update()
	{
		float rotateDelta = rotateSpeed;
		
		if(isPickedUp)
		{
			rotateDelta *= pickedUpRotateFactor;
		}
		
		// Spin scales with the player's velocity relative to its maximum, and is faster by
		// pickedUpRotateFactor after pickup.
		coinRoot.Rotate(0f, 0f, -rotateDelta * PlayerController.Instance.CurrentVelocityDelta / PlayerController.Instance.MaxVelocity);
		
		float distToHugo = (PlayerController.Instance.m_HugoTransform.position - m_CachedTransform.position).magnitude;
		// t is 0 beyond maxScale+2×transition from the player and 1 within maxScale+transition,
		// ramping linearly in between.
		float t = 1f - Mathf.Clamp01((distToHugo - (maxScaleDistance + scaleTransitionDistance)) / scaleTransitionDistance);
		float scale = scaleCurve.Evaluate(t);
		
		Vector3 localScale = new Vector3(scale, scale, scale);
		
		for(int i = 0; i < coins.Length; i++)
		{
			coins[i].m_CachedTransform.localScale = localScale;
			
			//if this ring has been picked up then the coins need to move towards Hugo
			//(We can't be sure which pickup seeker will be working on this coin)
			if(isPickedUp && coins[i].gameObject.activeSelf)
			{
				coins[i].Attract(PlayerController.Instance.m_HugoTransform.position, pickupMagnetStrength);
			}
			
			//rotate the coins to face the camera
			coinTrans[i].rotation = m_CachedTransform.rotation;
		}
	}
}
