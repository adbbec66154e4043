/*
 * Plays a sequence of received gifts one at a time through a mystery-box cutscene. OpenMenu stores
 * the gift list and resets the index, and OnEnable schedules MysteryBoxCallback, which shows the
 * closed box and sender for the current gift. MysteryBoxCollect awards the matching prize, marks
 * the gift bulletin read and advances the index. It then starts a timed scale-and-count animation
 * driven by Update. Tapping to continue runs MysteryBoxFadeToBlackComplete, which either loops
 * back to MysteryBoxCallback for the next gift or restores the main camera and hides the page.
 * HideMenu removes the whole batch from the bulletin manager's gift list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient.Bulletins;
using FuzzNetClient.Impl;
using FuzzNetClient.HugoTrollRace2.Gifting;
using FullInspector;
using Random = UnityEngine.Random;

using User = SingletonMonoBehaviour<User>;
using Local = LocalisationEnum;
using MysteryBox = SingletonMonoBehaviour<MysteryBoxManager>;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;
using PlayerCon = SingletonMonoBehaviour<PlayerController>;
using CameraCon = SingletonMonoBehaviour<CameraController>;
using GameCon = SingletonMonoBehaviour<GameController>;

using Core = FuzzNetClient.Bulletin.Core;

public class GiftBoxRewardPage : UIScreen {
	
	/// <summary>
	/// Length in seconds of the prize reveal. It is also the divisor for animation progress, so it
	/// must be non-zero.
	/// </summary>
	public float kMysteryBoxAnimDuration = 1.0f;
	public UILabel rewardCount;
    public UILabel senderName;
    public UITexture senderAvatar;
	public AnimationCurve mysteryBoxScaleAnimation;
	
	private List<GiftBulletin> currentGifts;
	private int currentGiftIndex;
	
	/// <summary>
	/// Quantity being revealed. Any value above zero means the reveal animation is running, and
	/// Update checks this each frame.
	/// </summary>
	private int mysteryBoxTarget;
	private float mysteryBoxAnimRemain;
	private Transform mysteryBoxPrize;
	private string mysteryBoxType;
	private MysteryBoxPrizeDistribution.MysteryBoxPrize mysteryBoxReward;

    private Texture2D m_LoadedProfilePic;
    /// <summary>
    /// Shared by all instances. It only holds the decoded download until it is copied and
    /// destroyed.
    /// </summary>
    static Texture2D m_StaticTempTexture;

    public override void OnEnable()
	{
		base.OnEnable();
		UISingletonScreen<MainMenuScreen>.Instance.HideMenu();

		// Showing the first gift is deferred through InvokeFrameFF rather than called directly.
		// The back button stays off until OnDisable.
		this.InvokeFrameFF("MysteryBoxCallback", 3);
		GameCon.Instance.BackButtonEnabled = false;
	}
	
	void OnDisable()
	{
		GameCon.Instance.BackButtonEnabled = true;
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();

        UI.Instance.FrontendCharacterUpdate();
	}
	
	public void Update()
	{
		if(mysteryBoxTarget > 0)
			MysteryBoxUpdate();
	}

    protected override string m_ScreenName { get { return "GiftBoxReward"; } }
	
	public static void OpenMenu(List<GiftBulletin> gifts, bool lShowCount = true)
	{
		var lDisplay = UI.Instance.GetPanel("GiftBoxReward").GetComponent<GiftBoxRewardPage>();
        lDisplay.currentGifts = gifts;
		lDisplay.currentGiftIndex = 0;
        lDisplay.rewardCount.gameObject.SetActive(lShowCount);
		lDisplay.ShowMenu();
	}
	
	public override void HideMenu()
	{
		// Every gift in the batch is removed here, including any not yet collected when the page
		// closes.
		if(currentGifts != null)
		{
			for(int i = 0; i < currentGifts.Count; ++i)
				SingletonMonoBehaviour<BulletinManager>.Instance.giftList.Remove(currentGifts[i]);
		}

		currentGifts = null;
		currentGiftIndex = 0;
		
		base.HideMenu();
	}
	
	public void MysteryBoxCallback()
	{
		UILabel reward = GetLabel("ManagedLabel GiftBoxRewardReward");
		reward.text = LocMan.Instance.GetLocalisation(Local.GiftReceived);
		
		UISprite tapContinue = GetSprite("ManagedSprite GiftBoxReward TapContinue");
		tapContinue.gameObject.SetActive(false);
		
		UISprite collect = GetSprite("ManagedSprite GiftBoxRewardCollect Reward");
		collect.gameObject.SetActive(true);
		
		// Counter text is one-based, so the first of three gifts shows 1 and 3.
		this.rewardCount.text = string.Format(LocMan.Instance.GetLocalisation(Local.x_of_y), currentGiftIndex + 1, currentGifts.Count);

	    // With no sender, a generic "Friends" label is shown and the avatar texture is left as it
	    // was.
	    if (currentGifts[currentGiftIndex].Sender != null)
	    {
	        this.senderName.text = currentGifts[currentGiftIndex].Sender.DisplayName;

            StartCoroutine(LoadSocialNetworkProfilePictureAsync(currentGifts[currentGiftIndex].Sender.ImageUrl, senderAvatar, this.senderName.text));

	    }
	    else
	    {
	        this.senderName.text = LocMan.Instance.GetLocalisation(Local.Friends);
	    }

		// The main UI camera is hidden and the cutscene camera is raised to depth 15 to render the
		// box. MysteryBoxExitCallback restores the main camera.
		UiInstance.m_MainCameraGO.SetActive(false);
		CutsceneManager.Instance.StopCutscene();
		CutsceneManager.Instance.CutsceneCameraGameObject = true;
		CutsceneManager.Instance.CutsceneCamera.depth = 15;
		
		PlayerCon.Instance.m_CutsceneMysteryBox.SetActive(true);
		
		// Every child of the cutscene box root is turned off except the starburst. This clears any
		// prize or effect left from an earlier gift before the box is shown again.
		for(int i = 0; i < PlayerCon.Instance.m_CutsceneMysteryBox.transform.childCount; ++i)
		{
			if(PlayerCon.Instance.m_CutsceneMysteryBox.transform.GetChild(i).name == "StarburstMysteryBox")
				PlayerCon.Instance.m_CutsceneMysteryBox.transform.GetChild(i).gameObject.SetActive(true);
			else
				PlayerCon.Instance.m_CutsceneMysteryBox.transform.GetChild(i).gameObject.SetActive(false);				
		}

		Transform mysteryBox = PlayerCon.Instance.m_CutsceneMysteryBox.transform.Find("GiftBox");
		mysteryBox.gameObject.SetActive(true);
		CameraCon.Instance.CurveWorld = true;
	}

    public IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture, string displayName)
    {
        // A null URL ends the coroutine with nothing downloaded and the avatar unchanged.
        if (url == null)
            yield break;

		WWW getImageWWW = new WWW(url);

		// Wait for download to complete
		yield return getImageWWW;

		// assign downloaded image to image sprite
		if (!string.IsNullOrEmpty(getImageWWW.error))
		{
			MoonBug.Log("[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error );
		}
		else
		{
			m_StaticTempTexture = getImageWWW.textureNonReadable;
			m_StaticTempTexture.name = "www_image_" + displayName;
			// The download is copied into a new RGB565 texture with no mipmaps, and only that copy
			// is kept on the avatar.
			m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGB565, false);
			m_LoadedProfilePic.name = "ProfilePic_" + displayName;
            getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
			texture.mainTexture = m_LoadedProfilePic;

			// Destroy the image
			DestroyImmediate(m_StaticTempTexture);
		}
		getImageWWW.Dispose();
	}


	public void MysteryBoxCollect()
	{
		UISprite collectButton = GetSprite("ManagedSprite GiftBoxRewardCollect Reward");

        collectButton.gameObject.SetActive(false);

        mysteryBoxReward = null;
		
		// Only the first rarity tier of the gift box is searched. The gift quantity is written
		// into the shared prize entry itself, not into a copy.
		List<MysteryBoxPrizeDistribution.MysteryBoxPrize> prizeList = MysteryBox.Instance.giftMysteryBox.m_rarities[0].prizes;
		for(int i = 0; i < prizeList.Count; ++i)
		{
			if(prizeList[i].m_Id == currentGifts[currentGiftIndex].GiftType)
			{
				mysteryBoxReward = prizeList[i];
				mysteryBoxReward.quantityAwarded = currentGifts[currentGiftIndex].Quantity;
				break;
			}
		}

		// The bulletin is marked read and the index advanced before any reward check. A gift that
		// matches no prize is still consumed.
		var myBulletinRemove = new Core.MarkBulletinsAsRead{
			Identifiers = new [] { currentGifts[currentGiftIndex].Identifier }
		};

		GameCon.Instance.fuzzNetter.Send(myBulletinRemove);

		currentGiftIndex++;
		
		// No matching prize means nothing is awarded or animated, and the flow moves straight on
		// to the next gift or exit.
		if(mysteryBoxReward == null)
		{
			MysteryBoxFadeToBlackComplete();
			return;
		}
	
		MysteryBox.Instance.RewardPlayerForPrize(mysteryBoxReward);
		
		Transform mysteryBox = PlayerCon.Instance.m_CutsceneMysteryBox.transform.Find("GiftBox");
				
		GameObject prize = (GameObject)Instantiate(mysteryBoxReward.m_rewardModel);
		mysteryBoxPrize = prize.transform;
		mysteryBoxPrize.ObjectAttach(PlayerCon.Instance.m_CutsceneMysteryBox.transform);

		mysteryBox.gameObject.SetActive(false);
		mysteryBoxPrize.gameObject.SetActive(true);
		
		
		// Setting a positive target starts MysteryBoxUpdate from the next Update. The remaining
		// time starts at the full duration.
		mysteryBoxTarget = mysteryBoxReward.quantityAwarded;
		mysteryBoxType = LocMan.Instance.GetLocalisation(Local.MysteryBox_Prize);
		mysteryBoxAnimRemain = kMysteryBoxAnimDuration;
		
		Transform mysteryBoxEffect = PlayerCon.Instance.m_CutsceneMysteryBox.transform.Find("OpenEffect");
		mysteryBoxEffect.gameObject.SetActive(true);
		
		ParticleSystem mysteryBoxFlash = mysteryBoxEffect.GetComponent<ParticleSystem>();
		mysteryBoxFlash.Play();
	}
	
	public void MysteryBoxTapToContinue()
	{
		CutsceneManager.Instance.StopCutscene();
		
		MysteryBoxFadeToBlackComplete();
	}

	/// <summary>
	/// Destroys the prize model and stops the animation. It then shows the next gift while the
	/// index is still inside the list, or exits once every gift has been shown.
	/// </summary>
	void MysteryBoxFadeToBlackComplete()
	{
		if (mysteryBoxPrize != null) Destroy(mysteryBoxPrize.gameObject);
		mysteryBoxTarget = 0;

        if (currentGiftIndex < currentGifts.Count)
        {
            MysteryBoxCallback();
        }
        else
        {
            MysteryBoxExitCallback();
        }
	}
	
	public void MysteryBoxExitCallback()
	{
		// Cancels any pending invokes on this page before the cutscene is stopped and the page
		// hidden.
		CancelInvoke();
		CutsceneManager.Instance.StopCutscene();
		UiInstance.m_MainCameraGO.SetActive(true);
		Resources.UnloadUnusedAssets();
		HideMenu();
		
		CameraCon.Instance.CurveWorld = false;
	}
	
	private void MysteryBoxUpdate()
	{
		UILabel reward = GetLabel("ManagedLabel GiftBoxRewardReward");;
		
		mysteryBoxAnimRemain -= Time.deltaTime;
		// Progress runs from 0 to 1 as remaining time falls. With a 1.0 s duration and 0.25 s
		// left, the curve is sampled at 0.75.
		float scale = mysteryBoxScaleAnimation.Evaluate((kMysteryBoxAnimDuration - mysteryBoxAnimRemain)/kMysteryBoxAnimDuration);
		
		mysteryBoxPrize.localScale = new Vector3(scale, scale, scale);
			
		if( mysteryBoxAnimRemain <= 0.0f )
		{
			// On finishing, the full quantity is shown and the target is cleared, which stops
			// Update from calling this again. The tap-to-continue prompt then appears.
			mysteryBoxAnimRemain = 0.0f;
			
			reward.text = string.Format(mysteryBoxType, mysteryBoxTarget, LocMan.Instance.GetLocalisationPlural(mysteryBoxReward.m_Id, mysteryBoxTarget) );
			mysteryBoxTarget = 0;
			
			UISprite tapContinue = GetSprite("ManagedSprite GiftBoxReward TapContinue");
			tapContinue.gameObject.SetActive(true);
		}
		else
		{
			int quantity = mysteryBoxTarget;

			// Only targets above 10 count up. A target of 100 with 0.25 s of 1.0 s left shows 75,
			// while a target of 5 shows 5 throughout.
			if(mysteryBoxTarget > 10)
			{
				quantity = (int)Mathf.Lerp(0, mysteryBoxTarget, 1.0f - mysteryBoxAnimRemain/kMysteryBoxAnimDuration);
			}
			
			reward.text = string.Format(mysteryBoxType, quantity, LocMan.Instance.GetLocalisationPlural(mysteryBoxReward.m_Id, quantity) );
		}
	}
}
