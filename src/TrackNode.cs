using System;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// A single track record on the level's tree.
/// </summary>



public class TrackNode : MonoBehaviour
{
    //Interfaces
    public interface IEvaluator<T> { bool Evaluate(T value); }

    // Layer Management //

    public enum LayerMgrId
    {
        /// <summary>
        /// These values index layerMgrs and choose the bit in LayerMgrFlags, so they must stay
        /// 0-based and contiguous below kLayerIdMax.
        /// </summary>
        BaseMesh = 0,
        Decoration = 1,
        LaneItem = 2,
        BoostLayer = 3,
    }
    /// <summary>
    /// Sizes layerMgrs and the flag loops, so it must equal the number of LayerMgrId values.
    /// </summary>
    public const int kLayerIdMax = 4;


    [Flags]
    public enum LayerMgrFlags
    {
        BaseMesh = 1 << (int)LayerMgrId.BaseMesh,
        Decoration = 1 << (int)LayerMgrId.Decoration,
        LaneItem = 1 << (int)LayerMgrId.LaneItem,
        BoostLayer = 1 << (int)LayerMgrId.BoostLayer,

        /// <summary>
        /// All has the low 15 bits set, so it covers every layer bit. Each flag test below compares
        /// against a single layer bit.
        /// </summary>
        All = 32767
    }
    private TrackNodeLayerMgr[] layerMgrs = new TrackNodeLayerMgr[kLayerIdMax];

    //----------------------------------------------------

    public TrackServiceProvider serviceProvider;
    //Creation Data
    public TrackNodePool parentPool;

    //All connections - parent and children.
    public TrackNode parentNode;
    /// <summary>
    /// Indexed by output connection id. A null slot is an output with nothing attached.
    /// </summary>
    public TrackNode[] childNodes;

    public TrackBase trackInstance;

    //Generator History State - The rest of the level uses these to determine its state.
    public object userData;
    public float speed;



    //We cache these occasionally because looping over controllable connections can be expensive. 
    [NonSerialized]
    private float[][] connectionLengths; //Baked in parent/child local space euclidean length between two bound controllable connections.
    [HideInInspector, SerializeField]
    private Quaternion[][] connectionDeltaRotations; //Baked in parent/child local space delta rotations between two bound controllable connections.
    [HideInInspector, SerializeField]
    private Vector3[][] connectionDeltaPositions; //Baked in parent/child local space delta positions between two bound controllable connections.

    [SerializeField] private ResourceMan.Context _themeContext;
    public ResourceMan.Context themeContext
    {
        get{ return _themeContext; }
        private set{ _themeContext = value; }
    }

    //Helper fields
    private static EvaluateIsTrackBase EvaluatorIsTrackBase = new EvaluateIsTrackBase();
    /// <summary>
    /// Shared static instances so searches don't allocate. EvaluateIsTrackBase keeps whatever
    /// target Reset last stored.
    /// </summary>
    private static EvaluateHasEmptyOutputs EvaluatorHasEmptyOutputs = new EvaluateHasEmptyOutputs();

	public bool isDynamicTrack;

    public string trackPrefabPath { get { return parentPool.trackPrefabInfo.trackPrefabPath; } }
    //---------------------------------------------------------------------

    //Evaluator
    private class EvaluateIsTrackBase : IEvaluator<TrackNode>
    {
        public TrackBase target;

        public EvaluateIsTrackBase()
        {
        }

        public EvaluateIsTrackBase Reset(TrackBase track)
        {
            target = track;
            return this;
        }

        public bool Evaluate(TrackNode node)
        {
            return target == node.trackInstance;
        }
    }

    private class EvaluateHasEmptyOutputs : IEvaluator<TrackNode>
    {
        public EvaluateHasEmptyOutputs()
        {
        }

