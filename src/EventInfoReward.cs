/*
 * Shows event rewards as an icon with an amount label, or as a thumbnail texture for clothing
 * items. Init with a list shows the first reward, and when the list holds more than one, Update
 * moves to the next each time the timer reaches REWARD_TIMER_MAX, replaying tweens first. Init
 * with a single reward clears the list, so nothing cycles. ShowReward dispatches on reward type to
 * one Show method, and each of these decides which of the sprite, texture and label are visible.
 */
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.Store.Core;

public class EventInfoReward : MonoBehaviour
{
	/// <summary>
	/// Seconds each reward stays on screen before Update moves on to the next one in the list.
	/// </summary>
	private const float															REWARD_TIMER_MAX		= 2.0f;
	private const string														SPRITE_COIN_NAME		= "Icon_coinspack1";
	private const string														SPRITE_GEM_NAME			= "Icon_gemspack1";
	private const string														SPRITE_BOOSTSTART_NAME	= "Icon_Graphic_BoostStart";
	private const string														SPRITE_BOOSTSCORE_NAME	= "Icon_Graphic_ScoreBoost";
	private const string														SPRITE_MYSTERYBOX_NAME	= "Icon_Graphic_MysteryBox";
	private const string														BOOTS_SUFFIX_NAME		= "_Feet";


	//	Editor ----
	[SerializeField]							private UILabel						m_AmountLabel;
	[SerializeField]							private UISprite					m_RewardSprite;
	[SerializeField]							private UITexture					m_RewardTexture;
	[SerializeField]							private GameObject					m_AwardedContainer;

	//	Private ----
	private List<ItemRewarder.RewardData>		m_Rewards;
	/// <summary>
	/// Index of the reward being shown; it wraps back to 0 past the end of the list.
	/// </summary>
	private int									m_RewardIndex;
	private float								m_RewardTimer;

//	Public ---
	public void Init( List<ItemRewarder.RewardData> rewards, bool awarded )
	{
		// Everything is hidden first, so a null or empty list leaves nothing visible.
		SetInactive();

		m_Rewards = rewards;
		if( m_Rewards != null && m_Rewards.Count > 0 )
		{
			if( m_AwardedContainer != null )
			{
				m_AwardedContainer.SetActive( awarded );
			}
			m_RewardTimer = 0.0f;
			ShowReward( m_Rewards[0] );
		}
	}

    public void Init(ItemRewarder.RewardData reward, bool awarded)
    {
        SetInactive();

        m_Rewards = null;
        if (m_AwardedContainer != null)
        {
            m_AwardedContainer.SetActive(awarded);
        }

        m_RewardTimer = 0.0f;
        ShowReward(reward);
    }
	
	private void Update()
	{
		// A single reward needs no cycling, so the timer only runs for two or more.
		if( m_Rewards != null && m_Rewards.Count > 1 )
		{
			m_RewardTimer += Time.fixedDeltaTime;

			if( m_RewardTimer >= REWARD_TIMER_MAX )
			{
				// With three rewards the index goes 0, 1, 2, 0, one step each time the timer
				// reaches its limit.
				m_RewardIndex = ( m_RewardIndex + 1 )%m_Rewards.Count;
				m_RewardTimer = 0.0f;
				UIUtil.PlayTweens( gameObject, true );
				ShowReward( m_Rewards[m_RewardIndex] );
			}
		}
	}

	private void ShowReward( ItemRewarder.RewardData rewardData )
	{
		// Reward types without a case here change nothing, so whatever was visible before stays as
		// it was.
		switch( rewardData.m_RewardType )
		{
		case ItemRewarder.REWARD.Coin:			ShowCoins( rewardData );		break;
		case ItemRewarder.REWARD.Gem:			ShowGems( rewardData );			break;
		case ItemRewarder.REWARD.BoostStart:	ShowStartBoosts( rewardData );	break;
		case ItemRewarder.REWARD.ScoreBoost:	ShowScoreBoosts( rewardData );	break;
		case ItemRewarder.REWARD.Token:			ShowTokens( rewardData );		break;
		case ItemRewarder.REWARD.Outfit:		ShowOutfit( rewardData );		break;
		case ItemRewarder.REWARD.Boots:			ShowBoots( rewardData );		break;
		case ItemRewarder.REWARD.Shinpads:		ShowShinpads( rewardData );		break;
		}
	}



	/// <summary>
	/// Hides the label, sprite and texture, plus the awarded marker if one is assigned; that marker
	/// is optional throughout this class.
	/// </summary>
	private void SetInactive()
	{
		m_AmountLabel.gameObject.SetActive( false );
		m_RewardSprite.gameObject.SetActive( false );
		m_RewardTexture.gameObject.SetActive( false );

		if( m_AwardedContainer )
		{
			m_AwardedContainer.SetActive( false );
		}
	}

