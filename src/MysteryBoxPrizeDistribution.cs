/*
 * Serializable tables for mystery box prizes, edited in the inspector. The data is a list of
 * rarity tiers, each with a probability, colour, panel scale and jackpot type. Each tier holds its
 * prizes, and each prize has a sprite or model, its own probability and a quantity range.
 */
using System.Collections.Generic;
using UnityEngine;


//
// Important Note - make sure to modify the Prefab in the prefabs file NOT in the game level.
//
[System.Serializable]
public class MysteryBoxPrizeDistribution
{
  [System.Serializable]
  public class MysteryBoxPrize
  {
    public string                   m_Id = "_Platform";

    public UIAtlas                  m_atlas;
    public string                   m_atlasSprite;
    public GameObject               m_rewardModel;

    public float                    probability;
    public int                      quantityMin;
    public int                      quantityMax;
    /// <summary>
    /// Kept out of the inspector, unlike quantityMin and quantityMax.
    /// </summary>
    [HideInInspector]
    public int                      quantityAwarded;
    

    public void SetSpriteName( string name )
    {
      m_atlasSprite = name;
    }
  }


  public enum eJackPotType
  {
    None = 0,                // Normal Day
    NormalJackpot,           // WOW MOST JACKPOT
    DailyEventJackpot        // Holy Smokes JACKPOT
  };

  [System.Serializable]
  public class Rarities
  {
  public string                       m_Id = "_Platform";
  public float                        probability;
    public Color                      m_CategoryColour;
  public float                        prizePanelScale;

    [Tooltip("On JackPot daily bonus days the some of the poorer mystery boxes should be ignored.")]
  public eJackPotType                 jackpotType;
  public List<MysteryBoxPrize>        prizes;

    /// <summary>
    /// Returns true only for DailyEventJackpot; None and NormalJackpot both return false.
    /// </summary>
    public bool ShouldBeIgnored()
  {
      if ( jackpotType == eJackPotType.None)
      {
        return false;
      }

      return jackpotType == eJackPotType.DailyEventJackpot;
    }
  }

  public List<Rarities>               m_rarities;
}