        /// <summary>
        /// A node with zero outputs returns false, so it never counts as a tip.
        /// </summary>
        public bool Evaluate(TrackNode node)
        {
            for(int i = 0; i < node.childNodes.Length; i++)
            {
                if(node.childNodes[i] == null){ return true; }
            }
            return false;
        }        
    }

    //---------------------------------------------------------------------

    //Note: Prefabs stored track bounds data is relative to the track meshes (that are not stored at the root). Prefabs do not cache their bounds, so we must wait for instance creation.
    public void Initialise(TrackServiceProvider pServiceProvider, TrackNodePool pParentPool, TrackBase pInstance)
    {
        // The track is parented with an identity local transform so the node's own transform alone
        // places it in the level.
        serviceProvider = pServiceProvider;
        parentPool = pParentPool;
        trackInstance = pInstance;

        // Sized to the output count so an output id maps straight to its child slot.
        childNodes = new TrackNode[pInstance.outputConnections.Count]; //Store lookup table for all connected tracks. This will quickly allow us to travel down the list of spawned tracks
		isDynamicTrack = trackInstance is DynamicTrack;

        //Move Pool/Instance into Position
        trackInstance.transform.parent = transform;
        trackInstance.transform.localPosition = Vector3.zero;
        trackInstance.transform.localScale = Vector3.one;
        trackInstance.transform.localRotation = Quaternion.identity;
        trackInstance.parentNode = this;

        //Build the track instance (matching up the prefab with a route)
        if(trackInstance.HasInstance())
        {
            // An existing instance is destroyed first so the build always starts from the prefab.
            trackInstance.DestroyInstance();
        }
        trackInstance.BuildInstance();

        trackInstance.SetSplineAutoRefresh(false); //Very important for performance during track creation

        // Must follow BuildInstance, because the deltas read connection poses from the built
        // instance.
        BakeConnectionDeltas();

        //Perform the layer manager setup/init //Note: This order affects the draw order - Tree visibility on side lanes depends on keeping layers in order.
        for(int i = 0; i < layerMgrs.Length; i++)
        {
            // One manager per LayerMgrId, created in enum order and named after it.
            layerMgrs[i] = pServiceProvider.CreateTrackNodeLayerMgr();
            layerMgrs[i].name = "LayerMgr:" + (LayerMgrId)i;
            layerMgrs[i].transform.parent = transform;
            layerMgrs[i].transform.localPosition = Vector3.zero;
            layerMgrs[i].transform.localRotation = Quaternion.identity;
            layerMgrs[i].parentNode = this;
            layerMgrs[i].Initialise(pServiceProvider);
        }
    }

    //Apply track layers to to the tree (in various caches, for access during the track generation, and for evaluating gameplay).
    public void AddTrackLayers(float pSpeed, ResourceMan.Context pThemeContext, object pUserData
                               , TrackLayerMeta pLaneItemMeta, TrackLayerMeta pBaseMeshMeta, TrackLayerMeta pBoostLayerMeta = null, TrackLayerMeta pDecorationMeta = null
                               , int pLaneItemConfigIdx = -1, int pBaseMeshConfigIdx = -1, int pDecorationConfigIdx = -1, int pBoostLayerConfigIdx = -1)
    {
        // A null meta leaves that layer manager as it was. The config index, -1 by default, is
        // passed through unchanged. Only the lane item layer is made visible here.
        speed = pSpeed;
        themeContext = pThemeContext;
        userData = pUserData;

        //NOTE: Order is important. Lane Items layer needs to be on top
        //Store Track Layer visuals - for later gameplay access.
        if(pLaneItemMeta != null)
        {
            layerMgrs[(int)LayerMgrId.LaneItem].SetLayer(pLaneItemMeta, pThemeContext, pLaneItemConfigIdx);
        }

        if(pBaseMeshMeta != null)
        {
            layerMgrs[(int)LayerMgrId.BaseMesh].SetLayer(pBaseMeshMeta, pThemeContext, pBaseMeshConfigIdx);
        }

        if(pDecorationMeta != null)
        {
            layerMgrs[(int)LayerMgrId.Decoration].SetLayer(pDecorationMeta, pThemeContext, pDecorationConfigIdx);
        }

        if(pBoostLayerMeta != null)
        {
            layerMgrs[(int)LayerMgrId.BoostLayer].SetLayer(pBoostLayerMeta, pThemeContext, pBoostLayerConfigIdx);
        }

        SetLayerVisible(LayerMgrId.LaneItem, true);
    }

