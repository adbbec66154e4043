/*
 * Presents and grants the sign-in rewards held in HTR2GlobalConfig. ShowMenu copies the reward
 * array into p_Rewards, builds the top grid from currency and boost rewards and the bottom grid
 * from outfit and boots rewards, and then shows the screen. ApplyRewards is called afterwards and
 * relies on p_Rewards already being filled. It hides the screen, credits each reward to User
 * settings, the token bank or StoreManager, and then refreshes the UI and character. Both methods
 * match reward types by their string value.
 */
using UnityEngine;


using CodeStage.AntiCheat.ObscuredTypes;

using FuzzNetClient.HugoTrollRace2.StoreItems;

using FuzzNetClient.HugoTrollRace2.Receipts;

using FuzzNetClient.HugoTrollRace2.Core.BoardItems;

using FuzzNetClient.Store.Core;

using FuzzNetClient.Store.Serialization;

using FuzzNetClient.Core.Store.Items;



public class FacebookReward : UISingletonScreen<FacebookReward>

{

    public override void ShowMenu()
    {
        p_Rewards = HTR2GlobalConfig.Instance.FacebookRewardsData;

        PopulateGrid(m_GridTop, false);
        // Only the bottom call's result is used: the localised name of the last outfit or boots
        // reward, which the outfit label shows. The top call skips those types and returns an
        // empty string.
        m_OutfitName.text = PopulateGrid(m_GridBottom, true);

        base.ShowMenu();
    }



    protected override string m_ScreenName
    {
        get
        {
            return "FacebookReward";
        }
    }



    /// <summary>
    /// ShowMenu must set this before ApplyRewards or PopulateGrid runs, because both read its
    /// Length.
    /// </summary>
    public GameController.FacebookSigninRewards[] p_Rewards;

    //- UI -
    //

    public GameObject m_FaceBookRewardTop;

    /// <summary>
    /// Top tiles need Item/Title, Item/Value and Item/Sprite children, which PopulateGrid finds by
    /// path; bottom tiles also need Item/Texture.
    /// </summary>
    public GameObject m_FaceBookRewardBottom;

    public GameObject m_GridTop;

    public GameObject m_GridBottom;

    public UILabel m_OutfitName;



    /// <summary>
    /// Amounts are cast to int and added to the named User setting in list order, so Coin entries
    /// of 100 and 50 add 150 coins.
    /// </summary>
    public void ApplyRewards()
    {
        HideMenu();

        for (int i = 0 ; i < p_Rewards.Length ; i++)
        {
            switch ((string)p_Rewards[i].rewardType)
            {
                case "Coin":
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", (int)p_Rewards[i].reward);
                }
                break;

                case "Gem":
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", (int)p_Rewards[i].reward);
                }
                break;

                case "Skateboard":
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_Skateboard", (int)p_Rewards[i].reward);
                }
                break;

