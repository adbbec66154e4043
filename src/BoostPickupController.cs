using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the placement and randomization of several kinds of Boost pickups during the "start boost" and "rocket" abilities.
/// </summary>
public class BoostPickupController : SingletonMonoBehaviour< BoostPickupController >
{
    public enum PickupState
    {
        Done,
        PendingPlacement,
        InTrack
    }

    [System.Serializable]
    class PickupPathPoolData
    {
        public ePickups[] pickups;
    }

    class PickupPathPool
    {
        List<string> pool;
        int poolPos;

        /// <summary>
        /// Prepares the pickup randomizer with the given pickup types
        /// </summary>
        public void SetPickups( PickupPathPoolData pData )
        {
            // Convert the provided enums to their respective model paths
            pool = new List<string>();
            for ( int i = 0; i < pData.pickups.Length; ++i )
            {
                string path = SingletonMonoBehaviour< PlaceholderPickupMgr >.Instance.FindPickupModelPath( pData.pickups[ i ] );
                if ( string.IsNullOrEmpty( path ) ) {
                    Debug.LogError( "BoostPickupController requires pickups with models! " + pData.pickups[ i ] + " did not have a model" );
                    continue;
                }
                pool.Add( path );
            }

            Random_Shuffle.Shuffle< string >( pool );
            poolPos = 0;
        }

        /// <summary>
        /// Returns the next in the list of Shuffled pickups, will continue to cycle when arriving at the end.
        /// </summary>
        public string GetNextPickupPath()
        {
            // The index advances before reading, so the first pick after a shuffle is entry 1, and
            // entry 0 comes last in each cycle.
            ++poolPos;
            if ( poolPos >= pool.Count ) {
                poolPos = 0;
            }

            // Throws if every pickup lacked a model path and the pool is empty.
            return pool[ poolPos ];
        }

        /// <summary>
        /// Randomizes the order the pickups should spawn in.
        /// </summary>
        public void Shuffle()
        {
            Random_Shuffle.Shuffle< string >( pool );
            poolPos = 0;
        }
    }

    const int kMaxBoosts = 3;
    const int kMaxActivePickups = 3;
    const float kBoostDestroyLaneItemDistance = 200.0f;

    [SerializeField]
    float startBoostPickupTrim;

    [Header( "~ Boost ~" )]

    [SerializeField]
    private float boostStartBufferTime = 0.5f;

    public float approximateBoostFallTime = 1.5f;

    public float landingSiteDestroyRangeAhead = 5.0f;
    public float landingSiteDestroyRangeBehind = 5.0f;

    [Header( "~ Debug Internal ~" )]
    [SerializeField]
    private float _startDistanceUnscaled;
    [SerializeField]
    float boostLength; // unscaled length -  does not include intro animations
    [SerializeField]
    float boostLengthExtension; // extension on the boost length from landing precisely where the first rocket pickup was
    [SerializeField]
    float boostOutroLength; // length from boost end to where the boost ends from exploding through rocket
    [SerializeField]
    float skyCoinCoolDown;
    [SerializeField]
    PickupState pickupState;

    [SerializeField]
    int startBoostCount;
    private List<AssetToken> activePickups;
    private float activePickupDistance;

    /// <summary>
    /// The distance where the boost begins, varies based on where the current track is at when the boost is activated.
    /// Also includes boost intro animation time / distance.
    /// </summary>
    public float startDistanceUnscaled
    {
        get
        {
            return _startDistanceUnscaled;
        }
        private set
        {
            _startDistanceUnscaled = value;
        }
    }

    /// <summary>
    /// The distance where the boost ends, can be extended after the boost is reported as finished based on where boost ends precisely.
    /// </summary>
    public  float endDistanceUnscaled
    {
        get
        {
            return _startDistanceUnscaled + boostLength + boostLengthExtension;
        }
    }

    /// <summary>
    /// The base boost length + any form of extension. 
    /// </summary>
    public  float boostLengthExtended
    {
        get
        {
            return boostLength + boostLengthExtension;
        }
    }

    public  float boostLengthExtendedPickupTrim
    {
        get
        {
            return boostLengthExtended - (startBoostActive ? startBoostPickupTrim : 0.0f);
        }
    }

