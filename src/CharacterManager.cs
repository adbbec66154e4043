/*
 * Drives the player's avatar. It picks a character from an inspector list and creates its base and
 * animation prefabs under the PlayerController transforms. It then loads each outfit category from
 * asset bundles and binds the clothing skinned meshes to the shared rig bone list. Segment
 * textures are composited by an offscreen camera into a render texture that the avatar material
 * samples. Start must run before any character is created, because it allocates the render texture
 * and the clothing dictionary. After that, outfit changes, face animation and wingsuit swaps only
 * set m_RenderAvatar, and LateUpdate does the actual render once per frame. It also handles
 * footsteps, the ground shadow, the framed character window and store or token unlock queries.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using BrivaRo.FFBundleManager;

using Random = UnityEngine.Random;
using StoreItem = FuzzNetClient.Store.Core.StoreItem;
using StoreFront = FuzzNetClient.Store.Core.StoreFront;
using StoreItems = FuzzNetClient.HugoTrollRace2.StoreItems;

/// <summary>
/// Abstract singleton. Subclasses decide when footstep sounds play and when face animation is
/// forced, and they may override the two post-process hooks that run after a character or an item
/// is created.
/// </summary>
public abstract class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
	//------------------------------------------------------
	[Serializable]
	public class WindowDisplayData
	{
		/// <summary>
		/// Inspector-set framing passed as one unit to DisplayCharacterWindow or
		/// DisplayCharacterPosition. Scale is added to the window anchor's z position and Rotation
		/// is used as a yaw angle in degrees.
		/// </summary>
		[SerializeField]
		protected Vector2 m_FocalPoint;
		public Vector2 FocalPoint { get { return m_FocalPoint; } }

		[SerializeField]
		protected float m_Scale;
		public float Scale { get { return m_Scale; } }

		[SerializeField]
		protected float m_Rotation;
		public float Rotation { get { return m_Rotation; } }
	}

	//------------------------------------------------------
	
	[Header("- Character Controls -")]
	[SerializeField]
	protected string m_DefaultCharacter;
	/// <summary>
	/// Searched by m_Name when creating a character. The first entry is used only when no character
	/// is current yet and no name matches.
	/// </summary>
	[SerializeField]
	protected CharacterData[] m_CharacterList;
	
	//------------------------------------------------------

	[Header("- Render Controls -")]
	public GameObject m_Root;
	public Camera m_AvatarCamera;
	/// <summary>
	/// Index 1 holds the eye texture and index 2 the mouth texture. Outfit segments start at
	/// kOutfitIndexOffset, and _ChangeItem finds an item's material by the name "Avatar_" plus the
	/// prefab name.
	/// </summary>
	public Material[] m_SegmentMaterial;
	public Material m_AvatarMaterial;
	/// <summary>
	/// One slot per outfit segment, where slot index = material index minus kOutfitIndexOffset.
	/// Each texture's name is set to "prefab/bundle" and doubles as the key of that slot's clothing
	/// object in m_ClothingObject.
	/// </summary>
	public Texture[] m_AvatarTextures;
	/// <summary>
	/// Alternate texture set that WingSuit(true) pushes to the segment materials instead of
	/// m_AvatarTextures.
	/// </summary>
	public Texture[] m_WingsuitTextures;
	/// <summary>
	/// Allocated by OpenCharacterRenderWindow and released by CloseCharacterRenderWindow.
	/// </summary>
	public RenderTexture m_WindowRenderTexture;
	/// <summary>
	/// Height reference for footstep detection: a foot counts as down when it is less than the
	/// character's threshold above this transform.
	/// </summary>
	public Transform m_Floor;

	public AudioPoolRandomClip m_HeavyFootSound;
	/// <summary>
	/// Replaced with the hip bone whenever a character is created, so the inspector value only
	/// matters before the first creation.
	/// </summary>
	public Transform m_ShadowBone;

	//------------------------------------------------------
	// Misc
	
	[Header("- Misc -")] 
	protected CharacterData m_CurrentCharacter;
	/// <summary>
	/// Maps category to item name. ChangeItem writes it as soon as a load is requested, so it can
	/// name an item whose bundle has not finished loading.
	/// </summary>
	protected Dictionary<string, string> m_CurrentOutfit = new Dictionary<string, string>();
	public Dictionary<string, string> CurrentOutfit { get { return m_CurrentOutfit; } }

	protected GameObject m_AvatarCameraGameObject;

	/// <summary>
	/// Dirty flag set by face, texture and wingsuit changes. LateUpdate consumes it by calling
	/// RenderAvatar, which clears it.
	/// </summary>
	[SerializeField]
	protected bool m_RenderAvatar;
	/// <summary>
	/// One-shot request: after the next render, the render texture is copied into m_Texture and the
	/// flag is cleared.
	/// </summary>
	[SerializeField]
	protected bool m_StoreRenderAvatar;
	[SerializeField]
	protected RenderTexture m_RenderTexture;
	[SerializeField]
	protected Texture2D m_Texture;

	protected Transform m_HeadBoneTransform;
	protected Transform m_FaceBoneTransform;
	protected Transform m_MeshTransform;
	protected Transform m_RootBoneTransform;

	protected Transform m_HipBoneTransform;
	
	public string CharacterName { get { return m_CurrentCharacter == null ? null : m_CurrentCharacter.m_Name; } }
    public string AssetName { get { return m_CurrentCharacter == null ? null : m_CurrentCharacter.m_AssetName; } }

    public Transform HipBoneTransform { get { return m_HipBoneTransform; } }
	
	/// <summary>
	/// Remembered so that _ChangeItem can reapply whichever texture set is active after a new item
	/// texture arrives.
	/// </summary>
	protected bool m_Wingsuit;

	//The list of ASSET BUNDLE SLOTS that are on
	protected Dictionary<string, GameObject> m_ClothingObject;
	
	//Need to store these in an array to speed into finding a bone from a skin mesh render
	protected Transform[] m_RigTransforms;
	/// <summary>
	/// Ordered to match OutfitItem.bones on the base prefab, so it can be assigned directly to
	/// every clothing SkinnedMeshRenderer.bones.
	/// </summary>
	protected Transform[] m_BoneList;

	// Fave
	protected bool m_Blink;
	/// <summary>
	/// Counts down by Time.deltaTime in DetectFaceChange. On reaching zero the eyes toggle between
	/// blinking and open.
	/// </summary>
	protected float m_BlinkTimer;

	/// <summary>
	/// User-setting key per character and category. For example, character "A" with category "Hat"
	/// gives "Outfit_A_Hat".
	/// </summary>
	protected const string m_OutfitPrefix = "Outfit_{0}_{1}";

	/// <summary>
	/// Material index of the first outfit segment. Eye and mouth materials sit at 1 and 2 below it,
	/// so material i maps to avatar texture slot i - 3.
	/// </summary>
	protected const int kOutfitIndexOffset = 3;

	//------------------------------------------------------

	[Header("- Attachments -")]
	public string m_MeshBone = string.Empty;

	public string m_FaceBone = string.Empty;
	public string m_HeadBone = string.Empty;
	public string m_RootBone = string.Empty;
	public string m_HipBone = string.Empty;

	public string m_LeftFootBone = string.Empty;
	public string m_RightFootBone = string.Empty;

	/// <summary>
	/// Used instead of the category default when CheckCharacterClothing reverts a "Filter"
	/// category.
	/// </summary>
	public string m_DefaultFilter = string.Empty;

	//------------------------------------------------------

	protected Transform m_LeftFootBoneTransform;
	protected Transform m_RightFootBoneTransform;
	/// <summary>
	/// Per-foot latches so each footstep sound plays once per contact, not on every frame the foot
	/// stays low.
	/// </summary>
	protected bool m_LeftFootDown;
	protected bool m_RightFootDown;
	
	//------------------------------------------------------

	protected Vector3 m_OldFaceBoneScale = Vector3.zero;
	/// <summary>
	/// A value of -1 means no pending change. A non-negative value is a texture index waiting to be
	/// applied once the face bone scale settles.
	/// </summary>
	protected int m_MouthIndex = -1;
	protected int m_OldMouthIndex = -1;
	protected int m_EyeIndex = -1;
	protected int m_OldEyeIndex = -1;

	//------------------------------------------------------
	protected GameObject[] m_HeadMeshes;

	//------------------------------------------------------

	protected bool m_FaceChangeEnabled = true;

	protected bool m_BonusCharacterUnlocked;

	//------------------------------------------------------

	protected Vector3 m_OldCharacterPos;
	/// <summary>
	/// Hugo transform pose saved by DisplayCharacterWindow and restored by
	/// StopDisplayCharacterWindow.
	/// </summary>
	protected Quaternion m_OldCharacterRot;
	protected bool m_CharacterWindowActive;

	//------------------------------------------------------
	public void Start()
	{
		// Requires m_AvatarCamera, m_AvatarMaterial and PerformanceDetector to be available at
		// Start.
		m_AvatarCameraGameObject = m_AvatarCamera.gameObject;
		// LOW uses a 512x512 avatar texture and every other listed level uses 1024x1024, all with
		// a 16-bit depth buffer.
		switch(PerformanceDetector.Instance.performanceLevel)
		{
			case PerformanceDetector.PerformanceLevel.HIGH:
				m_RenderTexture = new RenderTexture(1024, 1024, 16);
				break;
			case PerformanceDetector.PerformanceLevel.MEDIUM:
				m_RenderTexture = new RenderTexture(1024, 1024, 16);
				break;
			case PerformanceDetector.PerformanceLevel.LOW:
				m_RenderTexture = new RenderTexture(512, 512, 16);
				break;
			case PerformanceDetector.PerformanceLevel.UNKNOWN:
				m_RenderTexture = new RenderTexture(1024, 1024, 16);
				break;
		}
		
		// The texture is created and bound to the avatar material before any clothing uses that
		// material, so every clothing mesh samples this composited render.
		m_RenderTexture.Create();
		m_RenderTexture.name = "Avatar Render Texture";
		m_AvatarMaterial.mainTexture = m_RenderTexture;

		// The camera stays disabled so that it draws only during the explicit Render call in
		// RenderAvatar, not every frame.
		m_AvatarCamera.enabled = false;
		m_AvatarCamera.targetTexture = m_RenderTexture;
		
		// Must exist before any character is created, because RemoveCharacter and _ChangeItem
		// index into it without a null check.
		m_ClothingObject = new Dictionary<string, GameObject>();

		ClearCharacterItems();

		// Debug menu toggle. Turning it off stops LateUpdate from calling DetectFaceChange.
		MoonBug.AddToggle(MoonBug.Menu.CHARACTER, "Face Changes", m_FaceChangeEnabled, delegate(bool enabled)
		{
			m_FaceChangeEnabled = enabled;
		});
	}
	//------------------------------------------------------
	protected void ClearCharacterItems()
	{
		// Reuses the existing dictionary when there is one, so code holding the CurrentOutfit
		// reference sees the cleared contents.
		if(m_CurrentOutfit == null)
		{
			m_CurrentOutfit = new Dictionary<string, string>();
		}
		else
		{
			m_CurrentOutfit.Clear();
		}
	}
	//------------------------------------------------------
	public void InitCharacter(string lCharacterName, bool lUser = true)
	{
		//clear up old char
		if ( lCharacterName != CharacterName || m_CurrentCharacter == null)
		{
			// A full rebuild happens only when the name differs from the current character or none
			// is loaded. Calling again with the current name keeps the instance and outfit as they
			// are.
			RemoveCharacter();
			CreateCharacter(lCharacterName, lUser);
		}
	}
	//------------------------------------------------------
	public void ChangeCharacter(string lCharacterName)
	{
		// The name saved is the one actually created, which can differ from the request when
		// CreateCharacter falls back to the first list entry.
		InitCharacter(lCharacterName, true);
		
		if(m_CurrentCharacter != null)
		{
			User.Instance.SetSetting("Current_Character", m_CurrentCharacter.m_Name);
		}
	}
	//------------------------------------------------------
	public void RemoveCharacter()
	{
		if (m_CurrentCharacter != null)
		{
			// Tears down the loaded character's objects and outfit state. m_CurrentCharacter
			// itself is left assigned.
			RemoveCharacter(m_CurrentCharacter);
		}
	}

	//------------------------------------------------------
	public void CreateBootCharacter()
	{
		// Creates without removing first, so it is meant for when no character instance exists
		// yet.
		CreateCharacter(GetSavedCharacter(), true);
	}

	//------------------------------------------------------
	public void ResetCharacter()
	{
		RemoveCharacter();
		CreateCharacter(GetSavedCharacter(), true);
	}

	//------------------------------------------------------
	public string GetSavedCharacter()
	{
		string lCharacterName = null;
		// An unknown saved name is replaced by m_DefaultCharacter and written back. When nothing
		// is saved, the default is returned without writing a setting.
		if(User.Instance.GetSetting("Current_Character", out lCharacterName))
		{
			CharacterData data = Array.Find(m_CharacterList, delegate(CharacterData lCharacter) { return lCharacter.m_Name == lCharacterName; });
			if (data == null)
			{
				lCharacterName = m_DefaultCharacter;
				User.Instance.SetSetting("Current_Character", lCharacterName);
			}
		}
		else
		{
			lCharacterName = m_DefaultCharacter;
		}

		return lCharacterName;
	}
	//------------------------------------------------------
	public void LoadCharacter(string lCharacterName)
	{
		// if we dont pass an array for outfit, we will go back to defaults
		LoadCharacter(lCharacterName, new KeyValuePair<string, string>[0]);
	}
	//------------------------------------------------------
	public void LoadCharacter(string lCharacterName, params KeyValuePair<string, string>[] lItems )
	{
		//happens for other player and we only check here as it is a character change
		InitCharacter(lCharacterName, false);

		// Applies an outfit for a non-local character. InitCharacter with lUser false skips
		// RefreshCharacter, so the saved settings are not loaded here. Items come from lItems, or
		// from category defaults where the pairs don't supply them.
		CharacterData.OutfitCategory[] lOutfitCatagories = m_CurrentCharacter.m_OutfitCategories;
		for (int i = 0; i < lOutfitCatagories.Length; ++i)
		{
			for ( int j = 0; j < lItems.Length; ++j )
			{
				bool found = false;
				if(lOutfitCatagories[i].m_Category == lItems[j].Key)
				{
					// A matching key with a null value ends the scan of lItems for this category
					// without calling ChangeItem for it.
					if(lItems[j].Value == null)
					{
						break;
					}

					// With loadIfNotCached false and preventFallback true, ChangeItem does not
					// rewrite the local user's saved setting even if this bundle previously
					// failed. It still requests the load.
					ChangeItem(lOutfitCatagories[i].m_Category, lItems[j].Value, false, true);
					found = true;
					break;
				}
				
				if (!found)
				{
					ChangeItem(lOutfitCatagories[i].m_Category, m_CurrentCharacter.GetDefault(lOutfitCatagories[i].m_Category), false, true);
				}
			}
		}

		// Outfit powers are not registered while the T-shirt editor is active.
		if( !TShirtEditorController.EditorActive )
		{
			OutfitPowerManager.Instance.RegisterOutfit( m_CurrentOutfit );
		}
	}
	//------------------------------------------------------
	public void LateUpdate()
	{
		// While the T-shirt editor is active, only avatar rendering runs. The shadow, footsteps
		// and face animation are all skipped.
		if( TShirtEditorController.EditorActive )
		{
			if(m_RenderAvatar || m_StoreRenderAvatar)
			{
				RenderAvatar();
				if(m_StoreRenderAvatar)
				{
					m_StoreRenderAvatar = false;
					StoreRenderTexture();
				}
			}
			return;
		}


		if(m_CurrentCharacter != null)
		{
			//this will only be true when isn't flying (yes this is meant to be inverted)
			if(!ShouldDoFootstepSFX())
			{
				if(m_ShadowBone != null)
				{
					// The shadow takes the hip bone's x and z with the Hugo transform's y, so it
					// follows the body horizontally but stays at the character root's height.
					m_ShadowPos.x	= m_ShadowBone.position.x;
					m_ShadowPos.y = PlayerController.Instance.m_HugoTransform.position.y;
					m_ShadowPos.z = m_ShadowBone.position.z;
					PlayerController.Instance.m_FloorTransform.position = m_ShadowPos;
				}
			}
			else
			{
				DoFootsteps();
			}
			
			// Face animation runs at HIGH performance, or on lower levels only when the subclass
			// forces it.
			if(ShouldForceFaceAnimation() || PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
			{
				//fave animation
				if(m_FaceChangeEnabled && m_FaceBoneTransform != null)
				{
					DetectFaceChange();
				}
			}
			
			// Rendering comes after the face update so this frame's eye and mouth textures are
			// included. The store step follows the render so m_Texture captures the new image.
			if(m_RenderAvatar || m_StoreRenderAvatar)
			{
				RenderAvatar();
				if(m_StoreRenderAvatar)
				{
					m_StoreRenderAvatar = false;
					StoreRenderTexture();
				}
			}
		}
	}
	//------------------------------------------------------
	protected Vector3 m_ShadowPos = Vector3.zero;
	//------------------------------------------------------
	public void ResetShadow()
	{
		// Re-enables and un-rotates the floor shadow and seeds m_ShadowPos with the Hugo position,
		// so the next LateUpdate starts from the character's current spot.
		PlayerController.Instance.m_FloorTransform.gameObject.SetActive(true);
		PlayerController.Instance.m_FloorTransform.rotation = Quaternion.identity;
		m_ShadowPos = PlayerController.Instance.m_HugoTransform.position;
	}

	//------------------------------------------------------
	protected void RemoveCharacter(CharacterData lCharacterData)
	{
		//cancel any outstanding load requests.
		for(int j = 0; j < m_CurrentCharacter.m_OutfitCategories.Length; j++)
		{
			// Load priorities are category index + 1, matching ChangeItem, so priorities 1 through
			// N cover every category's queued loads.
			AssetBundleManager.Instance.CancelAllInQueue((j + 1));	
		}
		
		// Each non-null texture's name is the m_ClothingObject key for its slot, so the matching
		// clothing instance is destroyed along with the texture reference.
		for( int i = 0; i < m_AvatarTextures.Length; ++i )
		{
			if(m_AvatarTextures[i] != null)
			{
				string lName = m_AvatarTextures[i].name;

				m_HeadMeshes = null;
				
				m_AvatarTextures[i] = null;

				if(m_ClothingObject.ContainsKey(lName))
				{
					GameObject.Destroy(m_ClothingObject[lName]);
					m_ClothingObject.Remove(lName);
				}
			}
		}

		// Unused assets are unloaded both before and after the rig objects are destroyed.
		Resources.UnloadUnusedAssets();
		
		// Destroys the animation manager and character instances that CreateCharacter created and
		// clears the PlayerController references to them.
		GameObject.Destroy(PlayerController.Instance.m_HugoAnimationManager.gameObject);
		PlayerController.Instance.m_HugoAnimationManager = null;
		PlayerController.Instance.m_HugoRigTransformRoot = null;
		
		GameObject.Destroy(PlayerController.Instance.m_HugoAnimationTransform.gameObject);
		PlayerController.Instance.m_HugoAnimationTransform = null;

		ClearCharacterItems();

		Resources.UnloadUnusedAssets();
	}
	//------------------------------------------------------
	public string[] Characters
	{
		get
		{
			// Returns asset names, not the m_Name values that InitCharacter and the settings use.
			return m_CharacterList.Select(c => c.m_AssetName).ToArray();
		}
	}
	//------------------------------------------------------
	protected void CreateCharacter(string lCharacterName, bool lUser)
	{
		Debug.Log( string.Format( "lCharacter = {0} num chars = {1}", lCharacterName, m_CharacterList.Length ) );

		// Linear search by m_Name. If nothing matches while a previous entry is still in
		// m_CurrentCharacter, that previous entry stays selected.
		for( int i = 0; i < m_CharacterList.Length; ++i )
		{
			Debug.Log( string.Format( "m_CharacterList[lCount].m_Name = {0}", m_CharacterList[i].m_Name ) );
			if (m_CharacterList[i].m_Name == lCharacterName)
			{
				m_CurrentCharacter = m_CharacterList[i];
				break;
			}
		}

		if(m_CurrentCharacter == null && m_CharacterList.Length > 0)
		{
			m_CurrentCharacter = m_CharacterList[0];
		}
		
		// Saved outfit settings are validated before anything is built, so the RefreshCharacter
		// call later reads settings already reverted to defaults where needed.
		CheckCharacterClothing();

		// The base prefab is attached under the Hugo transform. Its "SquashStretchRoot" child
		// becomes the rig root that all bone lookups search.
		GameObject lCharacterGameObject	= (GameObject)Instantiate(m_CurrentCharacter.m_CharacterBase);
		Transform lCharacterTransform	= lCharacterGameObject.transform;
		Generic.ObjectAttach(lCharacterTransform, PlayerController.Instance.m_HugoTransform);

		PlayerController.Instance.m_HugoAnimationTransform = lCharacterTransform;
		PlayerController.Instance.m_HugoRigTransformRoot = lCharacterTransform.Find("SquashStretchRoot");

		//Pre-sort both the animation root and the general root
		m_RigTransforms = PlayerController.Instance.m_HugoRigTransformRoot.GetComponentsInChildren<Transform>();

		// Transform.Find takes the inspector bone strings as child paths. A path that is not found
		// leaves the field null.
		m_HeadBoneTransform = lCharacterTransform.Find(m_HeadBone);

		// The face bone is looked up only for characters with a face render type. LateUpdate skips
		// face animation while it is null.
		if (m_CurrentCharacter.m_UpdatedFace != eFaceRenderType.None)
		{
			m_FaceBoneTransform = lCharacterTransform.Find(m_FaceBone);

			// A scale of 10 is far from any real face bone scale, so the first DetectFaceChange
			// sees a change of at least 0.01 on both axes and computes eye and mouth indices from
			// the bone.
			m_OldFaceBoneScale = Vector3.one * 10f;
			DetectFaceChange();
		}
		else
		{
			m_FaceBoneTransform = null;
		}

		m_RootBoneTransform = lCharacterTransform.Find(m_RootBone);
		m_MeshTransform = lCharacterTransform.Find(m_MeshBone);

		m_LeftFootBoneTransform = lCharacterTransform.Find(m_LeftFootBone);
		m_RightFootBoneTransform = lCharacterTransform.Find(m_RightFootBone);
		
		m_HipBoneTransform = lCharacterTransform.Find(m_HipBone);
		
		// Each bone name from OutfitItem is resolved to a rig transform by name. Names with no
		// match stay null in m_BoneList.
		OutfitItem outfitItem = lCharacterGameObject.GetComponent<OutfitItem>();
		if(outfitItem != null)
		{
			m_BoneList = new Transform[outfitItem.bones.Length];
			
			for( int i = 0; i < m_BoneList.Length; ++i )
			{
				for( int j = 0; j < m_RigTransforms.Length; ++j )
				{
					if( m_RigTransforms[j].name == outfitItem.bones[i] )
					{
						m_BoneList[i] = m_RigTransforms[j];
						break;
					}
				}
			}
		}

		// The animation manager prefab goes under the Hugo root transform rather than the
		// character, and is given the character instance's Animation component before preloading.
		GameObject lCharacterManagerAssigned = (GameObject)Instantiate(m_CurrentCharacter.m_AnimationManager);
		lCharacterTransform = lCharacterManagerAssigned.transform;
		Generic.ObjectAttach(lCharacterTransform, PlayerController.Instance.m_HugoTransformRoot);
		PlayerController.Instance.m_HugoAnimationManager = lCharacterManagerAssigned.GetComponent<AnimationManager>();
		PlayerController.Instance.m_HugoAnimationManager.m_Animation = PlayerController.Instance.m_HugoAnimationTransform.GetComponent<Animation>();
		PlayerController.Instance.m_HugoAnimationManager.PreLoadAnimation();

		m_Blink = false;
		// The first blink waits a random time in the eyes-open range.
		m_BlinkTimer = Random.Range(m_CurrentCharacter.m_EyesOpenMin, m_CurrentCharacter.m_EyesOpenMax);
		m_OldMouthIndex = 0;

		m_ShadowBone = m_HipBoneTransform;
		ResetShadow();

		CreateCharacterPostProcess(lCharacterGameObject);

		// Only the local user's character reloads its outfit from saved settings. Passing false
		// means previously failed bundles revert to defaults, except in categories with no
		// prefabs.
		if (lUser)
		{
			RefreshCharacter(false);
		}

		// Exceptions from subscribers are caught and logged so that character creation still
		// completes.
		if (CharacterCreated != null)
		{
			try
			{
				CharacterCreated(lCharacterName, PlayerController.Instance.m_HugoAnimationTransform);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("Unhandled exception thrown by CharacterCreated callback {0}", ex.Message));
			}
		}
	}
	//------------------------------------------------------
	protected virtual void CreateCharacterPostProcess(GameObject lGo)
	{
	}
	//------------------------------------------------------
	public void RefreshCharacter(bool canDownloadAssetBundles = true)
	{
		// preventFallback is true for categories with no prefabs, so a failed load state never
		// rewrites their saved setting.
		for(int i = 0; i < m_CurrentCharacter.m_OutfitCategories.Length; i++)
		{
			bool preventFallBack = (m_CurrentCharacter.m_OutfitCategories[i].m_Prefabs == null || m_CurrentCharacter.m_OutfitCategories[i].m_Prefabs.Length == 0);
			LoadItem(m_CurrentCharacter.m_OutfitCategories[i].m_Category, canDownloadAssetBundles, preventFallBack);
		}
		OutfitPowerManager.Instance.RegisterOutfit( m_CurrentOutfit );
	}
	//------------------------------------------------------
	public void LoadItem(string lCategory, bool canDownloadAssetBundles = true, bool lPreventFallback = false)
	{
		string lName			= string.Empty;
		string lLocation		= string.Empty;

		// A missing setting is filled with the category default and persisted before the item is
		// changed.
		lLocation = string.Format(m_OutfitPrefix, m_CurrentCharacter.m_Name, lCategory);

		if(!User.Instance.GetSetting(lLocation, out lName))
		{
			lName = m_CurrentCharacter.GetDefault(lCategory);
			User.Instance.SetSetting(lLocation, lName);
		}

		ChangeItem(lCategory, lName, canDownloadAssetBundles, lPreventFallback);
	}
	//------------------------------------------------------
	public void LoadWingsuit()
	{ 
		string lName			= string.Empty;
		eAvatarSegments lAvatarSegment	= eAvatarSegments.Feet;

		// Runs i from 1 to the length, and each callback writes m_WingsuitTextures[i] using the
		// per-iteration copies j and lTextureName rather than the loop variable.
		for(int i = 1; i < m_CurrentCharacter.m_DefaultWingsuit.Length + 1; i++ )
		{
			lName = m_CurrentCharacter.m_DefaultWingsuit[i - 1];

			int j = i;
			string lTextureName = lName;
			AssetBundleManager.Instance.LoadAssetAsync("wingsuit", lName, typeof(Texture2D), 1, delegate(AssetBundleLoadedArgs args)
			{
				AssetBundleLoadAssetOperation operation = args.operation as AssetBundleLoadAssetOperation;
				if (operation != null)
				{
					// When the bundle is missing outside editor simulation, the error is logged
					// and the texture slot keeps its previous value.
					if (args.loadedBundle == null && !AssetBundleManager.Instance.SimulateAssetBundleInEditor)
					{
						string errorBundle = AssetBundleManager.Instance.GetDownloadError(args.bundleName);
						Debug.LogError(errorBundle);
						return;
					}

					m_WingsuitTextures[j] = operation.GetAsset<Texture2D>();
					m_WingsuitTextures[j].name = lTextureName;
				}
			});

			lAvatarSegment++;
		}
	}
	
	//------------------------------------------------------
	public void RenderAvatar()
	{
		// Clears the dirty flag first, so a change made during this render requests another one.
		m_RenderAvatar				= false;

		m_RenderTexture.DiscardContents();
		
		// The UV reference object is active only around the single Render call, so it shows in the
		// render texture and nowhere else.
		m_CurrentCharacter.m_UVRefrence.SetActive(true);
		m_AvatarCamera.enabled			= true;
		m_AvatarCamera.Render();
		m_AvatarCamera.enabled			= false;
		m_CurrentCharacter.m_UVRefrence.SetActive(false);
	}
	//------------------------------------------------------
	public void ResetFace()
	{
		// Restarts blinking from an open state. Eye texture 0 is the one DetectFaceChange uses for
		// a blink, so at least two eye textures are needed here.
		m_BlinkTimer				= 1.0f;
		m_Blink						= false;
		m_EyeIndex					= 1;
		m_MouthIndex				= 0;
		m_SegmentMaterial[1].mainTexture	= m_CurrentCharacter.m_EyeTexture[m_EyeIndex];
		m_SegmentMaterial[2].mainTexture	= m_CurrentCharacter.m_MouthTexture[m_MouthIndex];
		m_RenderAvatar				= true;
	}
	//------------------------------------------------------ 
	public string GetCharacterAssetName(string lCharacterName)
	{
		// Matches on m_Name and returns the asset name. Null or empty input, or no match, returns
		// null.
		if (!string.IsNullOrEmpty(lCharacterName))
		{
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				if (string.Equals(m_CharacterList[i].m_Name, lCharacterName))
				{
					return m_CharacterList[i].m_AssetName;
				}
			}
        }
		return null;
	}
	//------------------------------------------------------
	public int GetCategoryIndex(string lCategory)
	{
        // Returns -1 when no character is loaded or the category is not in its list.
        if(m_CurrentCharacter == null)
        {
            return -1;
        }
		return m_CurrentCharacter.GetCategoryIndex(lCategory);
	}
	//------------------------------------------------------
	protected void StoreRenderTexture()
	{
		// Captures the current avatar render into a readable Texture2D.
		m_Texture = FFUtils.RenderTextureToTexture2D(m_RenderTexture);
	}
	//------------------------------------------------------
	protected void ChangeFace(Vector3 lScale)
	{
		// Scale is mapped to an index as round(scale*10) - 1, clamped to the texture array. For
		// example, z = 0.4 gives 4 - 1 = 3, and z = 0.05 rounds to 0, giving -1, which is clamped
		// to 0.
		m_EyeIndex = Mathf.Clamp(Mathf.RoundToInt(lScale.z * 10) - 1, 0, m_CurrentCharacter.m_EyeTexture.Length - 1);
		m_MouthIndex = Mathf.Clamp(Mathf.RoundToInt(lScale.y * 10) - 1, 0, m_CurrentCharacter.m_MouthTexture.Length - 1);

		m_OldFaceBoneScale = lScale;
	}
	//------------------------------------------------------
	protected void UpdatedTeuxtures( Texture[] lTextureList )
	{
		//we need to offset the segment index of the material vs the avatar textures array
		int lOffsetIndex = kOutfitIndexOffset;

		// Texture i goes to material i + 3, so the list may hold at most m_SegmentMaterial.Length
		// - 3 entries.
		for(int i = 0; i < lTextureList.Length; i++)
		{
			m_SegmentMaterial[i + lOffsetIndex].mainTexture = lTextureList[i];
		}
	}
	//------------------------------------------------------
	public void WingSuit(bool lState)
	{
		m_Wingsuit			= lState;

		// Slot 4 plus the offset of 3 is material 7, which is Headgear in eAvatarSegments. Outside
		// wingsuit mode, a hat texture narrower than 64 pixels hides the hat renderer.
		if (!lState)
		{
			// check the hat as the default set require a smaller hat
			if (m_AvatarTextures[4] != null && m_AvatarTextures[4].width < 64)
			{
				m_CurrentCharacter.m_HatRender.SetActive(false);
			}
			else
			{
				m_CurrentCharacter.m_HatRender.SetActive(true);
			}

			UpdatedTeuxtures(m_AvatarTextures);
		}
		else
		{
			m_CurrentCharacter.m_HatRender.SetActive(true);

			UpdatedTeuxtures(m_WingsuitTextures);
		}
		// Either texture set needs a fresh composite, so the next LateUpdate re-renders.
		m_RenderAvatar		= true;
	}
	//------------------------------------------------------
	protected void DetectFaceChange()
	{
		// The blink timer alternates between a closed-eye phase using eye texture 0 and an open
		// phase. Each phase picks its length from the character's blink or open range.
		m_BlinkTimer -= Time.deltaTime;

		if(m_BlinkTimer <= 0.0f)
		{
			m_Blink				= !m_Blink;

			if(m_Blink)
			{
				m_BlinkTimer			= Random.Range(m_CurrentCharacter.m_EyesBlinkMin, m_CurrentCharacter.m_EyesBlinkMax);
				m_SegmentMaterial[1].mainTexture	= m_CurrentCharacter.m_EyeTexture[0];
				m_RenderAvatar			= true;
			}
			else
			{
				m_BlinkTimer			= Random.Range(m_CurrentCharacter.m_EyesOpenMin, m_CurrentCharacter.m_EyesOpenMax);
				// When the eyes reopen with no change pending, the last applied index is queued
				// again so the else branch below puts the open eyes back.
				if (m_EyeIndex < 0)
				{
					m_EyeIndex = m_OldEyeIndex;
				}
			}
		}

		// While the bone's z scale is still changing, the index is only recomputed. It is applied
		// on a later frame once the scale settles below 0.01 of change and no blink is showing.
		if(Mathf.Abs(m_OldFaceBoneScale.z - m_FaceBoneTransform.localScale.z) >= 0.01f)
		{
			m_EyeIndex				= Mathf.Clamp(Mathf.RoundToInt(m_FaceBoneTransform.localScale.z * 10) - 1, 0, m_CurrentCharacter.m_EyeTexture.Length - 1);
		}
		else if(!m_Blink && m_EyeIndex >= 0)
		{
			m_SegmentMaterial[1].mainTexture	= m_CurrentCharacter.m_EyeTexture[m_EyeIndex];
			m_OldEyeIndex				= m_EyeIndex;
			m_EyeIndex				= -1;
			m_RenderAvatar				= true;
		}

		if(Mathf.Abs(m_OldFaceBoneScale.y - m_FaceBoneTransform.localScale.y) >= 0.01f)
		{
			m_MouthIndex				= Mathf.Clamp(Mathf.RoundToInt(m_FaceBoneTransform.localScale.y * 10) - 1, 0, m_CurrentCharacter.m_MouthTexture.Length - 1);
		}
		else if(m_MouthIndex >= 0)
		{
			// The mouth follows the same settle-then-apply rule. For Mesh faces, the head mesh at
			// the previous mouth index is hidden and the one at the new index is shown.
			if(m_MouthIndex < m_CurrentCharacter.m_MouthTexture.Length)
			{
				m_SegmentMaterial[2].mainTexture	= m_CurrentCharacter.m_MouthTexture[m_MouthIndex];
				if(m_CurrentCharacter.m_UpdatedFace == eFaceRenderType.Mesh && m_HeadMeshes != null)
				{
					if(m_OldMouthIndex < m_HeadMeshes.Length && m_HeadMeshes[m_OldMouthIndex] != null)
					{
						m_HeadMeshes[m_OldMouthIndex].SetActive(false);
					}
					if(m_MouthIndex < m_HeadMeshes.Length && m_HeadMeshes[m_MouthIndex] != null)
					{
						m_HeadMeshes[m_MouthIndex].SetActive(true);
					}
				}
			}
			m_OldMouthIndex				= m_MouthIndex;
			m_MouthIndex				= -1;
			m_RenderAvatar				= true;
		}		
		// Stored every call, so change detection compares consecutive frames rather than against
		// the last applied value.
		m_OldFaceBoneScale				= m_FaceBoneTransform.localScale;
	}
	//------------------------------------------------------
	[Obsolete]
	public bool ChangeItem(string lCatagory, string lName, bool loadIfNotCached, Action lCallback)
	{
		// Maps the old signature onto the current one with preventFallback false.
		return ChangeItem(lCatagory, lName, false, loadIfNotCached, lCallback);
	}
	public bool ChangeItem(string lCatagory, string lName, bool lPreventFallback, bool loadIfNotCached = true, Action lCallback = null)
	{
		CharacterData.OutfitCategory[] lOutfitCatagories = m_CurrentCharacter.m_OutfitCategories;

		bool catagoryFound = false;
		// An unknown category is logged and returns false without touching settings or the outfit.
		for (int i = 0; i < lOutfitCatagories.Length; ++i)
		{
			if (lOutfitCatagories[i].m_Category == lCatagory)
			{
				catagoryFound = true;
				break;
			}
		}

		if (!catagoryFound)
		{
			Debug.LogError("[CharacterManager] Trying to change items for unknow category: " + lCatagory);
			return false;
        }

		// Bundle path is asset name, category and item joined by slashes, for example "a/Hat/cap".
		string assetBundleName = string.Format("{0}/{1}/{2}", m_CurrentCharacter.m_AssetName, lCatagory, lName);
		
		if(!loadIfNotCached)
		{
			// _CheckItem is false only for a FAILED load state. Then, unless fallback is
			// prevented, the saved setting and the requested name both become the category
			// default.
			if(!_CheckItem(assetBundleName) && !lPreventFallback)
			{
				//not loaded, reset to defaults
				string location = string.Format(m_OutfitPrefix, m_CurrentCharacter.m_Name, lCatagory);
				User.Instance.SetSetting(location, m_CurrentCharacter.GetDefault(lCatagory));
				lName = m_CurrentCharacter.GetDefault(lCatagory);
			}
		}
		
		// Rebuilt because lName may have just been replaced by the default.
		assetBundleName = string.Format("{0}/{1}/{2}", m_CurrentCharacter.m_AssetName, lCatagory, lName);

		for (int i = 0; i < lOutfitCatagories.Length; ++i)
		{
			if (lOutfitCatagories[i].m_Category == lCatagory)
			{
				Action _callback = lCallback;

				string lCat = string.Copy(lCatagory);

				// Priority is category index + 1. Cancelling that priority's queue first means
				// that only the latest request per category stays queued.
				int priority = m_CurrentCharacter.GetCategoryIndex(lCatagory) + 1;

				//cancel any outstanding load requests that might be at the same PRIORITY level.
				AssetBundleManager.Instance.CancelAllInQueue(priority);

				// Sampled before the load request. True means the bundle was already in a FAILED
				// state when it was requested.
				bool loadingSkipped = AssetBundleManager.Instance.GetLoadedState(assetBundleName) == AssetBundleManager.LoadedState.FAILED;
				AssetBundleManager.Instance.LoadAllAssetsAsync(assetBundleName, typeof(GameObject), priority, delegate(AssetBundleLoadedArgs args)
				{
					_ChangeItemMulti(args, lCat, _callback);
				});

				// Recorded immediately, before the asynchronous load finishes.
				m_CurrentOutfit[lCatagory] = lName;

				// Notify items of outfit change
				if (ChangingItemCallback != null)
				{
					// Subscribers receive category, item name and the load priority used.
					ChangingItemCallback(lCatagory, lName, priority);
				}

				//this way we can check if it is loaded as we change off loaded or not setting in user settings
				return loadingSkipped;
			}
		}
		return false;
	}
	//------------------------------------------------------
	protected bool _CheckItem(string assetBundleName)
	{
		if(AssetBundleManager.Instance.GetLoadedState(assetBundleName) == AssetBundleManager.LoadedState.FAILED)
		{
			return false;
		}
		return true;
	}
	//------------------------------------------------------
	protected void _ChangeItemMulti(AssetBundleLoadedArgs lArgs, string lCategory, Action lCallback)
	{
		// Other operation types are ignored, and a missing bundle outside editor simulation only
		// logs. In both cases lCallback is not invoked.
		AssetBundleLoadAllAssetsOperationFull lOperation = lArgs.operation as AssetBundleLoadAllAssetsOperationFull;
		if (lOperation != null )
		{
			if (lArgs.loadedBundle == null && !AssetBundleManager.Instance.SimulateAssetBundleInEditor)
			{
				string errorBundle = AssetBundleManager.Instance.GetDownloadError(lArgs.bundleName);
				Debug.LogError(errorBundle);
				return;
			}

			CharacterData.OutfitCategory[] lOutfitCatagories = m_CurrentCharacter.m_OutfitCategories;
			for (int i = 0; i < lOutfitCatagories.Length; ++i)
			{
				if(lOutfitCatagories[i].m_Category != lCategory)
				{
					continue;
				}
				// A category can list several prefab names, and each is applied from the same
				// loaded bundle before the callback runs.
				for (int j = 0; j < lOutfitCatagories[i].m_Prefabs.Length; ++j)
				{
					_ChangeItem(lArgs, lOutfitCatagories[i].m_Prefabs[j], lOperation);
				}
				break;
			}

			if(lCallback != null)
			{
				lCallback();
			}
		}
	}
	//------------------------------------------------------
	protected void _ChangeItem(AssetBundleLoadedArgs obj, string prefabName, AssetBundleLoadAllAssetsOperationFull lOperation)
	{
		// Key stored on the slot texture and in m_ClothingObject, for example prefab "Hat" and
		// bundle "a/Hat/cap" give "Hat/a/Hat/cap".
		string lName = string.Format("{0}/{1}", prefabName, obj.bundleName);

		int lMaterialIndex = -1;
		// The material name decides which texture slot the prefab fills, with the slot index equal
		// to the material index minus the offset. A value of -1 marks no matching material.
		for (int i = 0; i < m_SegmentMaterial.Length; i++)
		{
			if (m_SegmentMaterial[i].name == "Avatar_" + prefabName)
			{
				lMaterialIndex = i - kOutfitIndexOffset;
				break;
			}
		}

		if (lMaterialIndex == -1)
		{
			Debug.LogError("[CharacterManager] Could not find coresponding material for perfabName: " + prefabName);
			return;
		}

		string name = string.Empty;

		// The slot's previous clothing object is found through its texture name and destroyed
		// before anything new is attached.
		if (lMaterialIndex < m_AvatarTextures.Length && m_AvatarTextures[lMaterialIndex] != null)
		{
			name = m_AvatarTextures[lMaterialIndex].name;
			if (m_ClothingObject.ContainsKey(name))
			{
				GameObject.Destroy(m_ClothingObject[name]);
				m_ClothingObject.Remove(name);
			}
		}

		if (name != prefabName && lMaterialIndex < m_AvatarTextures.Length)
		{
			// Looks for the texture in the bundle first. If it is absent, it falls back to a PNG
			// in persistent data named from the bundle with slashes turned into underscores, for
			// example bundle "a/Hat/cap" and prefab "Hat" give "a_Hat_cap_Hat.png".
			Texture texture = (Texture2D)AssetBundleManager.Instance.LoadAssetSync(obj.bundleName, prefabName, typeof(Texture2D));
			if (texture == null)
			{
				byte[] fileData;
				string path = string.Format("{0}/{1}_{2}.png", Application.persistentDataPath, obj.bundleName.Replace('/', '_'), prefabName);
				if (File.Exists(path))
				{
					fileData = File.ReadAllBytes(path);
					texture = new Texture2D(2, 2);
					(texture as Texture2D).LoadImage(fileData); //..this will auto-resize the texture dimensions.
				}
				else if (texture == null)
				{
					Debug.LogError( "Could not find texture " + prefabName + " in asset bundle " + obj.bundleName + " or " + path + " on disk" );
					return;
				}
			}
			// Naming the texture with the composite key lets RemoveCharacter and the next change
			// to this slot find and destroy its clothing object.
			m_AvatarTextures[lMaterialIndex] = texture;
			m_AvatarTextures[lMaterialIndex].name = lName;

			// Pushes the active texture set, wingsuit or normal, to the materials and flags a
			// re-render.
			WingSuit(m_Wingsuit);

			GameObject[] lGameObject = lOperation.GetAssets<GameObject>();

			//We need to find the corret prefab as we may have load multi
			GameObject lPrefab = lGameObject.FirstOrDefault(o => o.name == prefabName);
			
			if (lPrefab == null)
			{
				Debug.LogError("[CharacterManager] Could not find GameObject " + prefabName + " in asset bundle " + obj.bundleName);
			}

			// A missing prefab still yields an empty GameObject, so the slot has a registered
			// object to destroy on the next change.
			GameObject lClothingObject = (lPrefab == null ? new GameObject() : (GameObject)Instantiate(lPrefab));
			lClothingObject.name = prefabName;
			// If the key is already present, the existing entry is kept and the new object is not
			// registered.
			if (!m_ClothingObject.ContainsKey(lName))
			{
				m_ClothingObject.Add(lName, lClothingObject);
			}

			Generic.ObjectAttach(lClothingObject.transform, m_MeshTransform);
			
			// Every clothing mesh is rebound to this character's root bone and shared bone list
			// and given the avatar material. The meshes must therefore be skinned against the same
			// bone order as the base prefab's OutfitItem.bones.
			SkinnedMeshRenderer[] lSkinnedMeshRenderer = lClothingObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			if (lSkinnedMeshRenderer != null)
			{
				for(int i = 0; i < lSkinnedMeshRenderer.Length; i++)
				{
					lSkinnedMeshRenderer[i].rootBone = m_RootBoneTransform;
					lSkinnedMeshRenderer[i].bones = m_BoneList;
					lSkinnedMeshRenderer[i].material = m_AvatarMaterial;
				}
			}
			
			_ChangeItemPostProcess(obj, prefabName, lMaterialIndex, lClothingObject);
		}
	}
	//------------------------------------------------------
	protected virtual void _ChangeItemPostProcess(AssetBundleLoadedArgs obj, string prefabName, int lIndex, GameObject lGo )
	{
	}
	//------------------------------------------------------
	public Texture2D LoadTextureResource(string lPath, Texture2D lTexture, bool lUnload)
	{
		// Returns the given texture unchanged when the path ends with its name. For example, path
		// "Tex/Hat" and a texture named "Hat" skip the load.
		if(lTexture != null && lPath.EndsWith(lTexture.name))
		{
			return lTexture;
		}
		else
		{
			if (lTexture != null && lUnload)
			{
				Resources.UnloadAsset( lTexture );
			}
			return (Texture2D) Resources.Load(lPath, typeof(Texture2D));
		}
	}
	//------------------------------------------------------
	public RenderTexture OpenCharacterRenderWindow(Vector2 lFocalPos)
	{
		// Each call allocates a new window texture sized by performance level (LOW 512, otherwise
		// 1024) and routes the cutscene camera into it.
		CutsceneManager.Instance.StopCutscene();

		switch(PerformanceDetector.Instance.performanceLevel)
		{
			case PerformanceDetector.PerformanceLevel.HIGH:
				m_WindowRenderTexture = new RenderTexture(1024, 1024, 16);
				break;
			case PerformanceDetector.PerformanceLevel.MEDIUM:
				m_WindowRenderTexture = new RenderTexture(1024, 1024, 16);
				break;
			case PerformanceDetector.PerformanceLevel.LOW:
				m_WindowRenderTexture = new RenderTexture(512, 512, 16);
				break;
			case PerformanceDetector.PerformanceLevel.UNKNOWN:
				m_WindowRenderTexture = new RenderTexture(1024, 1024, 16);
				break;
		}
		
		m_WindowRenderTexture.Create();
		m_WindowRenderTexture.name = "Window Render Texture";
		
		CutsceneManager.Instance.CutsceneCameraGameObject = true;
		CutsceneManager.Instance.CutsceneCamera.targetTexture = m_WindowRenderTexture;
		CutsceneManager.Instance.CameraCenterFlocalPosition = lFocalPos;

		return m_WindowRenderTexture;
	}
	//------------------------------------------------------
	public void CloseCharacterRenderWindow()
	{
		CutsceneManager.Instance.StopCutscene();

		// Releases the GPU memory of the texture handed out by OpenCharacterRenderWindow.
		m_WindowRenderTexture.Release();
		m_WindowRenderTexture = null;
	}
	//------------------------------------------------------
	public bool IsCharacterEnabled(string lCharacterName)
	{
		// Looks the name up among items of the "Character" store front. Empty input, a missing
		// store front or no match gives false.
		if (!string.IsNullOrEmpty(lCharacterName))
		{
			StoreFront map = StoreManager.Instance.FindStoreFront("Character");
			if (map != null && map.Items!=null)
			{
				for (int i = 0; i < map.Items.Length; i++)
				{
					if (string.Equals(map.Items[i].Name, lCharacterName))
					{
						return map.Items[i].ItemEnabled;
					}
				}
			}
		}
		return false;
	}
	//------------------------------------------------------
	public bool IsCharacterUnlocked(string lCharacterName)
	{
		//bonus character disabled
		return true;
	}
	//------------------------------------------------------
	public StoreItem GetCharacterItem(string lCharacterName)
	{
		// Looks the item up by the character name alone.
		return StoreManager.Instance.FindItemName(lCharacterName);
	}
	//------------------------------------------------------
	public void SetBonusCharacterUnlocked()
	{
		User.Instance.Purchase(490);
	}
	/// <summary>
	/// Finds outfit items that the user has full inventory of.
	/// </summary>
	/// <returns>Outfits that have been fully purchased.</returns>
	/// <param name="lCharacterName">Limit the search to items that can be used by this character.</param>
	/// <param name="lMinOutfitSize">How many items need to be considered a group needs to be considered an outfit.</param>
	/// <param name="lIncludeFree">Should we include free items in the count? If so a player which bought all items would for a Hugo outfit would be fewer than 3 but would have all of them\</param>
	public string[] FindFullOwnedOutfits(string lCharacterName, int lMinOutfitSize = 2, bool lIncludeFree = true)
	{
		// Groups consecutive outfit powers by the second '_' field of their names and takes the
		// store front from the third field. For example, "X_Pirate_Hat" is outfit "Pirate" in
		// store front "Hat". Only adjacent entries form one group, and every name needs at least
		// three fields.
		List<string> lReturn = new List<string>();
		string lLastOutfitPrefix = null;
		bool lLastOutfitPositive = false;
		int lLastOutfitItems = 0;
		for(int i = 0; i < OutfitPowerManager.Instance.m_OutfitPowers.Count; i++)
		{
			var lPower = OutfitPowerManager.Instance.m_OutfitPowers[i];
			string[] names = lPower.m_Name.Split(new char[]{'_'} );
			string lCurrentOutfitName = names[1];
			string lCurrentItemCatagory = names[2];
			// When the outfit name changes, the previous group is emitted if every item qualified
			// and it reached lMinOutfitSize.
			if(lCurrentOutfitName != lLastOutfitPrefix)
			{
				if(lLastOutfitPositive && lLastOutfitItems >= lMinOutfitSize)
				{
					lReturn.Add(lLastOutfitPrefix);
				}
				lLastOutfitPrefix = lCurrentOutfitName;
				lLastOutfitItems = 0;
				lLastOutfitPositive = true;
			}

			// A group named "No" is never counted.
			if(lLastOutfitPrefix == "No")
			{
				//this doesn't count
				lLastOutfitPositive = false;
				continue;
			}

			StoreFront lStore = StoreManager.Instance.FindStoreFront(lCurrentItemCatagory);
			StoreItem lUnlockItem = null;
			if(lStore != null)
			{
				lUnlockItem = lStore.Items.FirstOrDefault(lStoreItem => lStoreItem.Name.Equals(lPower.m_Name));
			}
			// A single item that is unavailable for this character, or unbought and not free,
			// disqualifies its whole group.
			if(lUnlockItem == null ||
				!lUnlockItem.CheckCharacter(lCharacterName))
			{
				//we don't count if this item isn't available on this charactyer
				lLastOutfitPositive = false;
				continue;
			}
			if(!User.Instance.CheckPurchase(lUnlockItem.ItemId) &&
				lUnlockItem.Costs.Length != 0)
			{
				//user hasn't bought this and it isn't free
				lLastOutfitPositive = false;
				continue;
			}
			lLastOutfitItems++;
		}
		// Flushes the last group, which has no following name change to trigger it.
		if(lLastOutfitPositive && lLastOutfitItems >= lMinOutfitSize)
		{
			lReturn.Add(lLastOutfitPrefix);
		}
		return lReturn.ToArray();
	}
	/// <summary>
	/// Returns the cheapest remaining token unlock for the current character, or null when none
	/// remain.
	/// </summary>
	public StoreItem GetNextTokenUnlock()
	{
		int tokens;
		User.Instance.GetSetting(string.Format("Tokens_{0}", CharacterManager.Instance.CharacterName), out tokens);
		StoreItem[] items = GetRemainingTokenUnlocksOrdered();
		if (items.Length > 0)
		{
			return items[0];
		}
		return null;
	}
	protected StoreItem[] GetRemainingTokenUnlocksOrdered()
	{
		// Collects enabled, unpurchased items across every store front whose first cost is a token
		// package and that fit the current character, sorted ascending by token cost.
		return StoreManager.Instance.StoreFrontList.SelectMany(lStoreFront => lStoreFront.Items.Where(lItem => lItem.ItemEnabled && 
		                                                                                          lItem.Costs.Length > 0 &&
		                                                                                          lItem.Costs[0] is StoreItems.TokenPackage &&
		                                                                                          lItem.CheckCharacter(CharacterManager.Instance.CharacterName) && 
		                                                                                          !User.Instance.CheckPurchase(lItem.ItemId)))
			.OrderBy(lItem => ((StoreItems.TokenPackage)lItem.Costs[0]).decryptedTokens).ToArray();
	}

	public void CheckForTokenUnlocks()
	{
		int tokens;
		// Reads the per-character "Tokens_" setting. Tokens are not deducted, so every item whose
		// cost is at or below the total unlocks. For example, 10 tokens with costs 5, 8 and 12
		// unlock the first two.
		User.Instance.GetSetting(string.Format("Tokens_{0}", CharacterManager.Instance.CharacterName), out tokens);
		
		StoreItem[] sortedItems = GetRemainingTokenUnlocksOrdered();

		for (int i = 0; i < sortedItems.Length; i++)
		{
			int itemCost = ((StoreItems.TokenPackage) sortedItems[i].Costs[0]).decryptedTokens;
			if (tokens >= itemCost)
			{
				StoreItem unlockItem = sortedItems[i];
				StoreManager.Instance.MarkAsPurchased(unlockItem);

				string msg = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Toast_TokenUnlocked), LocalisationManager.Instance.GetLocalisation(unlockItem.Name));

				ToastManager.Instance.QueueToast(ToastMessageData.CreateStoreItem(msg, unlockItem));
			}
		}
	}

	/// <summary>
	/// True when any reward is a tag package tagged "Gift". Null or empty rewards give false.
	/// </summary>
	public bool CheckGift(StoreItem lItem)
	{
		// handle null rewards
		if(lItem.Rewards == null || lItem.Rewards.Length == 0)
			return false;

		for(int i = 0; i < lItem.Rewards.Length; ++i)
		{
			StoreItems.ObjectTagRewardPackage package = lItem.Rewards[i] as StoreItems.ObjectTagRewardPackage;
			if(package != null  && package.decryptedTag == "Gift")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first "Hidden" tag found decides the result: the item is hidden unless the user has
	/// already purchased it.
	/// </summary>
	public static bool CheckHidden(StoreItem lItem)
	{
		// handle null rewards
		if(lItem.Rewards == null || lItem.Rewards.Length == 0)
			return false;

		for(int i = 0; i < lItem.Rewards.Length; ++i)
		{
			if(lItem.Rewards[i] is StoreItems.ObjectTagRewardPackage && (lItem.Rewards[i] as StoreItems.ObjectTagRewardPackage).decryptedTag == "Hidden")
			{
				if(User.Instance.CheckPurchase(lItem.ItemId))
				{
					return false;
				}

				return true;
			}
		}
		return false;
	}

	//------------------------------------------------------
	protected void DoFootsteps()
	{
		// Sound plays only on the frame a foot drops below the threshold. The latch resets once
		// the foot rises back to or above it.
		if(m_CurrentCharacter != null && m_LeftFootBoneTransform != null && m_RightFootBoneTransform != null)
		{
			if(m_LeftFootBoneTransform.position.y - m_Floor.position.y < m_CurrentCharacter.m_FoostepThreshold)
			{
				if(!m_LeftFootDown)
				{
					m_LeftFootDown = true;
					m_CurrentCharacter.m_FootSound.PlayClip(null);
				}
			}
			else
			{
				m_LeftFootDown = false;
			}
			
			if(m_RightFootBoneTransform.position.y - m_Floor.position.y < m_CurrentCharacter.m_FoostepThreshold)
			{
				if(!m_RightFootDown)
				{
					m_RightFootDown = true;
					m_CurrentCharacter.m_FootSound.PlayClip(null);
				}
			}
			else
			{
				m_RightFootDown = false;
			}
		}
	}
	//------------------------------------------------------
	protected bool CheckCharacterClothing()
	{
		// Returns true if any saved category setting was reverted. Categories without a saved
		// setting, or all categories while the T-shirt editor is active, are left alone.
		bool lChanged = false;
		if(m_CurrentOutfit == null || m_CurrentCharacter == null)
		{
			return false;
		}

		const bool bPurchased = true;

		for(int i = 0; i < m_CurrentCharacter.m_OutfitCategories.Length; ++i)
		{
			string lCategory = m_CurrentCharacter.m_OutfitCategories[i].m_Category;

			string lName = string.Empty;
			string lLocation = string.Format(m_OutfitPrefix, m_CurrentCharacter.m_Name, lCategory);

			if(!TShirtEditorController.EditorActive && User.Instance.GetSetting(lLocation, out lName))
			{
				StoreItem item = StoreManager.Instance.FindItemName(lCategory, lName);
				string lBundle = string.Format("{0}/{1}/{2}", m_CurrentCharacter.m_AssetName, lCategory, lName);
				
				AssetBundleManager.LoadedState loadState = AssetBundleManager.Instance.GetLoadedState(lBundle);

				// "BypassAssetBundle" in an item's meta tag exempts it entirely. Otherwise an item
				// is reverted when its bundle failed, or when it is neither purchased nor an
				// enabled, free and not hidden item. An item missing from the store always fails
				// both checks.
				bool bundleExempt = item != null && !string.IsNullOrEmpty(item.MetaTag) && item.MetaTag.Contains("BypassAssetBundle");
				bool failToLoad = loadState == AssetBundleManager.LoadedState.FAILED;
				bool purchaseOK = (item != null && User.Instance.CheckPurchase(item.ItemId) == bPurchased);
				// Get round the App Store/Play Store bundle issue by also allow items to be used if the items it Enabled and does not cost anything
				bool found = (item != null && item.ItemEnabled && item.Costs.Length == 0 && !CheckHidden(item));

				// Allow "BypassAssetBundle" items through, otherwise check if that are loaded or not already enabled
				if (!bundleExempt)
				{
					if (failToLoad || (!found && !purchaseOK))
					{
						// Revert back to default
						if(lCategory == "Filter")
						{
							lName = m_DefaultFilter;
						}
						else
						{
							lName = m_CurrentCharacter.GetDefault(lCategory);
						}

						lLocation = string.Format(m_OutfitPrefix, m_CurrentCharacter.m_Name, lCategory);
						User.Instance.SetSetting(lLocation, lName);

						lChanged = true;
					}
				}
			}
		}
		return lChanged;
	}

	//------------------------------------------------------
	public void CharacterAdditiveColour(Color lColor)
	{
		// Sets the additive tint on the shared avatar material, so the tint affects every clothing
		// mesh at once.
		m_AvatarMaterial.SetColor("_FFAddativeColor", lColor);
	}
	//------------------------------------------------------
	
	public void DisplayCharacterWindow(WindowDisplayData lDisplayData)
	{
		DisplayCharacterWindow(lDisplayData.FocalPoint, lDisplayData.Scale, lDisplayData.Rotation);
	}
	public void DisplayCharacterWindow(Vector2 lFocalPostion, float lSize, float lRotation)
	{
		// The pose is saved first so StopDisplayCharacterWindow can restore it. Camera depth 15
		// draws the cutscene camera above lower-depth cameras.
		m_OldCharacterPos = PlayerController.Instance.m_HugoTransform.position;
		m_OldCharacterRot = PlayerController.Instance.m_HugoTransform.rotation;

		CutsceneManager.Instance.StopCutscene();
		CutsceneManager.Instance.CutsceneCameraGameObject = true;
		CutsceneManager.Instance.CutsceneCamera.depth = 15.0f;

		DisplayCharacterPosition( lFocalPostion, lSize, lRotation );
		ResetShadow();
		m_CharacterWindowActive = true;

	}
	public void StopDisplayCharacterWindow()
	{
		CutsceneManager.Instance.StopCutscene();
		
		// Restores the pose saved by DisplayCharacterWindow, then re-seeds the shadow at that
		// position.
		PlayerController.Instance.m_HugoTransform.position = m_OldCharacterPos;
		PlayerController.Instance.m_HugoTransform.rotation = m_OldCharacterRot;
		ResetShadow();

		m_CharacterWindowActive = false;

	}
	//------------------------------------------------------
	public void DisplayCharacterPosition(WindowDisplayData lDisplayData)
	{
		DisplayCharacterPosition(lDisplayData.FocalPoint, lDisplayData.Scale, lDisplayData.Rotation);
	}
	public void DisplayCharacterPosition(Vector2 lFocalPostion, float lSize, float lRotation)
	{
		CutsceneManager.Instance.CameraCenterFlocalPosition = lFocalPostion;

		// The character stands at its window anchor offset along world z by lSize. For example,
		// lSize 2 places it 2 units further along z, facing lRotation degrees of yaw.
		PlayerController.Instance.m_HugoTransform.position = m_CurrentCharacter.m_CharacterWindowPosition.position + new Vector3(0, 0, lSize);
		PlayerController.Instance.m_HugoTransform.rotation = Quaternion.Euler(0f,lRotation,0f);

	}

	/// <summary>
	/// Values line up with the segment material indices used in this class: Eyes 1, Mouth 2, and
	/// Headgear 7, the material for texture slot 4 checked in WingSuit.
	/// </summary>
	public enum eAvatarSegments
	{
		FullVU,
		Eyes,
		Mouth,
		FaceSkin,
		Feet,
		Legs,
		Torso,
		Headgear,
		Accessory,
		Hands,
	}
	//------------------------------------------------------
	public bool IsValidCharacter(string lCharacterName)
	{
		// Exact, case-sensitive match on m_Name. Null or empty input and a null list give false.
		if (!string.IsNullOrEmpty(lCharacterName))
		{
			if (m_CharacterList != null)
			{
				for (int i = 0; i < m_CharacterList.Length; i++)
				{
					if (string.Equals(m_CharacterList[i].m_Name, lCharacterName))
					{
						return true;
					}
				}
            }
		}
		return false;
	}
	//------------------------------------------------------
	public bool IsCamraWindowActive { get { return m_CharacterWindowActive; } }
	//------------------------------------------------------
	public string TokenGraphicName { get { return string.Format("Icon_Chip_{0}", CharacterName); } }
	//------------------------------------------------------
	public int MaxTokens { get { return m_CurrentCharacter.m_MaxTokens; } }
	//------------------------------------------------------
    public Action<string, string, int> ChangingItemCallback;

	/// <summary>
	/// Raised at the end of CreateCharacter with the requested name, which may differ from the
	/// entry actually created when the fallback was used, plus the new character transform.
	/// </summary>
	public Action<string, Transform> CharacterCreated;
    //------------------------------------------------------
	//Virtual Functions

	protected abstract bool ShouldDoFootstepSFX();
	/// <summary>
	/// Subclass hooks. A true result from ShouldDoFootstepSFX plays footsteps, a false one makes
	/// the shadow track the hip bone instead.
	/// </summary>
	protected abstract bool ShouldForceFaceAnimation();
	//------------------------------------------------------ 
	//Internal Classes and Structs
	[Serializable]
	public class CharacterData
	{
		/// <summary>
		/// m_Name keys lookups and user settings, while m_AssetName is the first part of every
		/// outfit bundle path.
		/// </summary>
		public string m_Name = string.Empty;
		public string m_AssetName = string.Empty;
		
		public GameObject m_CharacterBase;
		public GameObject m_AnimationManager;
		
		/// <summary>
		/// Defines the outfit categories. A category's position in this array plus one is its
		/// asset-load priority.
		/// </summary>
		public OutfitCategory[] m_OutfitCategories;
		
		/// <summary>
		/// Index 0 is the blink texture. Face bone z scale selects among the rest through
		/// round(scale*10) - 1.
		/// </summary>
		public Texture2D[] m_EyeTexture;
		public Texture2D[] m_MouthTexture;
		
		public string[] m_EyeTextureNames;
		public string[] m_MouthTextureNames;

		public string[] m_DefaultWingsuit;
		
		// Save out for editor
		public List<List<string>> m_Items;
		
		//Varations
		public eFaceRenderType m_UpdatedFace;
		/// <summary>
		/// Shown only during RenderAvatar's camera render.
		/// </summary>
		public GameObject m_UVRefrence;
		
		//Values for faves
		public float m_EyesBlinkMin;
		/// <summary>
		/// Ranges for Random.Range: the blink pair sets how long eyes stay closed, the open pair
		/// how long they stay open.
		/// </summary>
		public float m_EyesBlinkMax;
		public float m_EyesOpenMin;
		public float m_EyesOpenMax;
		
		//footstep sfx values
		public float m_FoostepThreshold;
		/// <summary>
		/// Played once per foot contact by DoFootsteps.
		/// </summary>
		public AudioPoolRandomClip m_FootSound;

		public GameObject m_HatRender;

		//controls how many tokens you need to get all items from this charachter
		public int m_MaxTokens;
		
		public Transform m_CharacterWindowPosition;

		/// <summary>
		/// Logs and returns "unknow" when the category is missing.
		/// </summary>
		public string GetDefault(string lCategory)
		{
			for (int i = 0; i < m_OutfitCategories.Length; ++i)
			{
				if (m_OutfitCategories[i].m_Category == lCategory)
				{
					return m_OutfitCategories[i].m_Default;
				}
			}
			Debug.LogError("[CharacterManager] Could not find default item for category: " + lCategory );
			return "unknow";
		}
		
		/// <summary>
		/// Returns the category's array position, or -1 when it is not found.
		/// </summary>
		public int GetCategoryIndex(string lCategory)
		{
			for (int i = 0; i < m_OutfitCategories.Length; ++i)
			{
				if (m_OutfitCategories[i].m_Category == lCategory)
				{
					return i;
				}
			}
			return -1;
		}
		[Serializable]
		public struct OutfitCategory
		{
			/// <summary>
			/// m_Default is the fallback item name, and m_Prefabs lists the prefab and texture
			/// names applied from the category's bundle. An empty list makes RefreshCharacter
			/// prevent the fallback to default.
			/// </summary>
			public string m_Category;
			public string m_Default;
			public string[] m_Prefabs;
		}
	}
	/// <summary>
	/// None skips the face bone lookup entirely. Mesh additionally toggles head meshes by mouth
	/// index in DetectFaceChange.
	/// </summary>
	public enum eFaceRenderType
	{
		None = 0,
		Texture,
		Mesh
	}
}