                case "BoostStart":
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_BoostStart", (int)p_Rewards[i].reward);
                }
                break;

                case "ScoreBoost":
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_ScoreBoost", (int)p_Rewards[i].reward);
                }
                break;

                case "Outfit":
                {
                    // Outfits are looked up in the "Gear" store by item name.
                    ItemReferenceReward ref_Item = new ItemReferenceReward();
                    ref_Item.StoreRef   = "Gear";
                    ref_Item.ItemRef    = (string)p_Rewards[i].itemName;

                    // This is required to ensure the serialize can pick it up
                    ref_Item.Encrypt();

                    StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference(ref_Item);

                    if (item == null)
                    {
                        Debug.LogError("[FacebookReward] Could not find outfit in store gear: " + (string)p_Rewards[i].itemName);

                        // This break only leaves the switch: the missing outfit is logged and
                        // skipped, and the loop goes on with the next reward.
                        break;
                    }

                    SingletonMonoBehaviour<StoreManager>.Instance.MarkAsPurchased(item);
                }
                break;

                case "Boots":
                {
                    ItemReferenceReward ref_Item = new ItemReferenceReward();
                    // Boots follow the same steps as outfits but are looked up in the "Boots"
                    // store.
                    ref_Item.StoreRef   = "Boots";
                    ref_Item.ItemRef    = (string)p_Rewards[i].itemName;

                    // This is required to ensure the serialize can pick it up
                    ref_Item.Encrypt();

                    StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference(ref_Item);

                    if (item == null)
                    {
                        Debug.LogError("[FacebookReward] Could not find outfit in store boots: " + (string)p_Rewards[i].itemName);

                        break;
                    }

                    SingletonMonoBehaviour<StoreManager>.Instance.MarkAsPurchased(item);
                }
                break;

                case "Token":
                {
                    int tokenBank = 0;
                    // The current character's bank is read from the setting "Tokens_" plus the
                    // character name.
                    User.Instance.GetSetting(string.Format("Tokens_{0}", CharacterManager.Instance.CharacterName), out tokenBank);

                    // The grant is capped at the space left in the bank: a reward of 5 with
                    // MaxTokens 10 and a bank of 8 adds only 2.
                    int adjustment = Mathf.Min((int)p_Rewards[i].reward, CharacterManager.Instance.MaxTokens - tokenBank);

                    PlayerController.Instance.AddTokens(adjustment, true);
                }
                break;

                default:
                {
                    // An unknown type is logged and skipped, and the rest of the list is still
                    // granted.
                    Debug.LogError("Unhandled reward type " + (string)p_Rewards[i].rewardType);
                }
                break;
            }
        }

        UI.Instance.UpdateValues();
        Character.Instance.UpdateCurrentitem();
    }



    /// <summary>
    /// Clears lGrid and adds one tile for each reward in the group chosen by lOutfits. Returns the
    /// localised name of the last outfit or boots reward reached, or an empty string if there was
    /// none.
    /// </summary>
    public string PopulateGrid(GameObject lGrid, bool lOutfits)
    {
        string outfitName = string.Empty;
        // Removing the old children first stops tiles from stacking up when the menu is shown
        // again.
        Generic.DestroyChildren(lGrid);

        GameObject      go          = null;
        GameController.FacebookSigninRewards currentReward = null;

        for(int i = 0 ; i < p_Rewards.Length ; i++)
        {
            currentReward = p_Rewards[i];

            string spriteName = "Icon_Graphic_Coin";
            Texture2D texture = null;
            string toshow = string.Empty;

            // The first pass sorts rewards by grid. Currency and boost types go only to the top
            // grid, and Outfit and Boots only to the bottom. Any other type falls through to the
            // second switch.
            switch ((string)currentReward.rewardType)
            {
                case "Coin":
                case "Gem":
                case "BoostStart":
                case "ScoreBoost":
                    if (lOutfits) continue;
                break;

                case "Outfit":
                case "Boots":
                    if (!lOutfits) continue;
                break;
            }

            // Only Coin, Gem, BoostStart, ScoreBoost, Outfit and Boots get tiles. Any other type,
            // such as Skateboard or Token, reaches the default case and is logged and skipped in
            // both grids.
            switch ((string)currentReward.rewardType)
            {
                // toshow holds a LocalisationEnum member name that is used later as a localisation
                // key. An amount of exactly 1 picks the singular key, so 1 gives MysteryBox_Coin
                // and 250 gives MysteryBox_Coins.
                case "Coin":        spriteName = "Icon_coinspack1";         toshow = (int)currentReward.reward == 1 ? LocalisationEnum.MysteryBox_Coin.ToString() : LocalisationEnum.MysteryBox_Coins.ToString();           break;
                case "Gem":         spriteName = "Icon_gemspack1";          toshow = (int)currentReward.reward == 1 ? LocalisationEnum.MysteryBox_Gem.ToString() : LocalisationEnum.MysteryBox_Gems.ToString();               break;
                case "BoostStart":  spriteName = "Icon_Graphic_BoostStart"; toshow = (int)currentReward.reward == 1 ? LocalisationEnum.MysteryBox_StartBoost.ToString() : LocalisationEnum.MysteryBox_StartBoosts.ToString();  break;
                case "ScoreBoost":  spriteName = "Icon_Graphic_ScoreBoost"; toshow = (int)currentReward.reward == 1 ? LocalisationEnum.MysteryBox_ScoreBoost.ToString() : LocalisationEnum.MysteryBox_ScoreBoosts.ToString(); break;

                case "Outfit":
                {
                    // The name is set before the store and thumbnail checks, so an outfit skipped
                    // below still changes the returned name.
                    outfitName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation((string)currentReward.itemName);

                    toshow = LocalisationEnum.Gear.ToString();

                    ItemReferenceReward ref_Item = new ItemReferenceReward();
                    ref_Item.StoreRef = "Gear";
                    ref_Item.ItemRef = (string)currentReward.itemName;

                    // This is required to ensure the serialize can pick it up
                    ref_Item.Encrypt();

                    StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference(ref_Item);

                    if (item == null)
                    {
                        Debug.LogError("[FacebookReward] Could not find outfit in store gear: " + (string)currentReward.itemName);

                        continue;
                    }

                    // Gear thumbnails are loaded from Resources by item name; boots use the same
                    // folder with a "_Feet" suffix.
                    texture = Resources.Load<Texture2D>("Characters/Jalrania/Thumbnails/" + (string)currentReward.itemName);

                    if (texture == null)
                    {
                        Debug.LogError("[FacebookReward] Could not locate thumbnail for gear: " + (string)currentReward.itemName);

                        continue;
                    }
                }
                break;

                case "Boots":
                {
                    outfitName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation((string)currentReward.itemName);

                    toshow = LocalisationEnum.Boots.ToString();

                    ItemReferenceReward ref_Item = new ItemReferenceReward();
                    ref_Item.StoreRef = "Boots";
                    ref_Item.ItemRef = (string)currentReward.itemName;

                    // This is required to ensure the serialize can pick it up
                    ref_Item.Encrypt();

                    StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference(ref_Item);

                    if (item == null)
                    {
                        Debug.LogError("[FacebookReward] Could not find outfit in store boots: " + (string)currentReward.itemName);

                        continue;
                    }

                    texture = Resources.Load<Texture2D>("Characters/Jalrania/Thumbnails/" + (string)currentReward.itemName + "_Feet");

                    if (texture == null)
                    {
                        Debug.LogError("[FacebookReward] Could not locate thumbnail for boots: " + (string)currentReward.itemName);

                        continue;
                    }
                }
                break;

                default:
                {
                    Debug.LogError("[FacebookReward] Unrecognised reward type: " + (string)currentReward.rewardType);

                    continue;
                }
            }

            // Top tiles show the localised key as the title and the amount as, say, "x250". Bottom
            // tiles leave the title empty and show the localised Gear or Boots word instead of an
            // amount.
            if (!lOutfits)
            {
                go = NGUITools.AddChild(lGrid, this.m_FaceBookRewardTop);

                go.transform.Find("Item/Title").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(toshow);
                go.transform.Find("Item/Value").GetComponent<UILabel>().text = "x" + currentReward.reward;
            }
            else
            {
                go = NGUITools.AddChild(lGrid, this.m_FaceBookRewardBottom);

                go.transform.Find("Item/Title").GetComponent<UILabel>().text = string.Empty;
                go.transform.Find("Item/Value").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(toshow);
            }

            // Only Outfit and Boots arrive here with a texture, since both are skipped when the
            // thumbnail is missing. They hide the sprite and show the thumbnail; every other tile
            // gets its icon sprite through the UI singleton.
            if (texture == null)
            {
                SingletonMonoBehaviour<UI>.Instance.SetSprite(go.transform.Find("Item/Sprite").GetComponent<UISprite>(), spriteName);
            }
            else
            {
                go.transform.Find("Item/Sprite").gameObject.SetActive(false);
                go.transform.Find("Item/Texture").GetComponent<UITexture>().mainTexture = texture;
            }

        }

        lGrid.GetComponent<UIGrid>().enabled = true;
        return outfitName;
    }
}
