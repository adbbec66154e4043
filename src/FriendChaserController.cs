/*
 * Shows one friend in the chaser list: the friend's distance, name, optional avatar and event
 * badge. A progress bar shows the player's distance against the friend's. Init stores the friend's
 * distance, and SetProgress can then be called again as the player advances.
 */
using System;
using UnityEngine;

using FFWrappers;

public class FriendChaserController : MonoBehaviour
{
  [SerializeField]
  private UILabel m_Score;
  [SerializeField]
  private UITexture m_Texture;
  [SerializeField]
  private UISprite m_ProgressBar;
  [SerializeField]
  private UILabel m_DisplayName;

  [SerializeField]
  private FacebookPicture m_Avatar;
  [SerializeField]
  private GameObject m_EventBadge;

  private int m_Distance;

  public void Init( string fbid, int lDistance, int lMyDistance, string lDisplayName, bool lShowBadge )
  {
    if ( !String.IsNullOrEmpty( fbid ) )
    {
      m_Avatar.showPictureForUser( fbid );
    }
    m_Distance = lDistance;
    m_Score.text = lDistance.ToString();
    m_DisplayName.text = lDisplayName;
    m_EventBadge.SetActive( lShowBadge );

    SetProgress( lMyDistance );
  }

  public void SetProgress( int lDistance )
  {
    // A friend distance of zero shows a full bar; otherwise the bar is the ratio clamped to 0..1,
    // e.g. 250 of 500 gives 0.5.
    float progress = m_Distance == 0 ? 1f : Mathf.Clamp01( (float)lDistance/(float)m_Distance );
    m_ProgressBar.fillAmount = progress;

    int difference = m_Distance - lDistance;
    // Shows the distance still to go, or the surplus with a "+" sign: target 500 and player 650
    // give "+150".
    m_Score.text = ( difference >= 0 ? ( difference ).ToString() : "+" + ( difference * ( -1 ) ).ToString() );
  }
}
