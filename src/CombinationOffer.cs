/*
 * Lays out a promotional offer built around wearable items. Setup splits the offer's rewards into
 * recognised item references and everything else, and combines their item types as flags to choose
 * a presentation. An outfit offer dresses the character through a timed coroutine and then opens
 * the character window. A shin pad offer shows the first item's graphic in a texture, and every
 * other reward is shown as a tile in a table. HideRonaldo undoes the character presentation at any
 * stage by reading the routine field and the showing flag that the coroutine maintains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using StoreRewardPackage = FuzzNetClient.Store.Core.StoreRewardPackage;
using ItemReferenceReward = FuzzNetClient.HugoTrollRace2.StoreItems.ItemReferenceReward;

using CoinRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.CoinRewardPackage;
using GemRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.GemRewardPackage;
using ScoreMultiplierBooster = FuzzNetClient.HugoTrollRace2.StoreItems.ScoreMultiplierBooster;
using BoostStartRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.BoostStartRewardPackage;

public class CombinationOffer : MonoBehaviour
{
    [SerializeField]
    private PromoTile m_ItemPefab;

    [SerializeField]
    private UITexture m_ShinpadsTexture;

    [SerializeField]
    private GameObject m_PlusMore;
    [SerializeField]
    private UITable m_ItemTable;

    [SerializeField]
    private UnityEngine.Vector2 m_FocalPosition = Vector2.zero;
    [SerializeField]
    private float m_FocalScale;
    [SerializeField]
    private float m_FocalRotation;

    [SerializeField]
    private DiscountLabel m_DiscountLabel;
    [SerializeField]
    private PromoOfferFooter m_Footer;

    [System.Flags]
    public enum ComboType  { Unknown = 0, Outfit = 1 << 0, Shinpads = 1 << 1, Error = 3 }

    public void Setup(PromoOffer lOffer)
    {
        // The shin pad texture is hidden first and only SetupShinpads turns it back on, so an
        // outfit offer does not keep the texture from an earlier shin pad setup.
        m_ShinpadsTexture.gameObject.SetActive(false);

        List<ItemReferenceReward> _importantItems = new List<ItemReferenceReward>();
        List<StoreRewardPackage> _additionalRewards = new List<StoreRewardPackage>();

        ComboType _comboType = ComboType.Unknown;

        foreach(StoreRewardPackage _reward in lOffer.StoreItem.Rewards)
        {
            ItemReferenceReward _item = _reward as ItemReferenceReward;

            bool _isItem = false;

            if (_item != null)
            {
                ComboType _type = IndividualItemType(_item);
                // Item references in an unrecognised category fall through to the additional
                // rewards, the same as non-item rewards.
                if (_type != ComboType.Unknown)
                {
                    _comboType |= _type;
                    _importantItems.Add(_item);

                    _isItem = true;
                }
            }

            if (!_isItem)
                _additionalRewards.Add(_reward);
        }

        // Only a single kind of important item is accepted. Unknown (no recognised items) and the
        // combined value 3 both log an error and return before the grid, discount label and footer
        // are touched.
        switch (_comboType)
        {
            case ComboType.Outfit:
                SetupRonaldo(_importantItems);
                break;
            case ComboType.Shinpads:
                SetupShinpads(_importantItems);
                break;
            default:
                Debug.LogError("Unknown combination offer type");
                return;
        }

        // The "plus more" marker and the grid are used only when at least one reward was not a
        // recognised item; with none, PopulateGrid is not called.
        if (_additionalRewards.Count == 0)
        {
            m_PlusMore.SetActive(false);
        }
        else
        {
            m_PlusMore.SetActive(true);
            PopulateGrid(_additionalRewards);
        }

        // The discount label is hidden on every setup that reaches this point, and the footer is
        // handed the whole offer.
        m_DiscountLabel.gameObject.SetActive(false);
        m_Footer.Setup(lOffer);
    }

    private void SetupShinpads(List<ItemReferenceReward> lItems)
    {
        if (lItems == null || lItems.Count == 0)
            return;

        m_ShinpadsTexture.gameObject.SetActive(true);
        // Only the first item's graphic is used, even when several shin pad items are present.
        m_ShinpadsTexture.mainTexture = StoreManager.GetItemRewardGraphic(lItems [0]);
    }

    private IEnumerator m_ShowRonaldoRoutine;

    private void SetupRonaldo(List<ItemReferenceReward> lItems)
    {
        // Stopping any running routine first keeps at most one dressing sequence active, so a
        // repeated Setup does not interleave two item lists.
        if (m_ShowRonaldoRoutine != null)
        {
            StopCoroutine(m_ShowRonaldoRoutine);
            m_ShowRonaldoRoutine = null;
        }

        m_ShowRonaldoRoutine = ShowRonaldoRoutine(lItems, 0.2f, 0.3f);
        StartCoroutine(m_ShowRonaldoRoutine);
    }

    private IEnumerator ShowRonaldoRoutine(List<ItemReferenceReward> lItems, float lDressSecs, float lShowSecs)
    {
        // Timing: wait lDressSecs (0.2 s from SetupRonaldo), change every item, wait lShowSecs
        // (0.3 s), then open the window, about half a second in all.
        yield return new WaitForSeconds(lDressSecs);

        foreach (var _item in lItems)
        {
            string _category = _item.decryptedStoreRef;
            string _name = _item.decryptedItemRef;

            // Each item is applied using its decrypted category and item name.
            CharacterManager.Instance.ChangeItem(_category, _name, false, true);
        }

        yield return new WaitForSeconds(lShowSecs);

        // Set only after the window is shown, so hiding during the waits does not close the
        // window.
        m_ShowingRonaldo = true;
        CharacterManager.Instance.DisplayCharacterWindow(m_FocalPosition, m_FocalScale, m_FocalRotation);
        BallController.Instance.trailRender.Clear();
        PlayerController.Instance.PlayAnimationInstant("Idle");

        // Clearing the field marks the routine as finished, which HideRonaldo uses to tell a
        // pending presentation from a shown one.
        m_ShowRonaldoRoutine = null;
    }

    private bool m_ShowingRonaldo = false;
    public void HideRonaldo()
    {
        // A routine still pending means items may already have changed but the window is not open
        // yet, so only the character is refreshed.
        if (m_ShowRonaldoRoutine != null)
        {
            StopCoroutine(m_ShowRonaldoRoutine);
            m_ShowRonaldoRoutine = null;
            if (!m_ShowingRonaldo)
                CharacterManager.Instance.RefreshCharacter(true);
        }

        if (m_ShowingRonaldo)
        {
            CharacterManager.Instance.RefreshCharacter(true);
            CharacterManager.Instance.StopDisplayCharacterWindow();
            BallController.Instance.trailRender.Clear();
            PlayerController.Instance.PlayAnimationInstant("Idle");
        }

        m_ShowingRonaldo = false;
    }

    private void PopulateGrid(List<StoreRewardPackage> lAdditionalRewards)
    { 
        List<PromoTile> _oldItemList = new List<PromoTile>();
        foreach (Transform _child in m_ItemTable.transform)
        {
            PromoTile _item = _child.GetComponent<PromoTile>();
            if (_item != null)
            {
                _oldItemList.Add(_item);
            }
        }

        for (int i = 0; i < _oldItemList.Count; ++i)
        {
            // Unparenting before Destroy matters because Unity destroys the object at the end of
            // the frame; once detached, the old tiles are no longer children when Reposition lays
            // out the table below.
            _oldItemList[i].transform.parent = null;
            GameObject.Destroy(_oldItemList[i].gameObject);
        }

        GameObject _obj = null;
        PromoTile _tile = null;
        for (int i = 0; i < lAdditionalRewards.Count; ++i)
        {
            // NGUITools.AddChild instantiates the prefab under the table; the prefab must carry a
            // PromoTile, or Init throws.
            _obj = NGUITools.AddChild(m_ItemTable.gameObject, m_ItemPefab.gameObject);
            _tile = _obj.GetComponent<PromoTile>();
            _tile.Init(lAdditionalRewards [i]);
        }

        m_ItemTable.Reposition();
    }

    public static ComboType IndividualItemType(ItemReferenceReward lItem)
    {
        // Maps a store category to a combo flag: "Gear" and "Boots" both count as Outfit, "Shins"
        // as Shinpads, and anything else as Unknown.
        switch (lItem.decryptedStoreRef)
        {
            case "Gear":
            case "Boots":
                return ComboType.Outfit;
            case "Shins":
                return ComboType.Shinpads;
            default:
                return ComboType.Unknown;
        }
    }

}