    /// <summary>
    /// Returns true if the description of the arrival after boost has already been decided.
    /// False if the boost should be checked when it reports as finished.
    /// This is usually an okay approximation as the boost length rarely extends much at all.
    /// </summary>
    public  bool  isBoostEndDecided
    {
        get
        {
            // A result that lands exactly on a node boundary gives an extension of zero, and that
            // reads as not yet decided.
            return boostLengthExtension != 0.0f;
        }
    }

    /// <summary>
    /// True while the particles for sky coins should be shown, false when they should be removed.
    /// </summary>
    public bool shouldShowSkyCoins
    {
        get
        {
            return skyCoinCoolDown > 0.0f;
        }
    }

    [Header( "~ Start Boost ~" )]
    [SerializeField]
    PickupPathPoolData[] boostPickups = new PickupPathPoolData[ kMaxBoosts ];
    PickupPathPool[] boostPickupPathPools;

    bool startBoostActive;

    /// <summary>
    /// Lane indices used for three and five lane tracks; the five lane set keeps pickups off the
    /// outer lanes.
    /// </summary>
    int[] pickupLaneIds_3Lanes = new int[] { 0, 1, 2 };
    int[] pickupLaneIds_5Lanes = new int[] { 1, 2, 3 };

    void InitPickupPathPool()
    {
        activePickups = new List<AssetToken>( kMaxActivePickups );

        boostPickupPathPools = new PickupPathPool[ boostPickups.Length ];
        for ( int i = 0; i < boostPickupPathPools.Length; ++i ) {
            boostPickupPathPools[ i ] = new PickupPathPool();

            boostPickupPathPools[ i ].SetPickups( boostPickups[ i ] );
        }

        pickupState = PickupState.Done;
    }

    void ShufflePickupPools()
    {
        for ( int i = 0; i < boostPickupPathPools.Length; ++i ) {
            boostPickupPathPools[ i ].Shuffle();
        }
    }

    /// <summary>
    /// Boost counts start at 1, so the first start boost uses pool 0; a count above the number of
    /// pools would index out of range.
    /// </summary>
    string GetNextPickupPath( int pBoostCount )
    {
        return boostPickupPathPools[ pBoostCount - 1 ].GetNextPickupPath();
    }

    /// <summary>
    /// Returns tokens from the end of the list, and -1 marks that no pickup distance is set.
    /// </summary>
    private void ReturnActivePickups()
    {
        while ( activePickups.Count > 0 ) {
            activePickups[ activePickups.Count - 1 ].Return();
            activePickups.RemoveAt( activePickups.Count - 1 );
        }

        activePickupDistance = -1;
    }

    void UpdatePickupState()
    {
        switch ( pickupState )
        {
            case PickupState.Done: return;
        }

        // Require boost has already been extended
        if ( !isBoostEndDecided ) return;

        TrackNode track;
        float percentage;

        EndlessTrackController endlessController = GameController.Instance.endlessController;
        bool trackResult = endlessController.FindDistanceInTrack( endDistanceUnscaled, out track, out percentage );

        switch ( pickupState )
        {
            case PickupState.PendingPlacement:
            {
                if ( !trackResult ) break;

                // Pickups are placed only on dynamic tracks; on other tracks the state stays
                // pending and is retried next frame.
                if ( track.isDynamicTrack ) {
                    DynamicTrack trackInstance = ( DynamicTrack )track.trackInstance;
                            for (var i = 0; i < kMaxBoosts; i++)
                            {
                                Vector3 trackPosition = Vector3.Lerp( trackInstance.inputConnections[ 0 ].transform.position, trackInstance.outputConnections[ 0 ].transform.position, percentage );

                    // Lanes are spaced one lane width apart: i values 0, 1 and 2 give offsets of
                    // -1, 0 and +1 lane widths, at sky coin height.
                    Vector3 pickupPosition = new Vector3( ( i - 1 ) * PlayerController.Instance.LaneWidth, PlayerController.Instance.m_SkyCoins_Height, 0.0f );

                    AssetToken token;
                    if ( endlessController._builder.layerAssetPools.TryTakeAsset( GetNextPickupPath( startBoostCount ), track.themeContext, out token ) ) {
                        // The lane offset is turned to the track's rotation and added to the track position at the boost end, so the pickups sit where the boost lands.
                        token.assetTransform.position = trackPosition + trackInstance.inputConnections[ 0 ].transform.rotation * pickupPosition;
                        token.assetTransform.rotation = trackInstance.inputConnections[ 0 ].transform.rotation;
                        token.assetTransform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
                        token.assetTransform.parent = this.m_Transform;

                        token.assetGameObject.SetActive( true );

                        activePickups.Add( token );
                    }
                                else
                                {
                    // Token failed to be retrieved
                }
                            }
                    // Switches to InTrack even if some tokens could not be taken.
                    SetPickupState(PickupState.InTrack);
                }
            } break;
            case PickupState.InTrack:
            {
                // Once the end distance is no longer found in the track, the pickups are returned.
                if ( !trackResult ) {
                    SetPickupState(PickupState.Done);
                }
            } break;
        }
    }