	/// <summary>
	/// Coins, gems, boosts and tokens share one layout: "x" plus the amount, a fixed sprite name,
	/// and the texture hidden.
	/// </summary>
	private void ShowCoins( ItemRewarder.RewardData rewardData )
	{
		m_AmountLabel.text = "x"+rewardData.m_Amount.ToString();
		UI.Instance.SetSprite( m_RewardSprite, SPRITE_COIN_NAME );

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( true );
		m_RewardTexture.gameObject.SetActive( false );
	}

	private void ShowGems( ItemRewarder.RewardData rewardData )
	{
		m_AmountLabel.text = "x"+rewardData.m_Amount.ToString();
		UI.Instance.SetSprite( m_RewardSprite, SPRITE_GEM_NAME );

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( true );
		m_RewardTexture.gameObject.SetActive( false );
	}

	private void ShowStartBoosts( ItemRewarder.RewardData rewardData )
	{
		m_AmountLabel.text = "x"+rewardData.m_Amount.ToString();
		UI.Instance.SetSprite( m_RewardSprite, SPRITE_BOOSTSTART_NAME );

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( true );
		m_RewardTexture.gameObject.SetActive( false );
	}

	private void ShowScoreBoosts( ItemRewarder.RewardData rewardData )
	{
		m_AmountLabel.text = "x"+rewardData.m_Amount.ToString();
		UI.Instance.SetSprite( m_RewardSprite, SPRITE_BOOSTSCORE_NAME );

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( true );
		m_RewardTexture.gameObject.SetActive( false );
	}

	private void ShowTokens( ItemRewarder.RewardData rewardData )
	{
		m_AmountLabel.text = "x"+rewardData.m_Amount.ToString();
		UI.Instance.SetSprite( m_RewardSprite, SPRITE_MYSTERYBOX_NAME );

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( true );
		m_RewardTexture.gameObject.SetActive( false );
	}

	private void ShowOutfit( ItemRewarder.RewardData rewardData )
	{
		Texture2D texture = null;
		if( !string.IsNullOrEmpty( (string) rewardData.m_ItemName ) )
		{
			// Outfit thumbnails load from Resources by item name. With no name the texture is set
			// to null, and the label always reads "x1".
			texture = Resources.Load<Texture2D>( "Characters/Jalrania/Thumbnails/"+(string) rewardData.m_ItemName );
		}

		m_AmountLabel.text = "x1";
		m_RewardTexture.mainTexture = texture;

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( false );
		m_RewardTexture.gameObject.SetActive( true );
	}

	private void ShowBoots( ItemRewarder.RewardData rewardData )
	{
		Texture2D texture = null;
		if( !string.IsNullOrEmpty( (string) rewardData.m_ItemName ) )
		{
			// Boots use the same folder with BOOTS_SUFFIX_NAME appended, so an item named A loads
			// "A_Feet".
			texture = Resources.Load<Texture2D>( "Characters/Jalrania/Thumbnails/"+(string) rewardData.m_ItemName +BOOTS_SUFFIX_NAME );
		}

		m_AmountLabel.text = "x1";
		m_RewardTexture.mainTexture = texture;

		m_AmountLabel.gameObject.SetActive( true );
		m_RewardSprite.gameObject.SetActive( false );
		m_RewardTexture.gameObject.SetActive( true );
	}

	private void ShowShinpads( ItemRewarder.RewardData rewardData )
	{
		// Shinpads resolve their texture path through the "Shins" store front for the current
		// character. When no store item matches, the path stays as the item name.
		StoreFront storeFront = StoreManager.Instance.FindStoreFront("Shins");
		string character = CharacterManager.Instance.CharacterName;

		string textureName = (string) rewardData.m_ItemName;
		if( textureName != null )
		{
			// Without a usable store front, the path is set to null.
			if( storeFront == null || storeFront.Items == null || storeFront.Items.Length == 0 )
			{
				textureName = null;
			}
			else
			{
				for( int s=0; s<storeFront.Items.Length; ++s )
				{
					// The first item whose name matches wins, and its character-specific clothing
					// path replaces the item name.
					if( storeFront.Items[s].Name.Equals( textureName ) )
					{
						textureName = storeFront.Items[s].GetClothingItemTexturePath( character );
						break;
					}
				}
			}
		}

		Texture2D texture = null;
		if( !string.IsNullOrEmpty( (string) rewardData.m_ItemName ) )
		{
			// The resource loaded is the resolved path with "_Shin" appended.
			texture = Resources.Load<Texture2D>( textureName + "_Shin" );
		}

		m_AmountLabel.gameObject.SetActive( true );
		// Unlike the other types, the label shows the localised item name rather than an amount.
		m_AmountLabel.text = LocalisationManager.Instance.GetLocalisation( (string) rewardData.m_ItemName );
		m_RewardTexture.mainTexture = texture;
		m_RewardSprite.gameObject.SetActive( false );
		m_RewardTexture.gameObject.SetActive( true );
	}
}
