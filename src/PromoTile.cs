/*
 * One grid tile for a reward: Init fills it from any single reward package, and InitOutfit shows a
 * shirt and boots pair together. Consumables (coins, gems, start and score boosts) show a named
 * sprite with a pluralized description and a count, while item references show the item's texture
 * and translated name.
 */
using FuzzNetClient.Store.Core;
using UnityEngine;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class PromoTile : MonoBehaviour
{
	private const string SPRITE_COIN_NAME = "Icon_coinspack1";
	private const string SPRITE_GEM_NAME = "Icon_gemspack1";
	private const string SPRITE_BOOSTSTART_NAME = "Icon_Graphic_BoostStart";
	private const string SPRITE_BOOSTSCORE_NAME = "Icon_Graphic_ScoreBoost";

	[SerializeField]
	private UILabel m_NameLabel;
	[SerializeField]
	private UISprite m_ItemSprite;
	[SerializeField]
	private UITexture m_ItemTexture;
	[SerializeField]
	private UILabel m_Quantity;

	[SerializeField]
	private UITexture m_ShirtTexture;
	[SerializeField]
	private UITexture m_BootsTexture;

	public void Init(StoreRewardPackage lReward)
	{
		// The outfit textures are optional here and are hidden for ordinary rewards.
		if (m_ShirtTexture != null)
		{
			m_ShirtTexture.gameObject.SetActive(false);
		}
		if (m_BootsTexture != null)
		{
			m_BootsTexture.gameObject.SetActive(false);
		}
		// Each setup casts with as and returns at once on null, so only setups whose type matches
		// the reward act; a reward of no listed type leaves the tile as the prefab built it, and
		// nothing is set when a core field is unassigned.
		if (Validate())
		{
			SetupCoins(lReward as CoinRewardPackage);
			SetupGems(lReward as GemRewardPackage);
			SetupBoostStart(lReward as BoostStartRewardPackage);
			SetupBoostScore(lReward as ScoreMultiplierBooster);
			SetupItem(lReward);
		}
	}

	public void InitOutfit(ItemReferenceReward lShirtReward, ItemReferenceReward lBootsReward)
	{
		// Unlike Init, this needs both outfit textures assigned, as they are used without null
		// checks.
		m_ItemSprite.gameObject.SetActive(false);
		m_ItemTexture.gameObject.SetActive(false);
		m_ShirtTexture.gameObject.SetActive(true);
		m_BootsTexture.gameObject.SetActive(true);

		m_Quantity.text = "x1";
		// The name comes from localizing the shirt's item ref, not the boots'.
		m_NameLabel.text = LocalisationManager.Instance.GetLocalisation(lShirtReward.decryptedItemRef);

		m_ShirtTexture.mainTexture = StoreManager.GetItemRewardGraphic(lShirtReward);
		m_BootsTexture.mainTexture = StoreManager.GetItemRewardGraphic(lBootsReward);
	}

	private bool Validate()
	{
		return m_NameLabel != null && m_ItemSprite != null && m_ItemTexture != null;
	}

	private void SetupCoins(CoinRewardPackage lCoinReward)
	{
		if (lCoinReward != null)
		{
			// Counts below 2 pick the singular text: 1 and 0 give the Coin text, 50 gives Coins;
			// the gem and boost setups below follow the same rule.
			LocalisationEnum lLocEnum = lCoinReward.decryptedCoins < 2 ? LocalisationEnum.ThisBoost_x_Coin : LocalisationEnum.ThisBoost_x_Coins;
			SetupStandardConsumable(SPRITE_COIN_NAME, LocalisationManager.Instance.GetLocalisation(lLocEnum), lCoinReward.decryptedCoins.ToString());
		}
	}

	private void SetupGems(GemRewardPackage lGemReward)
	{
		if (lGemReward != null)
		{
			LocalisationEnum lLocEnum = lGemReward.decryptedGems < 2 ? LocalisationEnum.ThisBoost_x_Ticket : LocalisationEnum.ThisBoost_x_Tickets;
			SetupStandardConsumable(SPRITE_GEM_NAME, LocalisationManager.Instance.GetLocalisation(lLocEnum), lGemReward.decryptedGems.ToString());
		}
	}

	private void SetupBoostStart(BoostStartRewardPackage lBoostStart)
	{
		if (lBoostStart != null)
		{
			var count = lBoostStart.decryptedCount;
			LocalisationEnum lLocEnum = count < 2 ? LocalisationEnum.MysteryBox_StartBoost : LocalisationEnum.MysteryBox_StartBoosts;
			var unitStr = LocalisationManager.Instance.GetLocalisation(lLocEnum);
			SetupStandardConsumable(SPRITE_BOOSTSTART_NAME, unitStr, count.ToString());
		}
	}

	private void SetupBoostScore(ScoreMultiplierBooster lBoostScore)
	{
		if (lBoostScore != null)
		{
			var count = lBoostScore.decryptedCount;
			LocalisationEnum lLocEnum = count < 2 ? LocalisationEnum.MysteryBox_ScoreBoost : LocalisationEnum.MysteryBox_ScoreBoosts;
			var unitStr = LocalisationManager.Instance.GetLocalisation(lLocEnum);
			SetupStandardConsumable(SPRITE_BOOSTSCORE_NAME, unitStr, count.ToString());
		}
	}

	private void SetupStandardConsumable(string lSpriteName, string lDescription, string lQuantity)
	{
		// m_Quantity is optional and picks the layout: without it the count is folded into the
		// name.
		if (m_Quantity == null)
		{
			// Single string style: 50 coins
			m_NameLabel.text = lQuantity + " " + lDescription;
		}
		else
		{
			// Two string style, like items
			m_Quantity.text = "x" + lQuantity;
			m_NameLabel.text = lDescription;
		}
		// The sprite view is shown and the texture view hidden, the reverse of SetupItem.
		UI.Instance.SetSprite(m_ItemSprite, lSpriteName);
		m_ItemSprite.gameObject.SetActive(true);
		m_ItemTexture.gameObject.SetActive(false);
	}

	private void SetupItem(StoreRewardPackage lReward)
	{
		ItemReferenceReward lReference = lReward as ItemReferenceReward;
		if (lReference != null)
		{
			if (m_Quantity != null)
			{
				// Item references always count as one.
				m_Quantity.text = "x1";
			}
			m_NameLabel.text = StoreManager.GetItemRewardTranslatedName(lReference);
			m_ItemTexture.mainTexture = StoreManager.GetItemRewardGraphic(lReference);

			m_ItemSprite.gameObject.SetActive(false);
			m_ItemTexture.gameObject.SetActive(true);
		}
	}
}
