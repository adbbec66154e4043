/*
 * Fills one mission card from a Mission and animates it. Init must run first: it stores the
 * mission that GetGem reads, fills the labels, progress bar, point balls, colour, rare corner and
 * skip button, and leaves the card fully transparent. Callers then fade it in or move it with the
 * Tween methods, or place it directly with SetPosition and SetAlpha. Each Tween method drives its
 * own serialized tween component, so a new call restarts that tween.
 */
using UnityEngine;

public class MissionCard : MonoBehaviour
{
  #region Inspector

  [Header("-= Core Card =-")]
  [SerializeField] TweenAlpha              m_AlphaTween;
  [SerializeField] TweenPosition           m_PositionTween;
  [SerializeField] TweenRotation           m_RotationTween;
  [SerializeField] TweenScale              m_ScaleTween;
  [SerializeField] UIWidget                m_CardBase;
  [SerializeField] UISprite                m_CardColourSprite;
  [SerializeField] Color                   m_NormalColour;
  [SerializeField] Color                   m_RareColour;

  [Header("-= Other =-")]
  [SerializeField] UILabel                 m_GoalLabel;
  [SerializeField] UILabel                 m_ProgressLabel;
  [SerializeField] UISprite                m_Sprite;
  [SerializeField] GameObject[]            m_BallList;
  [SerializeField] UILabel                 m_LevelLabel;
  [SerializeField] UIProgressBar           m_ProgressBar;
  [SerializeField] UIButton                m_SkipButton;
  [SerializeField] UISprite                m_Darken;

  [Header("-= Corner =-")]
  [SerializeField] GameObject              m_RareCorner;
  #endregion

  #region Variables

  Mission   m_Mission;

  #endregion

  #region Properties
  public Mission MissionData
  {
    get { return m_Mission; }

  }
  #endregion

  #region Methods

