/*
 * Tints the panel background with a rarity category's colour and sets the title by formatting the
 * localised MysteryBox_Category text with the category's localised id.
 */
using UnityEngine;

public class MysteryBoxPanel : MonoBehaviour
{
    public UISprite background;
    public UILabel categoryName;

    public UIGrid commonGrid;
    public UIGrid specialGrid;
    public UIGrid rareGrid;
    
    public GameObject categoryItemPrefab;

    public void Start()
    {

    }

    public void InitWithCategory(MysteryBoxPrizeDistribution.Rarities category, float availableHeight)
    {
        background.color = category.m_CategoryColour;
        categoryName.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("MysteryBox_Category"), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(category.m_Id));
    }
}