    //Speed up hiding/showing of layers
    public void SetLayerVisible(LayerMgrId lLayerMgrId, bool lVisible)
    {
        layerMgrs[(int)lLayerMgrId].gameObject.SetActive(lVisible);
    }

    public TrackNodeLayerMgr GetLayerMgr(LayerMgrId id)
    {
        return layerMgrs[(int)id];
    }


    public void OnTrackTakenFromPool()
    {
    }

    public void OnTrackReturnToToPool()
    {
        //Clean up - Note: This is especially important for the generic view object storage array. It grows larger and larger as we progress
        for(int i = 0; i < layerMgrs.Length; i++)
        {
            // Slots stay null until Initialise has run, hence the check.
            if(layerMgrs[i] != null)
            {
                layerMgrs[i].ClearLayer(); //This also clears/returns any spawned views
            }
            //Note: We do not destroy the manager. That would cause GC. We clean up instead
        }
        //Clear hook up history
        themeContext = null;
        userData = null;
    }

    public void ReturnAllViewObjects(LayerMgrFlags pLayers)
    {
        // Only layers whose bit is set in pLayers and that have a meta are returned.
        for(int i = 0; i < layerMgrs.Length; i++)
        {
            LayerMgrFlags flag = (LayerMgrFlags)(1 << i);
            if((pLayers & flag) == flag && layerMgrs[i].layerMeta != null)
            {
                layerMgrs[i].ReturnAllViewObjects();
            }
        }
    }

    public void UpdateViewAssetsInRange(float pHugoDistanceToThisTrack, float pTrackViewRangeAhead, float pTrackViewRangeBehind, float pAssetRangeAhead, float pAssetRangeBehind, TrackLayer.RangeType pRangeType, LayerMgrFlags pUpdateLayers)
    {
        //Destroy all track layers in one go, if we're out of range
        if(pHugoDistanceToThisTrack < -pTrackViewRangeAhead || pHugoDistanceToThisTrack - GetApproxLength() > pTrackViewRangeBehind)
        {
            ReturnAllViewObjects(pUpdateLayers);
            return;
        }

        //Update decoration layers in range
        for(int i = 0; i < layerMgrs.Length; i++)
        {
            LayerMgrFlags flag = (LayerMgrFlags)(1 << i);
            if((pUpdateLayers & flag) != flag){ continue; }
            if(layerMgrs[i].layerMeta != null)
            {
                layerMgrs[i].UpdateViewAssetsInRange(pHugoDistanceToThisTrack, pTrackViewRangeAhead, pTrackViewRangeBehind, pAssetRangeAhead, pAssetRangeBehind, pRangeType);
            }
        }
    }

