/*
 * Lays out a vertical stack of mission cards as children of this object, one card per list entry,
 * with the first mission on top. Init destroys existing children and builds a card for each
 * mission; PopTop removes the top card and slides the rest up a slot; PushNew appends a card at
 * the bottom. Cards are found again only by their object name, built from the mission name, so
 * names in the list need to be distinct. When the last visible card finishes sliding,
 * OnCardSlideComplete is raised. A skip asks the player to confirm, then replaces the top card
 * with the mission MissionManager returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionGroupDisplay : MonoBehaviour
{
    /// <summary>
    /// Raised from m_SlideCallback when the last visible card ends its position tween, or at once
    /// when layout runs without animation.
    /// </summary>
    public event System.Action              OnCardSlideComplete;

    [SerializeField] GameObject             m_MissionCardTemplate;
    /// <summary>
    /// Cards at index m_VisibleLimit or beyond are created inactive, and layout clamps their slot
    /// to the last visible one.
    /// </summary>
    [SerializeField] int                    m_VisibleLimit;
    [SerializeField] int                    m_Spacing;
    [SerializeField] [Range( 0f, 1f )]
    float                                   m_DarkenScale;
    [SerializeField] float                  m_AnimDelayOffset;
    [SerializeField] bool                   m_ForceComplete;

    List<Mission>                           m_Missions;
    /// <summary>
    /// Mission waiting on the Yes/No prompt; cleared once a replacement mission has been received.
    /// </summary>
    Mission                                 m_SkippingMission;
    bool                                    m_AllowSkip;
    EventDelegate                           m_SlideCallback;

    public MissionCard TopCard
    {
        get
        {
            // Looks up the child named after m_Missions[0]; returns null when no child has that
            // name.
            Transform missionsTransform = transform.Find("Mission_" + m_Missions[0].m_Name);
            if (missionsTransform != null)
            {
                return missionsTransform.GetComponent<MissionCard>();
            }
            else
            {
                return null;
            }
        }
    }

    public float Spacing
    {
        get
        {
            return m_Spacing;
        }
    }

    public void Init( Mission[] lMissions, bool lAllowSkip, bool lAnimate = true )
    {
        // The array is copied into a new list before the list overload runs.
        Init( new List<Mission>( lMissions ), lAllowSkip, lAnimate );
    }

    public void Init( List<Mission> lMissions, bool lAllowSkip, bool lAnimate = true )
    {
        m_AllowSkip = lAllowSkip;
        // A new callback on each Init; UpdateCardPosition passes it only to the last visible
        // card's tween.
        m_SlideCallback = new EventDelegate( _OnSlideComplete );

        // Old cards go first, since later lookups rely on the child names matching the new list.
        Generic.DestroyChildren( transform );

        // The list reference is stored, not copied, so PopTop and PushNew change the caller's
        // list.
        m_Missions = lMissions;
        
        for( int i = 0; i < m_Missions.Count; ++i )
        {
            MissionCard card = CreateTile( m_Missions[i], i );

            UpdateCardPosition( card, i, true, lAnimate );
        }
    }

    MissionCard CreateTile( Mission lMission, int lIndex )
    {
        GameObject card = Instantiate( m_MissionCardTemplate );
        // This Mission_ name is the key TopCard, PopTop and layout use to find the card again.
        card.name = "Mission_" + lMission.m_Name;
        Generic.ObjectAttach( card.transform, transform );

        MissionCard missionCard = card.GetComponent<MissionCard>();
        missionCard.SetDepth( 3 );

        // Bound by method name to SkipMission with its parameter preset to this mission, so the
        // card's skip action reports which mission it belongs to.
        EventDelegate eventDelegate = new EventDelegate( this, "SkipMission" );
        eventDelegate.parameters[ 0 ].value = lMission;

        // The skip delegate is only handed over when skipping was allowed at Init.
        missionCard.Init( lMission, m_AllowSkip ? eventDelegate : null, m_ForceComplete );

        card.SetActive( lIndex < m_VisibleLimit );

        return missionCard;
    }

    public void SkipMission( Mission lMissionData )
    {
        // Completed missions are ignored and no prompt is shown.
        if( lMissionData.IsComplete() )
            return;

        // Kept so _ConfirmSkip knows which mission the player agreed to skip.
        m_SkippingMission = lMissionData;

        // The confirm text is a format filled with the mission's skip cost; only the yes answer
        // has a handler.
        UISingletonScreen<Message>.Instance.DisplayYesNoMessage(
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Missions_SkipMission ),
            string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Missions_SkipMissionConfirm ),
                m_SkippingMission.GetSkipCost ),
            _ConfirmSkip,
            null,
            "Icon_Graphic_Gem",
            false );
    }

    void _ConfirmSkip()
    {
        if( m_SkippingMission != null )
        {
            // _ConfirmSkip is passed on as a callback too; the stack changes only when a non-null
            // replacement comes back.
            Mission newMission = SingletonMonoBehaviour<MissionManager>.Instance.SkipMission( m_SkippingMission, _ConfirmSkip );
            if( newMission != null )
            {
                // The top card is removed and the others slide up before the replacement is added
                // at the bottom.
                this.PopTop();
                m_SkippingMission = null;
                this.PushNew( newMission );
            }
        }
    }

    void UpdateCardPosition( MissionCard lCard, int lCardIndex, bool lCreation, bool lAnimated = true )
    {
        // Cards past the limit share the last visible slot, e.g. limit 3 and index 5 give slot 2.
        int index = Mathf.Clamp( lCardIndex, 0, m_VisibleLimit - 1 );

        lCard.Darken( (float)index / (float)m_VisibleLimit * m_DarkenScale );

        // Target is slot times spacing downward; the hold point is two slots lower and the card is
        // snapped there first, so with spacing 100 a card in slot 1 slides from y -300 up to y
        // -100.
        Vector3 targVec = Vector3.up * (float)index * (float)( -m_Spacing );
        Vector3 holdVec = Vector3.up * (float)( index + 2 ) * (float)( -m_Spacing );
        lCard.SetPosition( Vector3.up * (float)( index + 2 ) * (float)( -m_Spacing ) );

        if( lCardIndex < m_VisibleLimit && !lCard.gameObject.activeInHierarchy )
        {
           lCard.gameObject.SetActive( true );
        }

        // Only the card at index min(limit, count) - 1 gets the slide callback, e.g. limit 3 with
        // two missions makes index 1 the last.
        bool isLast = lCardIndex == Mathf.Min( m_VisibleLimit, m_Missions.Count ) - 1;
        // The delay grows by m_AnimDelayOffset per slot, so lower cards arrive later.
        float delay = ((float)index) * m_AnimDelayOffset;

        if( lAnimated )
        {
            lCard.TweenPosition( holdVec, targVec, delay, isLast ? m_SlideCallback : null );
            // New cards and cards past the limit fade in from 0; the others pass -1 as the start
            // value.
            lCard.TweenAlpha( lCreation || lCardIndex > m_VisibleLimit ? 0.0f : -1f, 1f, delay, null );
        }
        else
        {
            // Without animation the card snaps into place and the last one fires the slide
            // callback at once.
            lCard.SetPosition( targVec );
            lCard.SetAlpha( 1f );
            if( isLast && m_SlideCallback != null )
            {
                m_SlideCallback.Execute();
            }
        }
    }

    public void PopTop()
    {
        // The top card is destroyed and its entry removed, then each remaining card is laid out
        // one slot higher.
        Destroy( transform.Find( "Mission_" + m_Missions[0].m_Name ).gameObject );
        m_Missions.RemoveAt( 0 );

        for( int i = 0; i < m_Missions.Count; ++i )
        {
            Transform t = transform.Find( "Mission_" + m_Missions[i].m_Name );
            MissionCard c = t.GetComponent<MissionCard>() as MissionCard;

            UpdateCardPosition( c, i, false );

            if( i == 0 )
            {
                // The new first card is marked as the top card.
                c.SetCardOnTop( true );
            }
        }
    }

    public Mission GetTopMission()
    {
        // Returns null rather than throwing when there is no list or it is empty.
        return m_Missions == null || m_Missions.Count == 0 ? null : m_Missions[ 0 ];
    }
    
    public void PushNew( Mission lMission )
    {
        if( m_Missions == null )
        {
            m_Missions = new List<Mission>();
        }

        m_Missions.Add( lMission );

        // The new card takes the last index, so it starts inactive when that index is past the
        // visible limit.
        MissionCard card = CreateTile( lMission, m_Missions.Count - 1 );

        UpdateCardPosition( card, m_Missions.Count - 1, true );
    }

    public void SetVisibleLimit( int lNewLimit )
    {
        // Affects only later layout calls; cards already placed are not moved or toggled here.
        m_VisibleLimit = lNewLimit;
    }

    void _OnSlideComplete()
    {
        if( OnCardSlideComplete != null )
        {
            OnCardSlideComplete();
        }
    }
}
