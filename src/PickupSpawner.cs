/*
 * Keeps fixed pools of pickup objects and places them in the level on request. Start builds one
 * asset pool per configured Pool, loading its model from the path the placeholder pickup manager
 * reports, and then CreatePools takes up to p_PoolCount tokens from each pool into that pool's
 * token list. CreatePickup first lets ApplyRestrictions block or swap the requested pickup type.
 * It then activates tokens from the first pool of the resulting type, either stacked in a chain or
 * spread around a ring, and moves each pool's p_PoolHead round-robin so the oldest tokens are
 * reused. StopAllPickups deactivates every held token but leaves it in its list for later reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using ResourceMan;

[System.Serializable]
public class PickupSpawner : SingletonMonoBehaviour<PickupSpawner>
{
	// The PickupSpawnerData's shape determines how the pickups spawn.
	// 
	// Chain: The pickup will be created at the 'lPosition' Vector3. This is useful
	// when creating a horizontal coin chain.
	//
	// Ring: The pickups will be created in a ring around the 'lPosition' Vector3.
	// This is useful when spawning vaccum rings.
	[System.Serializable]
	public class PickupSpawnerData
	{
		/// <summary>
		/// Only stores the values; the fallback pickup type is not a parameter because
		/// fallbackPickupType returns a fixed value.
		/// </summary>
		public PickupSpawnerData(ePickupShape lPickupShape,
		                         ePickups lPickupType,
		                         int lAmount,
		                         int lCoinFallbackAmount)
		{
			this.p_PickupShape = lPickupShape;
			this.p_PickupType = lPickupType;
			this.p_Amount = lAmount;
			this.p_CoinFallbackAmount = lCoinFallbackAmount;
		}
		
		public ePickupShape pickupShape
		{
			get { return this.p_PickupShape; }
		}
		
		public ePickups pickupType
		{
			get { return this.p_PickupType; }
		}
		
		public int amount
		{
			get { return this.p_Amount; }
		}
		
		/// <summary>
		/// Fixed to CoinSmall whatever was configured; only the fallback amount comes from the
		/// data.
		/// </summary>
		public ePickups fallbackPickupType
		{
			get { return ePickups.CoinSmall; }
		}
		
		public int fallbackAmount
		{
			get { return this.p_CoinFallbackAmount; }
		}
		
		
		[SerializeField] private ePickupShape p_PickupShape;
		[SerializeField] private ePickups p_PickupType;
		[SerializeField] private int p_Amount;
		[SerializeField] private int p_CoinFallbackAmount;
		
		public enum ePickupShape
		{
			Chain,
			Ring
		}
	}
	
	
	/// <summary>
	/// One entry per pickup type. The spawn methods use Array.Find, which returns only the first
	/// entry whose type matches, so later entries of the same type are built and stopped but never
	/// placed.
	/// </summary>
	[SerializeField]
	[Header("Pools")]
	private Pool[] p_Pools;
	
	
	/// <summary>
	/// The asset pools must exist before CreatePools runs, because CreatePools calls Take on each
	/// p_AssetPool.
	/// </summary>
	public void Start()
	{
		if (this.p_Pools != null
		    && this.p_Pools.Length > 0)
		{
			Pool lPool = null;
			string lModelPath = null;
			GameObject lPoolAsset = null;
			
			for(int i = 0, C = this.p_Pools.Length; i < C; i++)
			{
				lPool = this.p_Pools[i];
				
				// Each pool gets its own parent object named after its type, for example
				// "CoinSmallPoolTransform".
				lPool.p_PoolTransform = new GameObject(
					string.Format("{0}PoolTransform", lPool.p_PickupType.ToString())
				    ).transform;
				
				lModelPath = StaticTrackServiceProvider.Get().placeholderPickupManager.FindPickupModelPath(
					lPool.p_PickupType
				);
				lPoolAsset = ResMan.Instance.LoadObjectWithTheme<GameObject>("Core", lModelPath);
				
				lPool.p_AssetPool = new AssetPool(
					lPoolAsset,
					lPool.p_PoolCount,
					lPool.p_PoolTransform,
					false
				);
				// Runs here, before CreatePools takes p_PoolCount tokens from this pool.
				lPool.p_AssetPool.UpdateInstanceCountImmediately();
			}
		}
		
		this.CreatePools();
	}
	
	/// <summary>
	/// Caches the path in p_ModelPath, so the manager is queried only while the cache is empty. On
	/// failure it logs to both the Unity console and MoonBug and returns the empty value, which
	/// CreatePools treats as "skip this pool".
	/// </summary>
	private string GetPoolModelPath(Pool lPool)
	{
		if (string.IsNullOrEmpty(lPool.p_ModelPath))
		{
			string lPoolModelPath = StaticTrackServiceProvider.Get().placeholderPickupManager.FindPickupModelPath(
				lPool.p_PickupType
			);
			
			if (!string.IsNullOrEmpty(lPoolModelPath))
			{
				lPool.p_ModelPath = lPoolModelPath;
			}
			else
			{
				Debug.LogError("[PickupSpawner] Cannot get pickup path for '" + lPool.p_PickupType.ToString() + "'!");
				MoonBug.LogError("[PickupSpawner] Cannot get pickup path for '" + lPool.p_PickupType.ToString() + "'!", false);
			}
		}
		
		return lPool.p_ModelPath;
	}
	
	/// <summary>
	/// A pool whose model path cannot be resolved keeps a null token list, so the spawn methods and
	/// StopAllPickups pass over it.
	/// </summary>
	private void CreatePools()
	{
		if (this.p_Pools != null && this.p_Pools.Length > 0)
		{
			Pool lPool = null;
			string lModelPath = null;
			AssetToken lToken = null;
			
			for (int i = 0, C = this.p_Pools.Length; i < C; i++)
			{
				lPool = this.p_Pools[i];
				
				lModelPath = this.GetPoolModelPath(lPool);
				
				if (!string.IsNullOrEmpty(lModelPath))
				{
					if (lPool.p_Tokens == null)
					{
						lPool.p_Tokens = new List<AssetToken>(lPool.p_PoolCount);
					}
					else
					{
						// Clearing the existing list keeps a repeated call from adding a second
						// set of tokens.
						lPool.p_Tokens.Clear();
					}
					
					for (int j = 0; j < lPool.p_PoolCount; j++)
					{
						lToken = lPool.p_AssetPool.Take();
						
						// Null results from Take are dropped, so the list can end up holding fewer
						// than p_PoolCount tokens.
						if (lToken != null)
						{
							lPool.p_Tokens.Add(lToken);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The checks run in order and the first match wins. In any game type other than Standard, only
	/// CoinJump passes and everything else becomes None with amount 0. A Token becomes the coin
	/// fallback once the weekly hunt is complete. A MysteryBox becomes the coin fallback while its
	/// tutorial lock is active or after the player has already collected one.
	/// </summary>
	private void ApplyRestrictions(PickupSpawnerData lData,
	                               out ePickups lPickupType,
	                               out int lAmount)
	{
		// Spawn pickup game specific.
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.Standard
		    && lData.pickupType != ePickups.CoinJump)
		{
			lPickupType = ePickups.None;
			// With an amount of 0 the shape loops run no iterations, so nothing is placed.
			lAmount = 0;
			
			return;
		}
		
		// Exception handling for tokens if the WeeklyHunt is completed.
		if (lData.pickupType == ePickups.Token
		    && SingletonMonoBehaviour<WeeklyHuntManager>.Instance.IsComplete())
		{
			lPickupType = lData.fallbackPickupType;
			lAmount = lData.fallbackAmount;
			
			return;
		}
		
		// Exception handling for mystery boxes if either the mystery box tutorial lock is active or the
		// player already collected an mystery box.
		if (lData.pickupType == ePickups.MysteryBox
		    && (TutorialController.IsLockActive(TutorialController.eTutorialLock.PickupMysteryBox)
		        || SingletonMonoBehaviour<PlayerController>.Instance.MysteryBoxesCollected > 0))
		{
			lPickupType = lData.fallbackPickupType;
			lAmount = lData.fallbackAmount;
			
			return;
		}
		
		// The pickup is supported by the current game mode and no exception applies.
		// The PickupType and Amount can be used.
		lPickupType = lData.pickupType;
		lAmount = lData.amount;
	}
	
	/// <summary>
	/// Places lAmount tokens evenly on a circle of radius 1.5 in the XY plane around lPosition.
	/// Example: 4 tokens get angles 0, π/2, π and 3π/2, giving offsets (1.5,0), (0,1.5), (-1.5,0)
	/// and (0,-1.5).
	/// </summary>
	private void CreatePickupRing(ePickups lPickupType,
	                              int lAmount,
	                              Vector3 lPosition)
	{
		if (this.p_Pools != null && this.p_Pools.Length > 0)
		{
			Pool lSearchedPool = System.Array.Find(this.p_Pools, delegate(Pool lSearch) {
				return lSearch.p_PickupType == lPickupType;
			});
			
			if (lSearchedPool != null && lSearchedPool.p_Tokens != null)
			{
				AssetToken lToken = null;
				PickupBase lPickupBase = null;
				// The angle step that divides a full turn into lAmount equal parts.
				float lAngleFactor = (Mathf.PI * 2) / lAmount;
				float lCurrentAngle = 0f;
				Vector3 lFinalPosition = Vector3.zero;
				
				for (int i = 0; i < lAmount; i++)
				{
					// p_PoolHead picks the next slot in turn. When lAmount exceeds p_PoolCount it
					// wraps around, and tokens that are still active are moved to the new
					// positions.
					lToken = lSearchedPool.p_Tokens[lSearchedPool.p_PoolHead];
					
					if (lToken != null)
					{
						lToken.assetGameObject.SetActive(true);
						lPickupBase = lToken.assetGameObject.GetComponent<PickupBase>();
						
						if (lPickupBase != null)
						{
							lPickupBase.m_AttractMagnet = true;
							lPickupBase.m_AttractDoubleJump = true;
							lPickupBase.delayStart = 0f;
						}
					
						lFinalPosition = lPosition;
						lFinalPosition.x += (Mathf.Cos(lCurrentAngle) * 1.5f);
						lFinalPosition.y += (Mathf.Sin(lCurrentAngle) * 1.5f);
						
						lToken.assetTransform.position = lFinalPosition;
						
						// The angle advances only when a token was placed, so a null slot leaves
						// no gap in the ring.
						lCurrentAngle += lAngleFactor;
					}
					
					// The head moves past null slots too, so the next request starts after them.
					lSearchedPool.p_PoolHead++;
					
					if (lSearchedPool.p_PoolHead >= lSearchedPool.p_PoolCount)
					{
						lSearchedPool.p_PoolHead = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stacks every token at lPosition but staggers their start delays. Example: 5 tokens get
	/// delayStart 0, 0.1, 0.2, 0.3 and 0.4, so all delays stay below 0.5.
	/// </summary>
	private void CreatePickupChain(ePickups lPickupType,
	                               int lAmount,
	                               Vector3 lPosition)
	{
		if (this.p_Pools != null && this.p_Pools.Length > 0)
		{
			Pool lSearchedpool = System.Array.Find(this.p_Pools, delegate(Pool lSearch) {
				return lSearch.p_PickupType == lPickupType;
			});
			
			if (lSearchedpool != null && lSearchedpool.p_Tokens != null)
			{
				AssetToken lToken = null;
				PickupBase lPickupBase = null;
				float lDelayFactor = 0.5f / lAmount;
				
				for (int i = 0; i < lAmount; i++)
				{
					lToken = lSearchedpool.p_Tokens[lSearchedpool.p_PoolHead];
					
					if (lToken != null)
					{
						lToken.assetGameObject.SetActive(true);
						lPickupBase = lToken.assetGameObject.GetComponent<PickupBase>();
						
						if (lPickupBase != null)
						{
							lPickupBase.m_AttractMagnet = true;
							lPickupBase.m_AttractDoubleJump = true;
							lPickupBase.delayStart = lDelayFactor * i;
						}
						
						lToken.assetTransform.position = lPosition;
					}
					
					lSearchedpool.p_PoolHead++;
					
					if (lSearchedpool.p_PoolHead >= lSearchedpool.p_PoolCount)
					{
						lSearchedpool.p_PoolHead = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The shape comes from the original data, while the type and amount come from
	/// ApplyRestrictions, so a swapped fallback is placed in the requested shape. A shape other
	/// than Chain or Ring places nothing.
	/// </summary>
	public void CreatePickup(PickupSpawnerData lData,
	                         Vector3 lPosition)
	{
		if (lData == null || lData.pickupType == ePickups.None)
		{
			return;
		}
		
		ePickups lPickupType = ePickups.None;
		int lAmount = 0;
		
		this.ApplyRestrictions(lData, out lPickupType, out lAmount);
		
		// 'lPickupType.None' means a behaviour which ignores the spawner was needed.
		switch (lData.pickupShape)
		{
			case PickupSpawnerData.ePickupShape.Chain:
				this.CreatePickupChain(lPickupType, lAmount, lPosition);
				break;
		
			case PickupSpawnerData.ePickupShape.Ring:
				this.CreatePickupRing(lPickupType, lAmount, lPosition);
				break;
		}
	}
	
	/// <summary>
	/// Skips pools without a token list, which CreatePools sets up only for pools whose model
	/// path was found.
	/// </summary>
	public void StopAllPickups()
	{
		if (this.p_Pools != null && this.p_Pools.Length > 0)
		{
			int lPoolCount = this.p_Pools.Length;
			int lSubCount = 0;
			int j = 0;
			Pool lPool = null;
			
			for (int i = 0; i < lPoolCount; i++)
			{
				lPool = this.p_Pools[i];
				
				if (lPool.p_Tokens == null)
				{
					continue;
				}
				
				lSubCount = lPool.p_Tokens.Count;
				
				for (j = 0; j < lSubCount; j++)
				{
					lPool.p_Tokens[j].assetGameObject.SetActive(false);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Only the type and count are set in the inspector; every other field is built at runtime by
	/// Start and CreatePools.
	/// </summary>
	[System.Serializable]
	private class Pool
	{
		[SerializeField] public ePickups p_PickupType;
		[SerializeField] public int p_PoolCount;
		[System.NonSerialized][HideInInspector] public Transform p_PoolTransform;
		[System.NonSerialized][HideInInspector] public AssetPool p_AssetPool;
		[System.NonSerialized][HideInInspector] public List<AssetToken> p_Tokens;
		/// <summary>
		/// Cache filled by GetPoolModelPath.
		/// </summary>
		[System.NonSerialized][HideInInspector] public string p_ModelPath;
		/// <summary>
		/// Index of the next token to hand out; the spawn methods keep it between 0 and p_PoolCount
		/// - 1 by wrapping it.
		/// </summary>
		[System.NonSerialized][HideInInspector] public int p_PoolHead;
	}
}
