/*
 * Fills a promo panel for an offer whose store item has exactly one reward. The reward is tried as
 * coins, then gems, then shin pads, and the first match sets the name and discount labels and
 * shows its graphic. The footer is set up afterwards in every case.
 */
using UnityEngine;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class SingleItemOffer : MonoBehaviour
{
	[SerializeField] UILabel m_ItemName;

	[SerializeField] UILabel m_DiscountInItem;

	[SerializeField] SingleItemMainGraphic m_Coins;

	[SerializeField] SingleItemMainGraphic m_Tickets;

	[SerializeField] GameObject m_Shinpads;

	[SerializeField] UITexture m_ShinpadsTexture;

	[SerializeField] PromoOfferFooter m_Footer;

	public void Setup(PromoOffer lOffer)
	{
		// All graphics are hidden first so a reused panel never shows a previous offer's graphic.
		m_Coins.gameObject.SetActive(false);
		m_Tickets.gameObject.SetActive(false);
		m_Shinpads.SetActive(false);

		//We can only deal with one standard store item in the promo offer
		if(lOffer != null && lOffer.StoreItem != null && lOffer.StoreItem.Rewards.Length == 1)
		{
			// The checks short-circuit, so only the first matching setup runs. Each one reads
			// Rewards[0] and relies on the length check above.
			if(!SetupCoins(lOffer) && !SetupTickets(lOffer) && !SetupShinpads(lOffer))
			{
                //If we fell through all conditions, we've got a problem
                Debug.LogError("Single item offer should only be coins or tickets");
			}
		}
		else
		{
			Debug.LogError("Trying to set up a single item offer with dodgy data");
		}

		m_Footer.Setup(lOffer);
	}

	bool SetupCoins(PromoOffer lOffer)
	{
		CoinRewardPackage coins = lOffer.StoreItem.Rewards[0] as CoinRewardPackage;

		if (coins != null)
		{
			m_Coins.gameObject.SetActive(true);

			m_Coins.Setup(lOffer);

			// The label is the decrypted coin amount followed by the localised word, for example
			// 500 with the coins text.
			m_ItemName.text = string.Format("{0} {1}", coins.decryptedCoins, LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Coins));
			m_DiscountInItem.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.AllForJust);

			return true;
		}

	    return false;
	}

	bool SetupTickets(PromoOffer lOffer)
	{
		GemRewardPackage tickets = lOffer.StoreItem.Rewards[0] as GemRewardPackage;

		if (tickets != null)
		{
			m_Tickets.gameObject.SetActive(true);

			m_Tickets.Setup(lOffer);

			m_ItemName.text = string.Format("{0} {1}", tickets.decryptedGems, LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Gems));
			m_DiscountInItem.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.AllForJust);

			return true;
		}

		return false;
	}

	bool SetupShinpads(PromoOffer lOffer)
	{
		ItemReferenceReward shinPads = lOffer.StoreItem.Rewards[0] as ItemReferenceReward;

		// An item reference only matches when its store ref is "Shins". Other item references
		// return false.
		if (shinPads != null && shinPads.decryptedStoreRef == "Shins")
		{
			m_Shinpads.SetActive(true);

			m_ItemName.text = StoreManager.GetItemRewardTranslatedName(shinPads);
			m_DiscountInItem.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.DailyEvent_ItemDiscounts_Body_Singular);
			m_ShinpadsTexture.mainTexture = StoreManager.GetItemRewardGraphic(shinPads);

			return true;
		}

		return false;
	}
}