  /// <summary>
  /// Progress shows target over target with a full bar when lShowAsComplete is set. Otherwise it
  /// shows the floored counter over the scaled target, so a counter of 3 with a target of 10 reads
  /// "3/10".
  /// </summary>
  public void Init(Mission lMissionData, EventDelegate lSkipDelegate, bool lShowAsComplete = false)
  {
    m_Mission = lMissionData;

    int pointValue = m_Mission.GetPoints();

    m_GoalLabel.text = lMissionData.GetMissionText();

    if(lShowAsComplete)
    {
      m_ProgressLabel.text = string.Format("{0}/{1}", lMissionData.GetScaledTarget(), lMissionData.GetScaledTarget());
      m_ProgressBar.value  = 1.0f;

    }
    else
    {
      m_ProgressLabel.text = string.Format("{0}/{1}", Mathf.FloorToInt(lMissionData.CurrentCounter), lMissionData.GetScaledTarget());
      m_ProgressBar.value  = lMissionData.CurrentCounter / lMissionData.GetScaledTarget();
    }

    // The first pointValue balls are switched on and the rest off. With 2 points and 5 balls,
    // indices 0 and 1 are on.
    if(m_BallList != null && m_BallList.Length > 0)
    {
      for(int i = 0; i < m_BallList.Length; ++i)
      {
        m_BallList[i].SetActive(i < pointValue);
      }
    }

    // Rare missions show the rare text alone. Other missions append the point value to the level
    // text, so 3 points gives the level text followed by "3".
    m_LevelLabel.text =  lMissionData.m_MissionType == Mission.EMissionType.Rare ? LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Rare)
                                                                                 : LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Level) + pointValue;

    if(UI.Instance != null)
    {
      UI.Instance.SetSprite(m_Sprite, lMissionData.GetSpriteName());
    }
    m_CardColourSprite.color = m_NormalColour;

    if(lMissionData.m_MissionType == Mission.EMissionType.Rare)
    {
      m_CardColourSprite.color = m_RareColour;
      m_RareCorner.SetActive(true);
    }
    else
    {
      m_CardColourSprite.color = m_NormalColour;
      m_RareCorner.SetActive(false);
    }

    // The skip button only appears for an incomplete card with a non-null delegate. Its onClick
    // list is replaced, not added to, so repeated Init calls do not stack handlers.
    if(lShowAsComplete)
    {
      m_SkipButton.gameObject.SetActive(false);
    }
    else
    {
      m_SkipButton.gameObject.SetActive(lSkipDelegate != null);
      m_SkipButton.onClick = new System.Collections.Generic.List<EventDelegate>() { lSkipDelegate };
    }


    Darken(0.0f);

    // The card starts invisible, so something must call TweenAlpha or SetAlpha afterwards to show
    // it.
    m_CardBase.alpha = 0.0f;
  }

  /// <summary>
  /// Cards below the top keep their skip button visible but disabled, and have the progress bar and
  /// goal label hidden.
  /// </summary>
  public void SetCardOnTop(bool lOnTop)
  {
    m_SkipButton.enabled = lOnTop;
    m_ProgressBar.gameObject.SetActive(lOnTop);
    m_GoalLabel.gameObject.SetActive(lOnTop);
  }

  public Vector3 GetCardPos()
  {
    return m_CardBase.transform.localPosition;
  }

  public void Darken(float lValue)
  {
    m_Darken.alpha = lValue;
  }

  /// <summary>
  /// Each Tween method sets from, to and delay and replaces onFinished (null clears it). It then
  /// resets and plays forward, so a tween already running starts over from lFrom.
  /// </summary>
  public void TweenPosition(Vector3 lFrom, Vector3 lTo, float lDelay = 0.0f, EventDelegate lOnComplete = null)
  {
    m_PositionTween.from    = lFrom;
    m_PositionTween.to      = lTo;
    m_PositionTween.delay   = lDelay;
    m_PositionTween.onFinished = lOnComplete == null ? null : new System.Collections.Generic.List<EventDelegate>() { lOnComplete };

    m_PositionTween.ResetToBeginning();
    m_PositionTween.PlayForward();
  }

  public void TweenAlpha(float lFrom, float lTo, float lDelay = 0.0f, EventDelegate lOnComplete = null)
  {
    // A negative lFrom means fade from the card's current alpha, which avoids a jump when a fade
    // is interrupted.
    if(lFrom < 0)
    {
      lFrom = m_CardBase.alpha;
    }

    m_AlphaTween.from       = lFrom;
    m_AlphaTween.to         = lTo;
    m_AlphaTween.delay      = lDelay;
    m_AlphaTween.onFinished = lOnComplete == null ? null : new System.Collections.Generic.List<EventDelegate>() { lOnComplete };

    m_AlphaTween.ResetToBeginning();
    m_AlphaTween.PlayForward();
  }

  public void TweenRotation(float lFrom, float lTo, float lDelay = 0.0f, EventDelegate lOnComplete = null)
  {
    // The angles are applied around the forward (Z) axis only.
    m_RotationTween.from      = Vector3.forward * lFrom;
    m_RotationTween.to        = Vector3.forward * lTo;
    m_RotationTween.delay     = lDelay;
    m_RotationTween.onFinished = lOnComplete == null ? null : new System.Collections.Generic.List<EventDelegate>() { lOnComplete };

    m_RotationTween.ResetToBeginning();
    m_RotationTween.PlayForward();
  }

  public void TweenScale(Vector2 lFrom, Vector2 lTo, float lDelay = 0.0f, EventDelegate lOnComplete = null)
  {
    m_ScaleTween.from      = lFrom;
    m_ScaleTween.to        = lTo;
    m_ScaleTween.delay     = lDelay;
    m_ScaleTween.onFinished = lOnComplete == null ? null : new System.Collections.Generic.List<EventDelegate>() { lOnComplete };

    m_ScaleTween.ResetToBeginning();
    m_ScaleTween.PlayForward();
  }

  public void SetPosition(Vector3 lPosition)
  {
    m_CardBase.transform.localPosition = lPosition;
  }

  public void SetAlpha(float lAlpha)
  {
    m_CardBase.alpha = lAlpha;
  }

  /// <summary>
  /// Init switches balls on from index 0, so this returns the lowest-index active ball. It returns
  /// null if none are active.
  /// </summary>
  public GameObject GetPointBall()
  {
    GameObject pointBall = null;
    for(int i = 0; i < m_BallList.Length; ++i)
    {
      pointBall = m_BallList[i];
      if(pointBall != null && pointBall.activeSelf)
      {
        return pointBall;
      }
    }

    return null;
  }

  public GameObject GetGem()
  {
      // This reads m_Mission, so it needs Init to have run. It returns the rare corner object only
      // for rare missions.
      if(m_Mission.m_MissionType == Mission.EMissionType.Rare)
      {
          return m_RareCorner;
      }

      return null;
  }

  public void SetDepth(int lDepth)
  {
    // This expects a UIPanel on the same GameObject as this card.
    GetComponent<UIPanel>().depth = lDepth;
  }

  #endregion
}