    //Traverse down the tree - the first node has no knowledge of hugo relative to it.
    private void UpdateDownTree(float pHugoDistanceToThisTrack, float pTrackViewRangeAhead, float pTrackViewRangeBehind, float pAssetRangeAhead, float pAssetRangeBehind, TrackLayer.RangeType pRangeType, LayerMgrFlags pUpdateLayers)
    {
        UpdateViewAssetsInRange(pHugoDistanceToThisTrack, pTrackViewRangeAhead, pTrackViewRangeBehind, pAssetRangeAhead, pAssetRangeBehind, pRangeType, pUpdateLayers); //Do node updates

        // A child starts where this track ends, so the player's distance to it is this distance
        // minus this track's length.
        float childToHugoDist = pHugoDistanceToThisTrack - GetApproxLength();
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i])
            {
                childNodes[i].UpdateDownTree(childToHugoDist, pTrackViewRangeAhead, pTrackViewRangeBehind, pAssetRangeAhead, pAssetRangeBehind, pRangeType, pUpdateLayers);
            }
        }
    }

    //A Helper for easily handling views //The destroy distances are relative to the hugo origin, not the track origin. This means we don't need to alter their start/end points for varying track lengths.
    public void UpdateNodeTree(float pHugoDistanceToThisTrack, float pTrackViewRangeAhead, float pTrackViewRangeBehind, float pAssetRangeAhead, float pAssetRangeBehind, TrackLayer.RangeType pRangeType = TrackLayer.RangeType.Partial, LayerMgrFlags pUpdateLayers = LayerMgrFlags.All)
    {
        // The distance is carried up to the root first so one downward walk updates the whole
        // tree. Asset ranges are capped by the view ranges: asset ahead 200 with view ahead 120
        // uses 120.
        float distanceToRoot;
        TrackNode root = FindRoot(pHugoDistanceToThisTrack, out distanceToRoot);
        root.UpdateDownTree(distanceToRoot, pTrackViewRangeAhead, pTrackViewRangeBehind, Mathf.Min(pAssetRangeAhead, pTrackViewRangeAhead), Mathf.Min(pAssetRangeBehind, pTrackViewRangeBehind), pRangeType, pUpdateLayers); //Perform updates on all nodes from the root
    }

    private void OperateOnViewsInRange(float pTrackToHugoDistance, float pDestroyDistanceAhead, float pDestroyDistanceBehind, TrackLayer.RangeType pRangeType, LayerMgrFlags pLayers, TrackNodeLayerMgr.IViewOperation pViewOperation)
    {
        for(int i = 0; i < layerMgrs.Length; i++)
        {
            LayerMgrFlags flag = (LayerMgrFlags)(1 << i);
            if((pLayers & flag) != flag){ continue; }
            if(layerMgrs[i].layerMeta != null)
            {
                layerMgrs[i].OperateOnViewsInRange(pTrackToHugoDistance, pDestroyDistanceAhead, pDestroyDistanceBehind, pRangeType, pViewOperation);
            }
        }
    }

    private void OperateOnViewsDownTree(float pTrackToHugoDistance, float pDestroyDistanceAhead, float pDestroyDistanceBehind, TrackLayer.RangeType pRangeType, LayerMgrFlags pLayers, TrackNodeLayerMgr.IViewOperation pViewOperation)
    {
        OperateOnViewsInRange(pTrackToHugoDistance, pDestroyDistanceAhead, pDestroyDistanceBehind, pRangeType, pLayers, pViewOperation); //Do local node operations
        float childToHugoDist = pTrackToHugoDistance - GetApproxLength();
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i])
            {
                childNodes[i].OperateOnViewsDownTree(childToHugoDist, pDestroyDistanceAhead, pDestroyDistanceBehind, pRangeType, pLayers, pViewOperation);
            }
        }
    }

    //A Helper for easily handling destruction of views.
    public void OperateOnViewsInRangeFromTreeRoot(float pTrackToHugoDistance, float pDestroyDistanceAhead, float pDestroyDistanceBehind, TrackLayer.RangeType pRangeType, LayerMgrFlags pLayers, TrackNodeLayerMgr.IViewOperation pViewOperation)
    {
        // Same root walk as UpdateNodeTree, but the ranges pass through without capping.
        float distanceToRoot;
        TrackNode root = FindRoot(pTrackToHugoDistance, out distanceToRoot);
        root.OperateOnViewsDownTree(distanceToRoot, pDestroyDistanceAhead, pDestroyDistanceBehind, pRangeType, pLayers, pViewOperation);
    }


    //Returns between 0 and 1. Approximate levels of accuracy for turns. Results should NOT be relied on for aligning to track splines.
    public float GetApproximateTravelInTrack(Vector3 pPos)
    {
        // Dynamic tracks use the first alignment spline and return its parameter without clamping.
        if(isDynamicTrack)
        {
            DynamicTrack track = (DynamicTrack)trackInstance;
            ICurvyBaked spline = track.GetCachedSpline((CurvySpline)track.alignmentSplines[0]);
            float tAtPoint; spline.GetNearestPointOnApproximation(pPos, out tAtPoint);
            return (tAtPoint);
        }

        // Static tracks map local z across the bounds: min z -5, size 50 and point z 20 give 0.5.
        // Points outside the bounds clamp to 0 or 1.
        return Mathf.Clamp01(((trackInstance.transform.InverseTransformPoint(pPos).z - trackInstance.localBounds.min.z) / trackInstance.localBounds.size.z));
    }

    //Returns distance along track between 0 and computed length
    public float GetApproximateLengthFromTravelInTrack(float pTravelT)
    {
        // Dynamic tracks convert through the spline without clamping t. Static tracks clamp t and
        // scale the bounds length, so 0.25 on a track 40 long gives 10.
        if(isDynamicTrack)
        {
            DynamicTrack track = (DynamicTrack)trackInstance;
            ICurvyBaked spline = track.GetCachedSpline((CurvySpline)track.alignmentSplines[0]);
            return spline.TFToDistance(pTravelT);
        }

        return Mathf.Clamp01(pTravelT) * GetApproxLength();
    }

    //Simple linear search. This is used for array orders etc
    public TrackNode GetAnyChildNode()
    {
        for(int o = 0; o < childNodes.Length; o++)
        {
            if(childNodes[o] != null)
            {
                return childNodes[o];
            }
        }
        return null;
    }

    //Returns either 'computed' (for the local z bound) or 'approximated' for dynamic spliney tracks (which have no pre-calculation capability)
    public float GetApproxLength()
    {
        // Dynamic tracks report their path length. Other tracks use the bounds extent along local
        // z only.
        if(isDynamicTrack)
        {
            DynamicTrack track = (DynamicTrack)trackInstance;
            return track.dynamicPath.Length;
        }

        return trackInstance.localBounds.size.z;
    }

    public void BakeConnectionDeltas()
    {
        //Outputs are independent. Input not as much - if we are limiting the connections used. Otherwise they are stored for each output.
        int numInputConnections = trackInstance.inputConnections.Count;
        int numOutputConnections = trackInstance.outputConnections.Count;
        connectionDeltaRotations = new Quaternion[numInputConnections][];
        connectionDeltaPositions = new Vector3[numInputConnections][];
        connectionLengths = new float[numInputConnections][];

        //Dynamic tracks store a single path. Compute it once at the specified stepsize, and re-use that singular data for all derived transforms. 
        //Note: If we want different sampling rates for each translation - we will need to sample for each input:output pair, rather than just once.
        bool isStatic = trackInstance is StaticTrack;

        for(int i = 0; i < numInputConnections; i++)
        {
            connectionDeltaRotations[i] = new Quaternion[numOutputConnections];
            connectionDeltaPositions[i] = new Vector3[numOutputConnections];
            connectionLengths[i] = new float[numOutputConnections];

            for(int j = 0; j < numOutputConnections; j++)
            {
                Vector3 inputPos, outputPos;
                Quaternion inputRot, outputRot;
                trackInstance.GetConnectionPosRot(TrackConnectionDirection.Input, i, out inputPos, out inputRot);
                trackInstance.GetConnectionPosRot(TrackConnectionDirection.Output, j, out outputPos, out outputRot);
                // The rotation delta is the output relative to the input rotation. The position
                // delta is a plain difference, not rotated into the input frame.
                connectionDeltaRotations[i][j] = Quaternion.Inverse(inputRot) * outputRot;
                connectionDeltaPositions[i][j] = outputPos - inputPos;
                // Only static tracks get a straight-line length for each pair. Other tracks leave
                // these at 0 until the block below.
                if(isStatic)
                {   //Euclidean Length Diff.
                    connectionLengths[i][j] = connectionDeltaPositions[i][j].magnitude;
                }
            }
        }

        if(!isStatic)
        {   //We just quickly compute it once. If the splines are undergoing user driven changes - this loses accuracy!
            // Only the first input/output pair receives the path length. Every other pair on a
            // non-static track stays 0.
            connectionLengths[0][0] = ((DynamicTrack)trackInstance).dynamicPath.Length;
        }
    }

    //For performance - we store signed euclidean distance at all binding locations. Returns number of segments between bound connections (does not account for 'actual' path length)
    public float GetConnectionLength(int pInputId, int pOutputId)
    {
        // Returns the baked value: the straight-line distance for static tracks, or the path
        // length at [0][0] for dynamic ones. Ids outside the baked range throw.
        return connectionLengths[pInputId][pOutputId];
    }

    public int GetOutputIdOfChild(TrackNode pChild)
    {
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == pChild)
            {
                return i;
            }
        }

        // Returned when pChild is not attached to any output.
        return -1;
    }

    public void ConnectChild(TrackNode childNode, int outputId, int childTrackInputId, Vector3 trackOffset)
    {
        childNodes[outputId] = childNode;
        childNode.parentNode = this;

        //Calculate matrix for parent transform and child transform
        Vector3 pos;
        Quaternion rot;

        trackInstance.GetConnectionPosRot(TrackConnectionDirection.Output, outputId, out pos, out rot);
        Matrix4x4 parent = Matrix4x4.TRS(pos, rot, Vector3.one);


        childNode.trackInstance.GetConnectionPosRot(TrackConnectionDirection.Input, childTrackInputId, out pos, out rot);
        Matrix4x4 child = Matrix4x4.TRS(pos, rot, Vector3.one);

        //The matrix transform
        Matrix4x4 parentToChild = parent * child.inverse;

        //Adjust child transform to pin the connection points together.
        Transform childTransform = childNode.transform;
        // parent * child.inverse carries the child's input connection pose onto the parent's
        // output pose, so applying it to the child transform pins the two together. trackOffset is
        // added before the mapping, so it is carried along with the child.
        childTransform.position = parentToChild.MultiplyPoint(childTransform.position + trackOffset);
        childTransform.rotation = Matrix44_GetRotation.GetRotation(parentToChild) * childTransform.rotation;

        //If any connection curves are adjusted to match up with a connected node, this pushes connections into the correct state
        trackInstance.ConnectOutput(outputId, childNode.trackInstance, childTrackInputId);

        // Runs after ConnectOutput so the move is finalised with the connection state already
        // pushed.
        childNode.FinaliseNodeMovement(); //Queues us an update
    }

    public void FinaliseNodeMovement()
    {
        trackInstance.OnTrackMoveCompleted();
    }

    public void Disconnect()
    {
        // Detaches from the parent, then orphans each direct child. Those children keep their own
        // subtrees.
        if(parentNode)
        {
            parentNode.DisconnectChild(this);
        }

        //Any additional sub nodes are eventually destroyed by the pool.
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] != null)
            {
                childNodes[i].parentNode = null;
                childNodes[i] = null;
            }
        }

        trackInstance.DisconnectAll();
    }

    protected void DisconnectChild(TrackNode child)
    {
        // Clears only the first slot holding this child.
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == child)
            {
                childNodes[i].parentNode = null;
                childNodes[i] = null;
                break;
            }
        }
    }

    public TrackNode FindRoot()
    {
        TrackNode parent = this;
        while(true){
            if(parent.parentNode == null){
                return parent;
            }
            parent = parent.parentNode;
        }
    }

    public TrackNode FindRoot(float pHugoDistanceToThisTrack, out float pHugoDistanceToRoot)
    {
        // Each ancestor's length is added on the way up: distance 10 under a parent of length 40
        // and a grandparent of length 60 gives 110 at the root.
        pHugoDistanceToRoot = pHugoDistanceToThisTrack;
        TrackNode parent = this;
        while(parent.parentNode != null)
        {
            pHugoDistanceToRoot += parent.parentNode.GetApproxLength();
            parent = parent.parentNode;
        }
        return parent;
    }

    /*Utility Functions*/
    //Find will search the level for nodes matching the evaluation func
    public TrackNode FindNode(IEvaluator<TrackNode> func)
    {
        // Only the root's descendants are searched. The root itself is never evaluated, so
        // FindNodeWithTrack cannot return it.
        TrackNode root = FindRoot();
        return root.FindNodeInDescendants(func);
    }

    //FindInDescendants will search only the node's children and down (not up or sideways)
    public TrackNode FindNodeInDescendants(IEvaluator<TrackNode> func)
    {
        //Base case
        for(int i = 0; i < childNodes.Length; i++)
        {
            // All direct children are tested before any subtree is entered, so a match among them
            // wins over a deeper one.
            if(childNodes[i] == null)
            {
                continue;
            }

            if(func.Evaluate(childNodes[i]))
            {
                return childNodes[i];
            }
        }

        //Recursive step
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == null)
            {
                continue;
            }

            TrackNode descendant = childNodes[i].FindNodeInDescendants(func);
            if(descendant != null)
            {
                return descendant;
            }
        }
        return null;
    }

    public List<TrackNode> FindAllPrevious(ref List<TrackNode> prev)
    {
        // Appends the root and every node under it except this node and its subtree, sibling
        // branches included. Adds nothing when this node is the root.
        TrackNode root = FindRoot();
        if(root != this)
        {
            prev.Add(root);
            root.FindAllDescendants(ref prev, exclude:this);
        }
        return prev;
    }

    public void FindAllDescendants(ref List<TrackNode> outChildNodes, TrackNode exclude = null)
    {
        // Depth-first, parent before children. The exclude node and everything below it are
        // skipped.
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] != null && childNodes[i] != exclude)
            {
                outChildNodes.Add(childNodes[i]);
                childNodes[i].FindAllDescendants(ref outChildNodes, exclude);
            }
        }
    }

    //FindInDescendants will search only the node's children and down (not up or sideways)
    public void FindNodesInDescendants(ref List<TrackNode> found, IEvaluator<TrackNode> func)
    {
        // Appends to found without clearing it. The children at each level are tested before their
        // subtrees.
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == null)
            {
                continue;
            }

            if(func.Evaluate(childNodes[i]))
            {
                found.Add(childNodes[i]);
            }
        }

        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == null)
            {
                continue;
            }

            childNodes[i].FindNodesInDescendants(ref found, func);
        }
    }

    public int FindMaxDepth(int currentDepth)
    {
        // Counts nodes, so a leaf called with 0 returns 1 and a chain of three nodes returns 3.
        currentDepth++;
        int maxDepth = currentDepth;
        for(int i = 0; i < childNodes.Length; i++)
        {
            if(childNodes[i] == null)
            {
                continue;
            }

            maxDepth = Mathf.Max(maxDepth, childNodes[i].FindMaxDepth(currentDepth));
        }
        return maxDepth;
    }

    public TrackNode FindNodeWithTrack(TrackBase track)
    {
        // Uses the shared evaluator, so the target stays set after the call.
        return FindNode(EvaluatorIsTrackBase.Reset(track));
    }

    //Accessible stores
    public void FindTips(ref List<TrackNode> nodes)
    {
        // This node is tested too, unlike in the descendant search, so a root with an unfilled
        // output counts as a tip.
        if(EvaluatorHasEmptyOutputs.Evaluate(this))
        {
            nodes.Add(this);
        }
        FindNodesInDescendants(ref nodes, EvaluatorHasEmptyOutputs);
    }
}
