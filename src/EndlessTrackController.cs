/*
 * Builds an endless running track by keeping a queue of track items and handing them one at a time
 * to a TrackBuilder, which lays them out ahead of the player. The queue is filled from zone
 * dimensions (a set piece, main tracks and interleaved spacers), or from challenge or test lists.
 * Build must run first: it creates and initialises the builder that almost every other member
 * uses. Each frame, Update sets the player's target speed from a distance-based speed curve, makes
 * the node closest to the player current, and through SetCurrentNode and UpdateLayersAhead refills
 * an empty queue in automatic mode and appends dequeued items to the track end. The queue, the
 * zone index and the transition indices are shared state that Reset rewinds; the remaining methods
 * measure lengths along the node chain or draw the debug window and gizmos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.Random;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Owns the TrackBuilder child object that Build creates and DestroyAll destroys, and the cyclic
/// queue of TrackQueueItem entries waiting to become track nodes.
/// </summary>
public class EndlessTrackController : MonoBehaviour, ITrackController
{
    // ============================================================
    // enums
    // ============================================================
    public enum ThemeTransitionType
    {
        SameTheme,
        TransitionNextTheme,
        TransitionBoss
    }

    public enum TrackQueueState
    {
        AddAutomatically,
        Manual
    }

    public enum eThemeContextFlags
    {
        Normal = 1,
        Debug = 2,
        /// <summary>
        /// Combines both bits, so All has the value 3.
        /// </summary>
        All = Normal | Debug
    }

    public enum TestTrackRepeatMode
    {
        RepeatEach,
        RepeatListOrder
    }

    [Serializable]
    public class TestLaneItem
    {
        [ResourceMan.ResManAsset("Prefabs/Track Layers/LaneItems/", ".prefab")]
        public string laneItem;
    }

    /// <summary>
    /// Layout and toggle state for the debug window. A single static instance (debugProps) holds
    /// it, so every controller shares it.
    /// </summary>
    private class DebugWin
    {
        public Rect window;
        public bool expanded;
        public bool showQueue;
        public bool show;
    }

    /// <summary>
    /// Capacity of the track queue that InitialiseQueue creates. EnqueueTestTracks stops adding
    /// once the queue reaches this capacity.
    /// </summary>
    private const int kMaxScratchSize = 512;
    /// <summary>
    /// Size passed to the QueueConstructor that Awake creates.
    /// </summary>
    private const int kMaxQueueSize = 128;

    // ============================================================
    // public props
    // ============================================================
    [Header("~~ Setup ~~")]
    public SpeedTimeCurve timeSpeedCurve;
    public TrackBuilderData builderData;
    public List<ZoneDimensions> zoneDimensions;
    public float transitionMinDistance;
    public TransitionDimensions[] transitionDimensions;
    public EndlessTransitionCriteria[] transitionOrder;
    public EndlessTrackCriteriaData challengeCriteria;
    public EndlessTrackCriteriaData challengeCriteriaSpacers;
    public EndlessTrackCriteriaData challengeCriteriaStarter;
    public bool disableSpacers;
    public bool debugAutoGrowAssetPools;

    public int transitionCount
    {
        get => _transitionCount;
        private set => _transitionCount = value;
    }

    public QueueConstructor.LogReporting debugReportLevel
    {
        get => _debugReportLevel;
        // The level is pushed into the QueueConstructor only when one exists; before Awake only
        // the backing field changes.
        set
        {
            _debugReportLevel = value;
            if (queueConstructor != null)
            {
                queueConstructor.logReportingLevel = _debugReportLevel;
            }
        }
    }

    private static DebugWin debugProps = new DebugWin();

    // ============================================================
    // pub getters
    // ============================================================
    public int trackQueueCount => trackQueue.count;

    public TrackQueueItem GetTrackQueueItem(int pIndex)
    {
        return trackQueue[pIndex];
    }

    public TrackNode currentNode => _builder.currentNode;

    public TrackBuilder builder
    {
        get => _builder;
        private set => _builder = value;
    }

    /// <summary>
    /// Lazily creates a 128-bit generator when _rand is null. Awake assigns _rand first, so this
    /// path only runs if the field has been cleared.
    /// </summary>
    private IFFRandom rand
    {
        get
        {
            if (_rand == null)
            {
                // Each of the four seed words comes from Unity's global Random. A draw of 0 is
                // replaced by 1, so no seed word is ever zero. The int overload of Random.Range
                // excludes its upper bound, so int.MaxValue itself is never drawn.
                var rand = new FFRandom128();
                var s0 = Random.Range(int.MinValue, int.MaxValue);
                s0 = s0 == 0 ? 1 : s0;

                var s1 = Random.Range(int.MinValue, int.MaxValue);
                s1 = s1 == 0 ? 1 : s1;

                var s2 = Random.Range(int.MinValue, int.MaxValue);
                s2 = s2 == 0 ? 1 : s2;

                var s3 = Random.Range(int.MinValue, int.MaxValue);
                s3 = s3 == 0 ? 1 : s3;

                rand.ReSeed(new int[] { s0, s1, s2, s3 });
                _rand = rand;
            }

            return _rand;
        }
    }

    // ============================================================
    // public getters
    // ============================================================
    public float EvaluateSpeedAtDistance(float pDistance)
    {
        // Samples the distance-keyed curve that Build derives from timeSpeedCurve. Before Build
        // runs, this reads whatever curve is serialised in the field.
        var relevantCurve = distanceSpeedCurve;
        var currentSpeed = relevantCurve.Evaluate(pDistance);
        return currentSpeed;
    }

    public LayerCategory GetDefaultLaneItemsRequire()
    {
        // Returning 0 sets no flags, so ORing this into a requirement mask leaves that mask
        // unchanged.
        return 0;
    }

    public LayerCategory GetDefaultLaneItemsExclude()
    {
        // OR'd into the exclude mask of every zone, set-piece and spacer pass, so manually added
        // and tutorial lane items never come from automatic generation.
        return LayerCategory.ManuallyAdded | LayerCategory.Tutorial;
    }

    public TrackCategory GetEndlessTrackCatsExclude()
    {
        return TrackCategory.ManuallyAdded;
    }

    public ResourceMan.Context GetThemeByEnum(ThemeEnum pEnum)
    {
        return themeData.GetThemeContext(pEnum);
    }
    // ============================================================
    // mono callbacks
    // ============================================================
    private void Awake()
    {
        //initialise _rand to another rand so that TrackBuilder can init changed zones
        var rand = new FFRandom128();
        // Seeds all four words with the current wall-clock second, forcing 0 to 1, so _rand exists
        // before the builder initialises and draws from it.
        var s0 = System.DateTime.Now.Second == 0 ? 1 : System.DateTime.Now.Second;
        rand.ReSeed(new int[] { s0, s0, s0, s0 });
        _rand = rand;

        QueueConstructor.LogReporting initialReportLevel = 0;
        // The constructor starts at report level 0. A level set later through debugReportLevel is
        // forwarded to this instance.
        this.queueConstructor = new QueueConstructor(kMaxQueueSize, initialReportLevel);

        // Creates an empty queue, so that trackQueue is non-null before any Enqueue call.
        InitialiseQueue();
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    // ============================================================
    // methods
    // ============================================================

    private void ToggleDebugWindow()
    {
        debugProps.show = !debugProps.show;
    }

    /// <summary>
    /// Body of the draggable debug window. It reads PlayerController.Instance and
    /// GameController.Instance directly, so both must exist while the window is drawn.
    /// </summary>
    private void DrawWindow(int pWindowId)
    {
        GUILayout.Label("Zone: " + zoneDimIdx);

        GUILayout.Label("Distance: " + PlayerController.Instance.Distance.ToString("f1"));
        GUILayout.Label("DistanceUnscaled: " + PlayerController.Instance.DistanceUnscaled.ToString("f1"));

        GUILayout.Label("Base Speed: " + PlayerController.Instance.TargetVelocity.ToString("f1"));
        GUILayout.Label("Modified Speed: " + PlayerController.Instance.CurrentVelocity.ToString("f1"));

        if (currentNode != null)
        {
            // A positive error means the current node's stored speed is above the player's target
            // velocity.
            var lSpeedError = currentNode.speed - PlayerController.Instance.TargetVelocity;
            GUILayout.Label($"Current Node Speed: {currentNode.speed.ToString("f1")} Error:{lSpeedError.ToString("f1")}");
        }

        GUILayout.Space(5);

        GUILayout.BeginVertical("Box");
        {
            GUILayout.Label("DistanceInVegasDay: " + GameController.Instance.stats.vegasDayDistance.ToString("f1"));
            GUILayout.Label("NextTransition:" + PeekTransitionCriteria().name + " Distance:" + this.nextThemeTransitionDistance.ToString("f1"));

            if (GUILayout.Button("Reset Distance to VegasNight"))
            {
                // Writes the initial transition distance back into the game stats. This lets the
                // first transition be tested again without running the full distance.
                GameController.Instance.stats.vegasDayDistance = intialTransitionDistance;
            }
        }
        GUILayout.EndVertical();

        TrackNode beforeCurrentNode = null;
        TrackNode beforeBeforeCurrentNode = null;

        GUILayout.BeginVertical("Box");
        {
            if (currentNode)
            {
                GUILayout.Label("Current Node:");
                GUILayout.Label("Theme: " + currentNode.themeContext);
                GUILayoutDrawNodeDifficultyInfo(currentNode, debugProps.expanded);

                // The window shows at most three nodes: the current one, its parent and its
                // grandparent. Each box prints "None" when the chain is shorter.
                beforeCurrentNode = currentNode.parentNode;
            }
            else
            {
                GUILayout.Label("(None)");
            }
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical("Box");
        {
            if (beforeCurrentNode)
            {
                GUILayout.Label("Previous Node:");
                GUILayoutDrawNodeDifficultyInfo(beforeCurrentNode, debugProps.expanded);

                beforeBeforeCurrentNode = beforeCurrentNode.parentNode;
            }
            else
            {
                GUILayout.Label("None");
            }
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical("Box");
        {
            if (beforeBeforeCurrentNode)
            {
                GUILayout.Label("PrevPrev Node:");
                GUILayoutDrawNodeDifficultyInfo(beforeBeforeCurrentNode, debugProps.expanded);
            }
            else
            {
                GUILayout.Label("None");
            }
        }
        GUILayout.EndVertical();

        if (debugProps.showQueue)
        {
            GUILayout.Label("Ahead:");
            int count = 0;
            // Follows the first child of each node until the chain ends, numbering the nodes from
            // 0. The listing starts at the current node's first child.
            TrackNode node = currentNode.childNodes[0];
            while (node != null)
            {
                var lLayerMgr = node.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
                var lLayerName = string.Empty;
                if (lLayerMgr.layerMeta != null)
                {
                    lLayerName = ResourceMan.ResMan.PrettyAssetName(lLayerMgr.layerMeta.layerPath);
                }

                GUILayout.Label(string.Format("{0} {1}", count++, lLayerName));
                node = node.childNodes[0];
            }

            for (int i = 0; i < trackQueue.count; ++i)
            {
                // The counter carries on from the node walk, so queue items appear only while the
                // total is at most 5. For example, with 3 nodes ahead listed as 0 to 2, the queue
                // items numbered 3, 4 and 5 are shown and the loop stops at 6.
                if (count > 5) break;

                GUILayout.Label(string.Format("{0} {1}", count++, ResourceMan.ResMan.PrettyAssetName(trackQueue[i].laneitem)));
            }
        }

        if (GUILayout.Button("Toggle Queue"))
        {
            debugProps.showQueue = !debugProps.showQueue;
            // Setting the height to 1 lets the layout window shrink to fit its new content instead
            // of keeping its previous height.
            debugProps.window.height = 1;
        }

        if (GUILayout.Button("Toggle Expanded"))
        {
            debugProps.expanded = !debugProps.expanded;
            debugProps.window.height = 1;
        }

        GUILayout.Space(4);
        if (GUILayout.Button("Close"))
        {
            debugProps.show = false;
        }

        GUI.DragWindow();
    }

    private void GUILayoutDrawNodeDifficultyInfo(TrackNode node, bool expanded)
    {
        GUILayout.Label($"Track Speed: {node.speed.ToString("f1")} ");

        var lDifficultyLayerMgr = node.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
        if (lDifficultyLayerMgr.layerTrackCache != null)
        {
            GUILayout.Label("Categories: " + lDifficultyLayerMgr.layerTrackCache.sourceLayer.categoryFlags.ToString());
        }

        if (expanded)
        {
            GUILayout.Label("Track:      " + ResourceMan.ResMan.PrettyAssetName(node.parentPool.trackPrefabInfo.trackPrefabPath));
            GUILayout.Label("Theme:      " + node.themeContext);
        }

        if (expanded)
        {
            // Counts down over layer manager ids 2, 1 and 0. An id without a track cache prints
            // "None".
            for (int i = 3; --i >= 0;)
            {
                var lLayerMgr = node.GetLayerMgr((TrackNode.LayerMgrId)i);
                if (lLayerMgr.layerTrackCache != null)
                {
                    GUILayout.Label(PrettyLayerAndConfig(lLayerMgr));
                }
                else
                {
                    GUILayout.Label("None");
                }
            }
        }
        else
        {
            if (lDifficultyLayerMgr.layerTrackCache != null)
            {
                GUILayout.Label(PrettyLayerAndConfig(lDifficultyLayerMgr));
            }
            else
            {
                GUILayout.Label("None");
            }
        }
    }

    private string PrettyLayerAndConfig(TrackNodeLayerMgr pLayerMgr)
    {
        // Combines the readable source layer path with the name of the configuration selected by
        // layerConfigIdx on the layer prefab.
        return string.Format("{0} Config:{1}",
            ResourceMan.ResMan.PrettyAssetName(pLayerMgr.layerTrackCache.sourceLayerPath),
            pLayerMgr.layerMeta.layerPrefab.GetConfiguration(pLayerMgr.layerConfigIdx).name);
    }

    private void InitialiseQueue()
    {
        // Replaces the queue with a fresh one instead of clearing it; ClearQueue empties the
        // existing instance.
        trackQueue = new CyclicQueue<TrackQueueItem>(kMaxScratchSize);
    }

    public IEnumerator Build(
        ThemeData pThemeData,
        DecorationLevel pDecorationLevel,
        YieldTimer pTimer,
        Action<float> pOnProgress = null)
    {
        themeData = pThemeData;
        //create the distance based speed curve from the time based one
        distanceSpeedCurve = timeSpeedCurve.CreateSpeedDistanceCurve(100);

        // create track builder object
        _builder = new GameObject(name + " Builder").AddComponent<TrackBuilder>();
        // The builder is parented at the controller's local origin with no rotation, so track
        // positions follow this transform.
        _builder.transform.parent = transform;
        _builder.transform.localPosition = Vector3.zero;
        _builder.transform.localRotation = Quaternion.identity;

        // Range, oversampling and auto-grow settings are copied onto the builder before Initialise
        // runs. Later edits to these fields on the controller do not reach the builder.
        _builder.assetRangeAhead = assetRangeAhead;
        _builder.assetRangeBehind = assetRangeBehind;
        _builder.objectRangeAhead = objectRangeAhead;
        _builder.objectRangeBehind = objectRangeBehind;
        _builder.assetRequirementOversampling = assetRequirementOversampling;
        _builder.debugAutoGrowAssetPools = debugAutoGrowAssetPools;
        _builder.Initialise(builderData, new GameTrackServiceProvider(this), pDecorationLevel);

        // build all track layers, load more themes up front
        bool lValidateAssets = false;
        // Every unique theme context is passed to BuildAll so its pools are built up front, while
        // the Day context is the theme that building starts in.
        var loadThemes = themeData.GetUniqueContexts().ToArray();
        System.Collections.IEnumerator iter;

        iter = _builder.BuildAll(themeData.GetThemeContext(ThemeEnum.Day),
                                (ResourceMan.Context[])loadThemes,
                                assetPoolMultiplier,
                                objectPoolMultiplier,
                                new Vector3(0, 0, 20),
                                false,
                                lValidateAssets,
                                pTimer,
                                pOnProgress);

        // Forwards each step of the builder's coroutine to the caller. After every resume it tells
        // the timer, so the timer can measure the next time slice.
        while(iter.MoveNext())
        {
            yield return iter.Current;
            pTimer.ResumedFromYield();
        }
    }

    /// <summary>
    /// Updates pools for new theme's contextual layers
    /// </summary>
    public IEnumerator UpdatePoolsForThemes(YieldTimer pTimer, Action<float> pOnProgress = null)
    {
        var loadThemes = themeData.GetUniqueContexts().ToArray();

        IEnumerator lIter = _builder.UpdateAssetPoolsForThemes(loadThemes, true, true, assetPoolMultiplier, objectPoolMultiplier, pTimer, pOnProgress);
        // Runs the builder's iterator to the end but discards its yielded values. It yields a
        // frame only when the timer reports that its time slice is used up.
        while (lIter.MoveNext())
        {
            if (pTimer.ShouldYield())
            {
                yield return null;
                pTimer.ResumedFromYield();
            }
        }

        // Forces a collection after the pools are rebuilt, since replacing pools can leave large
        // amounts of garbage.
        GC.Collect();
        yield break;
    }

    public void CullAllActiveTracks()
    {
        _builder.CullActiveTracks();
    }

    public void DestroyAll()
    {
        // detroy the track builder
        if (_builder)
        {
            // The builder releases its tracks first, then its game object is destroyed immediately
            // and the reference is cleared. This makes later checks such as Update's _builder ==
            // null see it as gone.
            _builder.DestroyAll();
            DestroyImmediate(_builder.gameObject);
            _builder = null;
        }

        DestroyQueue();
    }

    public void DestroyQueue()
    {
        // Swaps in a new empty queue with capacity kMaxScratchSize.
        InitialiseQueue();
    }

    public void Reset()
    {
        MoonBug.Log("[Endless] Reset");

        // Returns to automatic queue filling, so the next UpdateLayersAhead regenerates zone
        // content from the first zone.
        trackQueueState = TrackQueueState.AddAutomatically;
        CullAllActiveTracks();
        InitialiseQueue();

        // Zone 0 is the next one DequeueZoneDimension returns; -1 means no previous zone, which
        // makes PeekPreviousZoneDimension return null.
        zoneDimIdx = 0;
        zoneDimIdxPrev = -1;

        // The transition indices restart at the first entry and the transition count restarts at
        // 0. Before the first Reset the fields hold -1.
        _transitionCriteriaIdx = 0;
        _transitionDimIdx = 0;
        transitionCount = 0;
    }

    /// <summary>
    /// Sums the approximate lengths of the items still waiting in the queue; an empty queue gives
    /// 0.
    /// </summary>
    public float FindLengthInQueue()
    {
        float lLengthToAdd = 0;
        for (int i = 0; i < trackQueue.count; i++)
        {
            lLengthToAdd += trackQueue[i].approxLength;
        }

        return lLengthToAdd;
    }

    public float FindLengthInActiveTracks()
    {
        float lLengthToAdd = 0;
        // Sums the approximate lengths of every node the builder currently holds as active.
        for (int i = 0; i < _builder.activeTracks.Count; ++i)
        {
            lLengthToAdd += _builder.activeTracks[i].GetApproxLength();
        }

        return lLengthToAdd;
    }

    public float FindLengthFromHugoToStartOfActiveTracks()
    {
        // The travel value is a 0 to 1 fraction of the current node. For example, a 40-unit node
        // at 0.25 contributes 10, and the full length of every ancestor is added to that.
        float lApproxCurrentNodeTravel = currentNode.GetApproximateTravelInTrack(PlayerController.Instance.GetHugoCollisionFront());

        float lLengthToAdd = currentNode.GetApproxLength() * lApproxCurrentNodeTravel;

        for (var n = currentNode.parentNode; n != null; n = n.parentNode)
        {
            lLengthToAdd += n.GetApproxLength();
        }

        return lLengthToAdd;
    }

    public float FindLengthFromHugoToEndOfActiveTracks()
    {
        float lApproxCurrentNodeTravel = currentNode.GetApproximateTravelInTrack(PlayerController.Instance.GetHugoCollisionFront());

        // Adds the untravelled part of the current node and then every descendant along
        // GetAnyChildNode. For example, a 40-unit node at 0.25 travel with two 30-unit children
        // gives 30 + 60 = 90.
        float lLengthToAdd = currentNode.GetApproxLength() * (1.0f - lApproxCurrentNodeTravel);

        for (TrackNode lChildNode = currentNode.GetAnyChildNode(); lChildNode != null; lChildNode = lChildNode.GetAnyChildNode())
        {
            lLengthToAdd += lChildNode.GetApproxLength();
        }

        return lLengthToAdd;
    }

    public bool FindDistanceInTrack(float pDistanceUnscaled, out TrackNode pTrackNode, out float pTravelInTrack)
    {
        // Converts an absolute unscaled distance into a node and a 0 to 1 travel fraction. It
        // measures the gap from the player's unscaled distance and walks forward through children
        // or back through parents. It returns false when the chain runs out first.
        var lApproxCurrentNodeTravel = currentNode.GetApproximateTravelInTrack(PlayerController.Instance.GetHugoCollisionFront());
        var lDelta = pDistanceUnscaled - PlayerController.Instance.DistanceUnscaled;
        TrackNode lNextChild = currentNode;

        if ( lDelta > 0)
        {
            // Forward trace: a 50-unit current node at 0.4 travel leaves 30 units. A delta of 40
            // is more than 30, so 10 carries into a 20-unit child, giving 10/20 = 0.5. A delta of
            // 20 stays in the current node, giving 20/50 + 0.4 = 0.8.
            var lRemainingCurrentNode = (1.0f - lApproxCurrentNodeTravel) * lNextChild.GetApproxLength();

            while ( lDelta > lRemainingCurrentNode)
            {
                lDelta -= lRemainingCurrentNode;

                lNextChild = lNextChild.GetAnyChildNode();
                if ( lNextChild != null)
                {
                    lRemainingCurrentNode = lNextChild.GetApproxLength();

                }
                else
                {
                    pTrackNode = null;
                    pTravelInTrack = 0.0f;
                    return false;
                }
            }

            pTrackNode = lNextChild;
            // Only the current node adds the player's existing travel. A later child is entered at
            // its start, so there the fraction is only the carried delta over its length.
            pTravelInTrack = lDelta / lNextChild.GetApproxLength() + (lNextChild == currentNode ? lApproxCurrentNodeTravel : 0.0f);
            return true;
        }

        // For a distance at or behind the player, this walks back through parent nodes and returns
        // the fraction of the way into the node. It returns false when the parent chain ends.
        var lTravelledCurrentNode = lApproxCurrentNodeTravel * lNextChild.GetApproxLength();

        // Backward trace: a 50-unit current node at 0.4 travel has 20 units behind the player. A
        // delta of -30 passes that, leaving -10 in a 40-unit parent, so the travel is (40 - 10)/40
        // = 0.75. A delta of -10 stays in the current node: (20 - 10)/50 = 0.2.
        while ( -lDelta > lTravelledCurrentNode)
        {
            lDelta += lTravelledCurrentNode;
            lNextChild = lNextChild.parentNode;
            if (lNextChild != null)
            {
                lTravelledCurrentNode = lNextChild.GetApproxLength();
            }
            else
            {
                pTrackNode = null;
                pTravelInTrack = 0.0f;
                return false;
            }
        }

        pTrackNode = lNextChild;
        pTravelInTrack = (lTravelledCurrentNode + lDelta) / lNextChild.GetApproxLength();
        return true;

    }

    public void DestroyLaneItems(float pRangeAhead, float pRangeBehind, float pOffsetFromHugo, DestroyViewsOperation.DestroyType pDestroyType, TrackLayer.RangeType pRangeType)
    {
        // The range is centred on the player's position within the current node, shifted by
        // pOffsetFromHugo. Only lane-item layers are affected.
        var lApproxCurrentNodeTravel = currentNode.GetApproximateTravelInTrack(PlayerController.Instance.GetHugoCollisionFront());
        var lBasePositionOffset = currentNode.GetApproximateLengthFromTravelInTrack(lApproxCurrentNodeTravel) + pOffsetFromHugo;

        currentNode.OperateOnViewsInRangeFromTreeRoot(lBasePositionOffset, pRangeAhead, pRangeBehind, pRangeType, TrackNode.LayerMgrFlags.LaneItem, new DestroyViewsOperation(pDestroyType));
    }

    public void SetQueueThemeContext(ResourceMan.Context pContext)
    {
        _queueThemeContext = pContext;
    }

    public void SetCurrentNode(TrackNode pNode)
    {
        // The builder keeps trackNodesBehind nodes behind the new current node. UpdateLayersAhead
        // then tops up the nodes ahead to trackNodesAhead. Its count of tracks queued is collected
        // here and then discarded.
        _builder.SetCurrentNode(pNode, trackNodesBehind);

        int lNextNodes = 0;
        UpdateLayersAhead(ref lNextNodes, trackNodesAhead);
    }

    public void ResetLaneItems()
    {
        // Returns every lane-item view object of every active node to its pool. The nodes and
        // their other layers stay in place.
        for (int lIdx = 0; lIdx < _builder.activeTracks.Count; lIdx++)
        {
            var lNode = _builder.activeTracks[lIdx];
            var lLayerMgr = lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
            lLayerMgr.ReturnAllViewObjects();
        }
    }

    public void SetActiveTracksVisible(bool lVisible)
    {
        int lActiveTracksCount = _builder.activeTracks.Count;
        for (int i = 0; i < lActiveTracksCount; ++i)
        {
            _builder.activeTracks[i].SetLayerVisible(TrackNode.LayerMgrId.LaneItem, lVisible);
        }
    }

    public void SetTrackObjectToInactive(string lTag, GameObject lGo)
    {
        // Searches the hit object and its parents for a track view. An object without one only
        // logs an error, which is shown in the editor.
        var lLaneObject = lGo.GetInterfaceInParent<ITrackObjectTrackView>();

        if (lLaneObject != null)
        {
            if (lLaneObject is IInvincibleHitReceiver)
            {
                ((IInvincibleHitReceiver)lLaneObject).OnInvincibleHit();
            }

            // A lane object with a non-empty contiguous group has its whole group destroyed
            // through the lane-item layer manager of its node. This happens whether or not it also
            // received the invincible-hit call.
            if (!string.IsNullOrEmpty(lLaneObject.iData.contiguousGroup))
            {
                ((GameTrackNodeLayerMgr)lLaneObject.parentTrack.parentNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem)).DestroyContiguousGroup(lLaneObject);
            }
        }
        else
        {
            MoonBug.LogError("Trying to break object with invincibility, but there is no ITrackObjectTrackView interface", Application.isEditor);
        }

    }

    public TrackNode GetNextTrackNode()
    {
        if (currentNode)
        {
            // Returns the first child of the current node, or null when there is no current node.
            return currentNode.childNodes[0];
        }

        return null;
    }

    public TrackNode GetFirstActiveTrackNode()
    {
        // Each link is checked, so this returns null before Build or after DestroyAll instead of
        // throwing.
        if (_builder != null && _builder.activeTracks != null && _builder.activeTracks.Count > 0)
        {
            return _builder.activeTracks[0];
        }

        return null;
    }

    /// <summary>
    /// Adds nodes until the builder has pAhead nodes with layers beyond the current one, and
    /// returns the last node added. It returns null if nothing was added. Passing -1 uses
    /// trackNodesAhead.
    /// </summary>
    public TrackNode UpdateLayersAhead(ref int pTracksAddedToQueue, int pAhead = -1)
    {
        TrackNode lFrontTrack = null;

        if (pAhead == -1)
        {
            pAhead = trackNodesAhead;
        }

        // The count of nodes to add is pAhead + 1 minus the nodes the builder already has. For
        // example, with pAhead 2 and 1 node reported, two nodes are added.
        for (int lNumNode = pAhead + 1 - _builder.FindNodeLayersAhead(); lNumNode > 0; lNumNode--)
        {
            // If we have no queue and we're running automatically, stuff it
            if (trackQueueState == TrackQueueState.AddAutomatically && trackQueue.count == 0)
            {
                // Consumes the next zone dimension, even though the distance computed below is not
                // passed to the enqueue call.
                var lDim = DequeueZoneDimension();

                float lZoneStartDistanceUnscaled = FindLengthFromHugoToEndOfActiveTracks(); // back off the length of all active tracks, which is the distance from Hugo to the end of the active tracks
                lZoneStartDistanceUnscaled += FindLengthInQueue(); // add on the length of all tracks already in the queue, which tells us how much will be generated before the new zone content is added
                lZoneStartDistanceUnscaled += PlayerController.Instance.Distance; // add on the distance to Hugo in the generated space, which give us a gross error of how far ahead we are

                EnqueueZoneTracks(ref pTracksAddedToQueue, lDim);
            }

            // In Manual mode, or when generation produced nothing, the queue stays empty and no
            // more nodes are added this call.
            if (trackQueue.count == 0)
            {
                break;
            }

            float lApproxCurrentPositionInNode;
            if (currentNode)
            {
                float lApproxCurrentNodeTravel = currentNode.GetApproximateTravelInTrack(PlayerController.Instance.GetHugoCollisionFront());
                lApproxCurrentPositionInNode = currentNode.GetApproximateLengthFromTravelInTrack(lApproxCurrentNodeTravel);
            }
            else
            {
                lApproxCurrentPositionInNode = 0;
            }

            // Subtracting the player's position inside the current node gives the unscaled
            // distance at that node's start. Adding the current node and every child below gives
            // the distance where the new track will begin.
            float lCurrentTrackDistance = PlayerController.Instance.DistanceUnscaled - lApproxCurrentPositionInNode;

            // Walk back through all active tracks, which offsets us to distance in the next track, unscaled
            for (TrackNode lNode = currentNode; lNode != null; lNode = lNode.GetAnyChildNode())
            {
                lCurrentTrackDistance += lNode.GetApproxLength();
            }

            // The distance is used to fill in the item's speed when its speed is still unset (-1).
            TrackQueueItem lTrackQueueItem = DequeueTrackQueueItem(lCurrentTrackDistance);

            // Attach the chunk to the end of a longhand, creating it as necessary
            lFrontTrack = _builder.AddTrack(lTrackQueueItem, 0);
        }

        return lFrontTrack;
    }

    private void Update()
    {
        // Nothing runs until Build has produced active tracks and a player exists.
        if (_builder == null || _builder.activeTracks.Count == 0)
        {
            return;
        }

        if (PlayerController.Instance == null)
        {
            return;
        }

        // The target speed is read from the distance-keyed curve using the player's scaled
        // Distance.
        PlayerController.Instance.TargetVelocity = EvaluateSpeedAtDistance(PlayerController.Instance.Distance);

        TrackNode lClosestNode;
        float lTravelInTrack;
        // Only the player's z coordinate is used to find the closest node and the travel within
        // it.
        _builder.FindClosestNodeFast(PlayerController.Instance.GetHugoCollisionFront().z, out lClosestNode, out lTravelInTrack);

        if (lClosestNode != currentNode)
        {
            SetCurrentNode(lClosestNode);
        }

        // The travel fraction becomes a length inside the current node. The node tree then
        // activates objects and assets within the object and asset ranges around that point, for
        // the enabled layers only.
        float lPositionInNode = currentNode.GetApproximateLengthFromTravelInTrack(lTravelInTrack);
        currentNode.UpdateNodeTree(lPositionInNode, objectRangeAhead, objectRangeBehind, assetRangeAhead, assetRangeBehind, TrackLayer.RangeType.Partial, layersEnabled);
    }

    // ============================================================
    // data
    // ============================================================

    [Header("~~ Debug Internal ~~")]
    [SerializeField]
    private float nextThemeTransitionDistance;
    [SerializeField]
    private AnimationCurve distanceSpeedCurve;

    // ============================================================
    // Start
    // ============================================================

    public const float kZoneMinimumPercent = 0.1f;

    /// <summary>
    /// Also the value the debug window's reset button writes back into the game stats.
    /// </summary>
    public float intialTransitionDistance = 2000;
    public bool disableZoneTransitions = true;

    [Header("Asset Requirements")]
    [Tooltip("How far ahead of the player should assets used by TrackViews be drawn")]
    public float assetRangeAhead = 120;
    public float assetRangeBehind = 20;
    [Tooltip("How far ahead of the player should TrackView objects be active")]
    public float objectRangeAhead = 180;
    public float objectRangeBehind = 30;

    [Header("Asset Requirements Tuning")]
    public float assetPoolMultiplier = 3.5f;
    public float objectPoolMultiplier = 2.0f;

    [Tooltip("Bigger numbers mean more accurate asset pool sizes, less memory usage, and faster pool creation. But bigger numbers mean taking longer to calculate pool sizes.")]
    public float assetRequirementOversampling = 2.0f;

    [Header("Track Nodes")]
    [Tooltip("How many TrackNodes ahead of the current node should be maintained")]
    public int trackNodesBehind = 1;
    [Tooltip("How many TrackNodes behind the current node should be maintained")]
    public int trackNodesAhead = 2;

    [SerializeField]
    private ResourceMan.Context _queueThemeContext;

    [SerializeField]
    private ThemeData themeData;

    /// <summary>
    /// Index of the next zone DequeueZoneDimension returns. It stays -1 until Reset sets it to 0.
    /// </summary>
    [SerializeField]
    private int zoneDimIdx = -1;

    [SerializeField]
    private int zoneDimIdxPrev = -1;

    [SerializeField]
    public float altThemeDistanceLast;

    private QueueConstructor.LogReporting _debugReportLevel;

    /// <summary>
    /// Holds the items waiting to become nodes, front first. Its capacity is fixed when
    /// InitialiseQueue creates it.
    /// </summary>
    [SerializeField]
    public CyclicQueue<TrackQueueItem> trackQueue;

    private QueueConstructor queueConstructor;

    [SerializeField]
    public TrackBuilder _builder;

    private IFFRandom _rand;

    [SerializeField]
    private TrackQueueState trackQueueState = TrackQueueState.AddAutomatically;

    [SerializeField]
    private int _transitionDimIdx = -1;

    [SerializeField]
    private int _transitionCriteriaIdx = -1;

    /// <summary>
    /// The transition fields hold -1 until Reset zeroes them.
    /// </summary>
    [SerializeField]
    private int _transitionCount = -1;

    public bool ignoreRepeatingZoneLayers = false;

    /// <summary>
    /// Mask passed to UpdateNodeTree every frame. It defaults to every layer manager.
    /// </summary>
    [SerializeField, EnumFlags(typeof(TrackNode.LayerMgrFlags))]
    private TrackNode.LayerMgrFlags layersEnabled = TrackNode.LayerMgrFlags.All;

    public class TrackPositionJSON
    {
        public string layer;
        public string config;
        public string track;
        public string lane;
        public float laneTf;
        public Vector3 laneOffset;

        /// <summary>
        /// Appends the six position fields under fixed keys, in the order layer, config, track,
        /// lane, laneTf, laneOffset.
        /// </summary>
        public static void CreateJSON(JSONBuilder pBuilder, string pLayer, string pConfig, string pTrack, string pLane,
                                            float pLaneTf, Vector3 pLaneOffset)
        {
            pBuilder.AppendValue("layer", pLayer);
            pBuilder.AppendValue("config", pConfig);
            pBuilder.AppendValue("track", pTrack);
            pBuilder.AppendValue("lane", pLane);
            pBuilder.AppendValue("laneTf", pLaneTf);
            pBuilder.AppendValue("laneOffset", pLaneOffset);
        }

        public void CreateJSON(JSONBuilder pBuilder)
        {
            CreateJSON(pBuilder, layer, config, track, lane, laneTf, laneOffset);
        }
    }

    // ============================================================
    // OnDrawGizmos
    // ============================================================

    public void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    // ============================================================
    // OnDrawGizmos
    // ============================================================

    public void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    // ============================================================
    // DrawGizmos
    // ============================================================

    private void DrawGizmos(bool pSelected)
    {
        // Finds the closest point on the current track's alignment to the player's front, walks
        // the spline back by assetRangeBehind, and draws a translucent red box there, oriented
        // along the spline.
        if (PlayerController.Instance != null && currentNode != null)
        {
            var lClosestResult = currentNode.trackInstance.FindClosestPointOnAlignment(PlayerController.Instance.GetHugoCollisionFront());
            var lSpline = lClosestResult.spline;
            float lRangeAheadDistance = lSpline.TFToDistance(lClosestResult.tf);

            TrackSplineWalker.WalkSpline(lSpline, lRangeAheadDistance,
                                            -assetRangeBehind, out lSpline, out lRangeAheadDistance);
            // WalkSpline can hand back a different spline if the walk crosses a spline boundary,
            // so the TF is computed on the returned spline.
            float lRangeAheadTF = lSpline.DistanceToTF(lRangeAheadDistance);

            Vector3 lPosition = lSpline.InterpolateFast(lRangeAheadTF);
            Quaternion lRotation = lSpline.GetOrientationFast(lRangeAheadTF);
            Gizmos.matrix = Matrix4x4.TRS(lPosition, lRotation, Vector3.one);

            Gizmos.color = new Color(1, 0, 0, .25f);
            Gizmos.DrawCube(new Vector3(0f, 0, 0f), new Vector3(10, 5f, kZoneMinimumPercent));
        }
    }

    /// <summary>
    /// Advances the transition sequence pFirstTransitionIndex times before queuing, so the run can
    /// start partway through transitionOrder. Each advance also bumps transitionCount.
    /// </summary>
    public float EnqueueStartTrack( ref int pTracksAdded, float pFirstThemeTransitionDistance, int pFirstTransitionIndex = 0 )
    {
        int lPasses = pFirstTransitionIndex;

        while (lPasses-- > 0)
        {
            DequeueTransition(pFirstThemeTransitionDistance);
        }

        // Set after the advance loop, so this value replaces the ones DequeueTransition wrote.
        nextThemeTransitionDistance = pFirstThemeTransitionDistance;

        // Queues exactly one Start-category track with base meshes only and no lane items, and
        // reports any QueueConstructor error. It returns the length added.
        return queueConstructor.EnqueueTracks(ref trackQueue, ref pTracksAdded, rand, _builder,
                                                _queueThemeContext, -1,
                                                1,
                                                TrackCategory.Start, 0,
                                                QueueConstructor.LayerType.BaseMeshes,
                                                0, 0, 0, 0, 0, 0, 0, 0,
                                                null, null, null, null,
                                                QueueConstructor.ErrorReport.Any);
    }

    public void SetTrackQueueState(TrackQueueState pNewState)
    {
        trackQueueState = pNewState;
    }

    /// <summary>
    /// Shuffles layer configurations with pRand, queues a start track, then the challenge sequence,
    /// and switches to Manual so UpdateLayersAhead stops generating zone content once the queue is
    /// used up.
    /// </summary>
    public void BeginChallenge(IFFRandom pRand, int pSeed, float pSpeed)
    {
        // ChallengeAck: This reseed protects Challenge Use Case:

        // if we're in a Level_54, Challenge_54 selected, the player runs into a Challenge factory, and initiates regenerate, prior to or post Finished
        // the Track Layers must be explicitly deterministically shuffled here so that Track Layers [7,12] are present in the same order as they were at Finished

        UnityEngine.Random.seed = pSeed;

        //deterministically shuffle themed layer matrices
        var lMatrices = builder.themedLayerMatrices.GetAllLayerMatrices();

        // Every layer meta of every themed layer matrix is reshuffled from pRand. The same
        // generator state therefore gives the same config order.
        foreach ( TrackLayerMatrix lM in lMatrices )
        {
            foreach ( TrackLayerMeta lMeta in lM.layerMetas )
            {
                lMeta.ShuffleConfigsDeterministic( pRand );
            }
        }

        // The start track is queued with a transition distance of float.MaxValue, so no real
        // distance ever reaches it.
        int lTracksAdded = 0;


        // Add Start Track
        EnqueueStartTrack(ref lTracksAdded, float.MaxValue);


        // Add Challenge Tracks
        EnqueueChallengeTracks(ref lTracksAdded, pRand, challengeCriteria, challengeCriteriaSpacers, challengeCriteriaStarter, pSpeed);

        // Disable New Endless Track Generation
        trackQueueState = TrackQueueState.Manual;
    }

    //returns described by QueueConstructor
    public float EnqueueChallengeTracks( ref int pTracksAdded,
                                         IFFRandom pRand,
                                         EndlessTrackCriteriaData pChallengeCriteria,
                                         EndlessTrackCriteriaData pChallengeSpacerCriteria,
                                         EndlessTrackCriteriaData pChallengeStarterCriteria,
                                         float pSpeed)
    {
        // Counts only this call's tracks, so the speed loop below can find them at the back of the
        // queue.
        int lTracksAdded = 0;

        float lChallengeLength = 0;

        // Challenge Track
        lChallengeLength += EnqueueTrack( ref lTracksAdded,
                                          _queueThemeContext,
                                          pChallengeStarterCriteria,
                                          -1,
                                          1,
                                          null,
                                          pRand);

        lChallengeLength += EnqueueTrack(ref lTracksAdded,
                                          _queueThemeContext,
                                          pChallengeCriteria,
                                          -1,
                                          59,
                                          null,
                                          pRand);

        lChallengeLength += EnqueueTrack(ref lTracksAdded,
                                          _queueThemeContext,
                                          pChallengeSpacerCriteria,
                                          -1,
                                          60,
                                          null,
                                          pRand);

        // With a start track at index 0, one starter, 59 challenge and 60 spacer tracks occupy
        // indices 1, 2 to 60 and 61 to 120, as long as each pass reaches its target count. The
        // loop moves index 61 + i to 2i, from 62 to 2 up to 120 to 118. These absolute indices
        // depend on that layout.
        pTracksAdded += lTracksAdded;

        // ChallengeAck: This will Interleave Challenge/Spacer Tracks and Make Sure c7-12 Are present at all times
        for (int i = 1; i < 60; ++i)
        {
            trackQueue.Move(61 + i, i * 2);
        }

        // Fixes the speed on every track added here. DequeueTrackQueueItem then keeps it instead
        // of sampling the speed curve.
        for ( int i = trackQueue.count-lTracksAdded; i < trackQueue.count; ++i )
        {
            trackQueue[i].speed = pSpeed;
        }

        return lChallengeLength;
    }


    /// <summary>
    /// Queues the sections of a test list in order and returns the total length added. Both repeat
    /// counts are inclusive: a repeatListCount of 0 adds the list once, and 2 adds it three times.
    /// </summary>
    public float EnqueueTestTracks(ref int pTracksAdded, TrackSectionListData pSectionListData)
    {
        float lLengthAdded = 0;

        // Repeat the whole list
        for ( int lListPassIdx = 0; lListPassIdx <= pSectionListData.repeatListCount; lListPassIdx++ )
        {
            // Add all sections
            for ( int lSectionIndex = 0; lSectionIndex < pSectionListData.sections.Length; lSectionIndex++ )
            {
                TrackSectionData lSection = pSectionListData.sections[lSectionIndex];

                if ( lSection.ignore ) continue;

                // Repeat each section
                for ( int lSectionOrderIdx = 0; lSectionOrderIdx <= lSection.repeatLaneItems; lSectionOrderIdx++ )
                {
                    // Add all variations for a section (individual variations will each be shuffled)
                    for ( int lVariationIndex = 0; lVariationIndex < lSection.laneItems.Length; lVariationIndex++ )
                    {
                        // Stops early, with an error, once the queue is at capacity. The length
                        // returned then covers only what was added.
                        if ( trackQueue.count == trackQueue.capacity )
                        {
                            Debug.LogError( "[TrackBuilder] Queue Full - not all Test Sections could be added. Try reducing any repeating sections." );
                            return lLengthAdded;
                        }

                        // Each variation is queued with a target length of 1 and with its
                        // lane-item path as the path filter, so that lane item is the one chosen.
                        lLengthAdded += EnqueueTrack(ref pTracksAdded, _queueThemeContext, 1f, -1, 0f, 1f, lSection.laneItemCriteria.trackCatsRequire, lSection.laneItemCriteria.trackCatsExclude,
                                                     QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes, 0, 0, 0, 0, 0, 0, lSection.laneItems[lVariationIndex]);
                    }
                }
            }
        }

        return lLengthAdded;
    }

    //small wrapper for full zones
    public float EnqueueZoneTracks( ref int pTracksAdded )
    {
        float lLengthAdded = 0;

        //fetch the zone
        ZoneDimensions dim;
        // Reads the current zone without advancing. The dequeue after the enqueue then moves
        // zoneDimIdx on.
        dim = PeekZoneDimension();

        if (dim == null)
        {
            MoonBug.LogError("[DAYB-1859] Did not expect PeekZoneDimension() to return null!", Application.isEditor);
        }

        lLengthAdded += EnqueueZoneTracks( ref pTracksAdded, dim );
        DequeueZoneDimension(); //consume
        return lLengthAdded;
    }


    // called from EnqueueZoneTracks and UpdateLayersAhead
    public float EnqueueZoneTracks( ref int pTracksAdded, ZoneDimensions pDim, float pTargetLengthOverride = -1f,
                                    bool pAddSetpiece = true, LayerCategory pLaneItemExclude = LayerCategory.None,
                                    bool pDecrementZoneCount = true)
    {
        float lLengthAdded = 0;

        // Every index and the final count below are measured from this starting count. That keeps
        // the reordering inside this call's items.
        int lTrackQueueCountBefore = trackQueue.count;

        if (pDim == null)
        {
            MoonBug.LogError("[DAYB-1859] Did not expect pDim to be null in EnqueueZoneTracks", Application.isEditor);
        }

        // A pTargetLengthOverride of -1 means the zone's own approxZoneLength is used.
        float lTargetLength = pTargetLengthOverride == -1 ? pDim.approxZoneLength : pTargetLengthOverride;
        float lBudgetToConsume = lTargetLength;

        int lSetPieceTracksAdded = 0;

        int lExtraTrackAuthorFirstGen = -1;

        if ( pAddSetpiece )
        {
            // Queues one Random-category track whose lane items must be a set piece. It uses the
            // zone's exclusions plus the defaults and the caller's exclusions.
            float lSetPieceLength = queueConstructor.EnqueueTracks(ref trackQueue, ref lSetPieceTracksAdded, rand, _builder,
                _queueThemeContext, -1, 1,
                TrackCategory.Random, 0,
                QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes,
                GetDefaultLaneItemsRequire() | LayerCategory.SetPiece,
                pDim.laneItemsExclude | GetDefaultLaneItemsExclude() | pLaneItemExclude,
                0, 0, 0, 0, 0, 0,
                null, null, null, null, 0);

            lBudgetToConsume -= lSetPieceLength;
            
            lLengthAdded += lSetPieceLength;

            // Remembers where the set piece landed, the last queue slot, so it can be moved into
            // the middle of the zone later.
            lExtraTrackAuthorFirstGen = trackQueue.count-1;

        }

        float lPassBudget = lBudgetToConsume;
        // When the set piece used up the whole budget, the main pass still gets a positive target
        // length of 1 instead of zero or less.
        if ( lPassBudget <= 0 )
        {
            lPassBudget = 1f;
        }

        LayerCategory lLaneItemRequirements = pDim.laneItemsRequire | GetDefaultLaneItemsRequire();

        int lZoneTracksAdded = 0;

        // Main zone pass: fills the remaining budget with Random-category tracks, excluding
        // spacers and repeating zone layers. When ignoreRepeatingZoneLayers is set, only missing
        // tracks or layers are reported as errors.
        float lGenPassLength = queueConstructor.EnqueueTracks(ref trackQueue, ref lZoneTracksAdded, rand, _builder,
                                                                _queueThemeContext, lPassBudget, -1,
                                                                TrackCategory.Random, GetEndlessTrackCatsExclude(), 
                                                                QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes,
                                                                lLaneItemRequirements,
                                                                pDim.laneItemsExclude | GetDefaultLaneItemsExclude() | LayerCategory.TrackSpacer | LayerCategory.RepeatingZoneLayer | pLaneItemExclude,
                                                                0, 0, 0, 0, 0, 0,
                                                                null, null, null, null,
                                                                ignoreRepeatingZoneLayers
                                                                    ? QueueConstructor.ErrorReport.NoTracks | QueueConstructor.ErrorReport.NoLayers
                                                                    : QueueConstructor.ErrorReport.Any);

        lBudgetToConsume -= lGenPassLength;

        lLengthAdded += lGenPassLength;

        //add in spacers
        if ( !disableSpacers )
        {
            int lSpacerTracksAdded = 0;
            // The spacer count target equals the number of tracks added so far in this call, so
            // there is one spacer per zone track.
            int lPreSpacerTrackCount = trackQueue.count - lTrackQueueCountBefore;

            // Spacers exclude set pieces and have no length target, so falling short of a target
            // is not reported.
            lLengthAdded += queueConstructor.EnqueueTracks(ref trackQueue, ref lSpacerTracksAdded, rand, _builder,
                                                            _queueThemeContext, -1,
                                                            lPreSpacerTrackCount, 0, GetEndlessTrackCatsExclude(),
                                                            QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes,
                                                            GetDefaultLaneItemsRequire() | LayerCategory.TrackSpacer,
                                                            pDim.laneItemsExclude | GetDefaultLaneItemsExclude() | LayerCategory.SetPiece | pLaneItemExclude,
                                                            0, 0, 0, 0, 0, 0,
                                                            null, null, null, null,
                                                            QueueConstructor.ErrorReport.Any & ~QueueConstructor.ErrorReport.TargetNotReached);

            // Reorder spacers into gaps afterwards
            for ( int i = 0; i < lPreSpacerTrackCount; i++ )
            {
                // Swap each track, which after each iteration is the spacer just added
                int from = (trackQueue.count - 1);

                // Find the next gap position. Always after the Set Piece. Always skipping once between each item
                int to = (lTrackQueueCountBefore + 1) + (i * 2);

                // With none queued before this call, and a set piece plus three zone tracks, the
                // four spacers are moved to indices 1, 3, 5 and 7.
                trackQueue.Move(from, to);
            }

            // reduce total queue length to pTargetLengthOverride
            if ( pTargetLengthOverride > 0f )
            {
                // Sums this call's lengths from the front. It finds the first index where the
                // running total exceeds the override, then pops from the back down to that index.
                // For example, lengths 30, 40 and 50 against 60 leave only the 30-unit track. This
                // trim runs only when spacers are enabled.
                float lLengthOnTracks = 0.0f;
                int lRequiredTrackIndex = -1;
                for ( int lTrackIndex = lTrackQueueCountBefore; lTrackIndex < trackQueue.count; lTrackIndex++ )
                {
                    lLengthOnTracks += trackQueue[lTrackIndex].approxLength;
                    if ( lLengthOnTracks > pTargetLengthOverride )
                    {
                        lRequiredTrackIndex = lTrackIndex;
                        break;
                    }
                }

                if ( lRequiredTrackIndex != -1 )
                {
                    while ( trackQueue.count > lRequiredTrackIndex )
                    {
                        lLengthAdded -= trackQueue.PopBack().approxLength;
                    }
                }
            }
        }

        if ( lSetPieceTracksAdded > 0 )
        {
            // Moves the set piece toward the middle of this call's items. For example, with
            // nothing queued before and 8 tracks added, it goes to 7 - 4 = 3.
            trackQueue.Move( lExtraTrackAuthorFirstGen, trackQueue.count - 1 - ( ( trackQueue.count - lTrackQueueCountBefore ) / 2 ) );
        }

        // Reports the net count, so tracks popped by the trim are not counted.
        int lTracksAdded = trackQueue.count - lTrackQueueCountBefore;
        pTracksAdded += lTracksAdded;

        return lLengthAdded;
    }

    public void ClearQueue()
    {
        trackQueue.Clear();
    }

    // Queues one track of a theme transition, picked by its criteria, in the queue's theme.
    public float EnqueueTransition(ref int pTracksAdded, EndlessTransitionCriteria pTransitionCriteria)
    {
        return EnqueueTrack(ref pTracksAdded, _queueThemeContext, pTransitionCriteria, -1, 1);
    }

    // called from EnqueueChallengeTracks
    public float EnqueueTrack( ref int pTracksAdded, ResourceMan.Context pThemeContext, EndlessTrackCriteriaData pCriteriaData,
                               float pQueueTargetLength = -1, int pQueueTargetCount = -1, object pTrackNodeUserData = null,
                               IFFRandom pRand = null)
    {
        // Falls back to the controller's own generator when pRand is null. Every filter and the
        // error reporting level come from the criteria data.
        return queueConstructor.EnqueueTracks(ref trackQueue, ref pTracksAdded,
            pRand != null ? pRand : rand,
            _builder, pThemeContext, pQueueTargetLength, pQueueTargetCount,
            pCriteriaData.trackCatsRequire, pCriteriaData.trackCatsExclude, pCriteriaData.layersRequired,
            pCriteriaData.laneItemsRequire, pCriteriaData.laneItemsExclude, pCriteriaData.baseMeshesRequire,
            pCriteriaData.baseMeshesExclude, pCriteriaData.decorationsRequire, pCriteriaData.decorationsExclude,
            pCriteriaData.boostLayerRequire, pCriteriaData.boostLayerExclude, pCriteriaData.trackPathContains,
            pCriteriaData.laneItemPathContains, pCriteriaData.baseMeshPathContains, pTrackNodeUserData, pCriteriaData.errorReporting);
    }

    /// <summary>
    /// Lighter overload: the boost-layer and track or base-mesh path filters are left empty, the
    /// controller's generator is used, and any error is reported.
    /// </summary>
    public float EnqueueTrack(ref int pTracksAdded, ResourceMan.Context pThemeContext, float pQueueTargetLength = -1,
                                int pQueueTargetCount = -1, float pMinDifficulty = 0f, float pMaxDifficulty = 1f,
                                TrackCategory pTrackCatsRequire = 0, TrackCategory pTrackCatsExclude = 0,
                                QueueConstructor.LayerType pLayersRequired = QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes,
                                LayerCategory pLaneItemsRequire = 0, LayerCategory pLaneItemsExclude = 0,
                                LayerCategory pBaseMeshesRequire = 0, LayerCategory pBaseMeshesExclude = 0,
                                LayerCategory pDecorationsRequire = 0, LayerCategory pDecorationsExclude = 0,
                                string pLaneItemPathContains = null)
    {

        return  queueConstructor.EnqueueTracks(ref trackQueue, ref pTracksAdded, rand, _builder, pThemeContext, pQueueTargetLength, pQueueTargetCount,
                pTrackCatsRequire, pTrackCatsExclude, pLayersRequired,
                pLaneItemsRequire, pLaneItemsExclude, pBaseMeshesRequire, pBaseMeshesExclude,
                pDecorationsRequire, pDecorationsExclude, 0, 0,
                null, pLaneItemPathContains, null, null, QueueConstructor.ErrorReport.Any);
    }

    public TrackQueueItem DequeueTrackQueueItem(float pTrackDistance)
    {
        if (trackQueue.count == 0)
        {
            return null;
        }

        // A speed of -1 marks an item whose speed has not been set. It is filled in from the speed
        // curve just before the item leaves the queue.
        TrackQueueItem lItem = trackQueue.PeekFront();
        if (lItem.speed == -1)
        {
            lItem.speed = EvaluateSpeedAtDistance(pTrackDistance);
        }

        return trackQueue.PopFront();
    }

    public TrackQueueItem PeekBackTrackInQueue()
    {
        if (trackQueue.count == 0)
        {
            return null;
        }

        return trackQueue.PeekBack();
    }

    public TrackNode FindActiveNodeWithTrack( TrackBase pTrackInstance )
    {
        return _builder.FindActiveNodeWithTrack( pTrackInstance );
    }

    private ZoneDimensions DequeueZoneDimension()
    {
        // Returns the zone at the current index, then advances. The index is clamped to the last
        // entry, so once the list is exhausted the final zone repeats: with 3 zones, index 2 keeps
        // returning zoneDimensions[2].
        int lCurrCount = zoneDimIdx;
        zoneDimIdxPrev = zoneDimIdx;
        // The previous index records the zone being returned, for PeekPreviousZoneDimension.
        zoneDimIdx = Mathf.Min(zoneDimIdx + 1, zoneDimensions.Count-1);

        if (lCurrCount < zoneDimensions.Count)
        {
            return zoneDimensions[lCurrCount];
        }

        return null;
    }

    public ZoneDimensions PeekZoneDimension()
    {
        if (zoneDimensions == null)
        {
            MoonBug.LogError("[DAYB-1859] Did not expect zoneDimensions to be null!", Application.isEditor);
        }

        // Logs an error when the index is out of range but still reads zoneDimensions at
        // zoneDimIdx.
        if (zoneDimIdx < 0 || zoneDimIdx >= zoneDimensions.Count )
        {
            MoonBug.LogError(string.Format("[DAYB-1859] Did not expect zoneDimIdx to be out of range: {0} (MaxValue:{1})", zoneDimIdx, zoneDimensions.Count), Application.isEditor);
        }

        return zoneDimensions[zoneDimIdx];
    }

    public ZoneDimensions PeekPreviousZoneDimension()
    {
        // -1 means no zone has been dequeued since Reset.
        if ( zoneDimIdxPrev == -1 )
            return null;

        return zoneDimensions[zoneDimIdxPrev];
    }

    private EndlessTransitionCriteria PeekTransitionCriteria()
    {
        return transitionOrder[_transitionCriteriaIdx];
    }

    private TransitionDimensions PeekTransitionDimensions()
    {
        return transitionDimensions[_transitionDimIdx];
    }

    private void DequeueTransition(float pNextThemeTransitionDistance)
    {
        nextThemeTransitionDistance = pNextThemeTransitionDistance;

        transitionCount++;
        // The criteria index wraps, so transitionOrder repeats as a cycle: with 3 entries it runs
        // 0, 1, 2, 0.
        _transitionCriteriaIdx++;
        if (_transitionCriteriaIdx >= transitionOrder.Length)
        {
            _transitionCriteriaIdx = 0;
        }

        // Unlike the criteria index, the dimensions index stops at the last entry, so the final
        // TransitionDimensions is reused for every later transition.
        _transitionDimIdx = Mathf.Min(_transitionDimIdx + 1, transitionDimensions.Length - 1);
    }

    public int transitionDimIdx
    {
        get { return _transitionDimIdx; }
    }

    public int transitionCriteriaIdx
    {
        get { return _transitionCriteriaIdx; }
    }
}