    void SetPickupState( PickupState pNewState )
    {
        // Leaving InTrack always returns the placed pickups, whatever the new state is.
        PickupState prevState = this.pickupState;
        switch ( prevState )
        {
            case PickupState.InTrack: {
                ReturnActivePickups();
            } break;
        }

        this.pickupState = pNewState;
    }

    public override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        PickupManager.Instance.AddPickupEventDelegate( ePickups.BoostStart, OnPickupStateChanged );
        PickupManager.Instance.AddPickupEventDelegate( ePickups.Rocket, OnPickupStateChanged );

        GameController.Instance.OnDidBeginState += OnGameStateBegan;

        InitPickupPathPool();
    }

    void Update()
    {
        if ( GameController.Instance.state != GameController.State.Endless ) {
            return;
        }

        if ( PlayerController.Instance.IsTutorialState ) {
            return;
        }

        bool rocket         = PickupManager.Instance.IsPickupEnabled( ePickups.Rocket );
        bool startBoost     = PickupManager.Instance.IsPickupEnabled( ePickups.BoostStart );

        startBoostActive = startBoost;

        if ( rocket || startBoost ) {

            // Try setting the boost end, may seem a bit awkward to do it here instead of where the pickups are grabbed
            // but this is stable without needing to subscribe to all track changes while the boost is active
            TryCalculateBoostEnd();

            // When boosting we want to destroy lane items within the boost range + boost landing until we are nearly there
            GameController.Instance.endlessController.DestroyLaneItems(
                boostLength + boostLengthExtension + boostOutroLength - kBoostDestroyLaneItemDistance,
                0.0f,
                startDistanceUnscaled - PlayerController.Instance.DistanceUnscaled + kBoostDestroyLaneItemDistance,
                DestroyViewsOperation.DestroyType.UnderBoost,
                TrackLayer.RangeType.Partial );

            float distToEnd = endDistanceUnscaled - PlayerController.Instance.DistanceUnscaled;
            // The landing site is cleared only in the last 120 unscaled meters before the decided
            // end.
            if ( isBoostEndDecided && distToEnd < 120.0f ) {
                GameController.Instance.endlessController.DestroyLaneItems(
                    landingSiteDestroyRangeAhead,
                    landingSiteDestroyRangeBehind,
                    distToEnd + boostOutroLength,
                    DestroyViewsOperation.DestroyType.BoostLandingPoint,
                    TrackLayer.RangeType.Partial );
            }
        }

        // Sky coins stay shown for 3 seconds after both boosts end, counting down to zero.
        if ( rocket || startBoost ) {
            skyCoinCoolDown = 3.0f;
        }
        else {
            skyCoinCoolDown -= Time.deltaTime;
            if ( skyCoinCoolDown < 0.0f ) {
                skyCoinCoolDown = 0.0f;
            }
        }

        UpdatePickupState();
    }

    void OnGameStateBegan( GameController.State pOldState, GameController.State pNewState )
    {
        // Leaving the endless state clears all boost data and reshuffles the pools.
        if ( pOldState == GameController.State.Endless ) {
            Reset();
        }
    }

    void OnPickupStateChanged( ePickups pPickup, bool pNewState )
    {
        if ( pNewState ) {
            AddBoost( pPickup );
        }
    }

    void Reset()
    {
        if ( this.pickupState != PickupState.Done ) {
            SetPickupState( PickupState.Done );
        }

        ShufflePickupPools();

        startDistanceUnscaled    = 0.0f;
        boostLength             = 0.0f;
        boostLengthExtension    = 0.0f;

        skyCoinCoolDown = 0.0f;

        startBoostCount = 0;
    }

    private void AddBoost(ePickups pPickup)
    {
        BrivaRo.PickupManager.FFActivePickup pickupHandler = PickupManager.Instance.GetActivePickupHandler(pPickup);
        float duration = PickupManager.Instance.GetUpgradedDuration(PickupManager.Instance.GetPickup(pPickup));

        // Each new boost clears the extension so the end is recomputed for the new length.
        boostLengthExtension = 0.0f;

        if ( pPickup == ePickups.BoostStart ) {
            ++startBoostCount;


            PlayerController.Instance.CalculateStartBoostDistances( duration, out boostLength );

            startDistanceUnscaled = PlayerController.Instance.DistanceUnscaled;

            SetPickupState( PickupState.PendingPlacement );
        }
        else {
            // The rocket path writes the backing field directly, because an out argument cannot
            // take a property.
            PlayerController.Instance.CalculateSkyCoinDistances( duration, boostStartBufferTime, out _startDistanceUnscaled, out boostLength );
        }

        TryCalculateBoostEnd();
    }

    bool TryCalculateBoostEnd()
    {
        if ( isBoostEndDecided ) {
            // Just return the result
            return true;
        }

        bool rocket = PickupManager.Instance.IsPickupEnabled( ePickups.Rocket );
        float boostBaseVelocity = rocket ? PlayerController.Instance.rocketBoostBaseVelocity : PlayerController.Instance.boostStartBaseVelocity;

        TrackNode node = GameController.Instance.endlessController.currentNode;
        float nodePercent = node.GetApproximateTravelInTrack( PlayerController.Instance.m_HugoTransform.position );
        // This is the player's distance minus the part of the current node already covered, giving
        // the distance where that node begins.
        float travelInNode = PlayerController.Instance.DistanceUnscaled - node.GetApproximateLengthFromTravelInTrack( nodePercent );

        // Estimate front wheels are roughly at the boost end
        boostOutroLength = approximateBoostFallTime * boostBaseVelocity;

        // Estimate that the bulk of this boost is within the current node, or just ahead of it
        bool foundEnd = false;
        TrackNode activeNode = node;
        float currentDistance = travelInNode;

        // Target includes the outro, so the extension measures from the estimated landing.
        float boostEnd = startDistanceUnscaled + boostLength + boostOutroLength;

        
        // Walks the node chain, adding each node's length until it reaches or passes the boost
        // end.
        while ( activeNode != null ) {
            currentDistance += activeNode.GetApproxLength();
            if ( currentDistance < boostEnd ) {
                // Get next node
                activeNode = activeNode.GetAnyChildNode();
            }
            else {
                foundEnd = true;
                break;
            }
        }

        // Search in track queue for this end range
        if ( !foundEnd ) {
            EndlessTrackController endlessController = GameController.Instance.endlessController;
            for ( int i = 0; i < endlessController.trackQueueCount; ++i ) {
                // A queued track with zero or negative length stops the search, so the end stays
                // undecided and is tried again next frame.
                if ( endlessController.GetTrackQueueItem( i ).approxLength <= 0.0f ) {
                    // If the track length is unknown, we must be at the end of what we can know about.
                    break;
                }

                currentDistance += endlessController.GetTrackQueueItem( i ).approxLength;
                if ( currentDistance >= boostEnd ) {
                    foundEnd = true;
                    break;
                }
            }
        }

        if ( foundEnd ) {
            // The extension is how far the first node boundary at or past the landing lies beyond
            // the landing; the pickup time grows by that amount over the base velocity. For
            // example, 30 meters at 60 per second adds 0.5 seconds.
            boostLengthExtension = currentDistance - boostEnd;

            // Estimate how long we'll be boosting before we'll land into the next part
            // Just use base velocity for now.
            float timeToTravel = boostLengthExtension / boostBaseVelocity;

            MoonBug.Log( string.Format( "[StartBoost] Extended to end of TrackNode: {0} by {1} unscaledMeters and {2} seconds of boost pickup", activeNode != null ? activeNode.name : "(Queued)", boostLengthExtension, timeToTravel ), Application.isEditor );

            BrivaRo.PickupManager.FFActivePickup pickupHandler;
            if ( rocket ) {
                pickupHandler = PickupManager.Instance.GetActivePickupHandler( ePickups.Rocket );
            }
            else {
                pickupHandler = PickupManager.Instance.GetActivePickupHandler( ePickups.BoostStart );
            }

            pickupHandler.AddTime( timeToTravel );
        }

        return foundEnd;
    }
}
