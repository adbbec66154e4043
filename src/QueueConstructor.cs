/*
 * Builds a queue of track items for a theme from the track builder's layer matrices. Layers and
 * tracks are filtered by category flags, theme, path substrings and which layer types each track
 * path supports. EnqueueTracks first gathers, for each track prefab path, the lane-item and
 * base-mesh availability, then merges the two into combinedTrackAvailability according to
 * pLayersRequired. It then either cycles shuffled lane-item layers and gives each a random
 * compatible track, or picks random tracks alone. Afterwards, for each distinct track path among
 * the new items, it filters base-mesh, decoration and boost layers and assigns them round-robin.
 * All scratch collections are instance fields rebuilt on each call, so an instance serves one call
 * at a time.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class QueueConstructor
{
    /// <summary>
    /// Selects which failure reports EnqueueTracks writes to the error log. Any sets the low
    /// sixteen bits, so it includes every flag here; NoTracks and NoLayers are aliases carrying the
    /// same bits as NoTracksAvailable and NoLaneItemsAvailable.
    /// </summary>
    [System.Flags]
    public enum ErrorReport
    {
        Any = 0xFFFF,
        NoLaneItemsAvailable = (1 << 0),
        NoTracksAvailable = (1 << 1),
        LaneItemsRepeated = (1 << 2),
        TargetNotReached = (1 << 3),
        NoTracks = NoTracksAvailable,
        NoLayers = NoLaneItemsAvailable,
    }

    /// <summary>
    /// AvailableLaneitems makes EnqueueTracks log the accepted and rejected lane-item layers.
    /// DetailedLayerRejections makes PopulateMetaList run every check and look for duplicate paths,
    /// so rejection reports show all failing reasons instead of only the first stage that failed.
    /// </summary>
    [System.Flags]
    public enum LogReporting
    {
        AvailableLaneitems = (1 << 0),
        DetailedLayerRejections = (1 << 1),
    }

    /// <summary>
    /// Flags ORed together per track prefab path in the availability dictionaries, telling which
    /// kinds of layer were found for that track.
    /// </summary>
    [System.Flags]
    public enum LayerType
    {
        LaneItems   = (1 << 0),   //Field line, etc. Alters gameplay.
        BaseMeshes  = (1 << 1),   //Curvature&Slope, most layers. Mostly cosmetic.
    }

    /// <summary>
    /// Reasons PopulateMetaList records for each layer; zero means the layer was accepted.
    /// CompileValidRejectReport prints the combined value through the enum's flag-aware ToString,
    /// so several reasons appear as a comma-separated list of names.
    /// </summary>
    [System.Flags]
    private enum LayerRejection
    {
        LayerCategoryRequirementsNotMet = (1 << 0),
        LayerCategoryExcluded = (1 << 1),
        NoCacheForSpecifiedTrackPath = (1 << 4),
        LayerPathDidNotMatchSpec = (1 << 5),
        TrackCategoryRequirementsNotMet = (1 << 6),
        TrackCategoriesExcluded = (1 << 7),
        LayersRequiredUnavailable = (1 << 8),
        ThemeExcluded = (1 << 9),
        NoRequiredTheme = (1 << 10),
    }

    /// <summary>
    /// Value for logReportingLevel that turns off both extra reports.
    /// </summary>
    public const LogReporting kLogReporting_None = (LogReporting)0;
    public const LogReporting kLogReporting_All = LogReporting.AvailableLaneitems | LogReporting.DetailedLayerRejections;


    /// <summary>
    /// pMaxScratchSize only sets starting capacities; the lists and dictionaries still grow past
    /// it, and the dictionaries start at double that size.
    /// </summary>
    public QueueConstructor(int pMaxScratchSize, LogReporting pLogReporting)
    {
        metaListScratch = new List<TrackLayerMeta>(pMaxScratchSize);
        metaListRejectionScratch = new List<LayerRejection>(pMaxScratchSize);
        trackLayerCacheAvailability = new List<TrackLayerCache>(pMaxScratchSize);
        combinedTrackAvailability = new Dictionary<string, QueueConstructor.LayerType>(pMaxScratchSize * 2);
        laneitemTrackAvailability = new Dictionary<string, QueueConstructor.LayerType>(pMaxScratchSize * 2);
        basemeshTrackAvailability = new Dictionary<string, QueueConstructor.LayerType>(pMaxScratchSize * 2);
        tracksAddedScratch = new Dictionary<string, int>(pMaxScratchSize * 2);
        logReportingLevel = pLogReporting;
    }

    /// <summary>
    /// Read on every EnqueueTracks call, so changing it affects the next call only.
    /// </summary>
    public LogReporting logReportingLevel { get; set; }
    /// <summary>
    /// Set to true when EnqueueTracks starts and cleared before each of its return statements.
    /// </summary>
    public bool inUse { get; private set; }

    /// <summary>
    /// Holds the layers accepted by the latest PopulateMetaList call. The lane-item, base-mesh,
    /// decoration and boost passes all overwrite it in turn.
    /// </summary>
    List<TrackLayerMeta> metaListScratch;
    /// <summary>
    /// Parallel to the source meta list given to PopulateMetaList, not to metaListScratch: entry i
    /// holds the rejection flags of source entry i. CompileValidRejectReport depends on this
    /// alignment.
    /// </summary>
    List<LayerRejection> metaListRejectionScratch;
    /// <summary>
    /// Keyed by track prefab path. It keeps only the paths that pass the merge rules in
    /// EnqueueTracks, and it also limits which tracks may be picked.
    /// </summary>
    Dictionary<string, LayerType> combinedTrackAvailability;
    Dictionary<string, LayerType> laneitemTrackAvailability;
    Dictionary<string, LayerType> basemeshTrackAvailability;

    /// <summary>
    /// Caches of the current lane-item layer whose key is in combinedTrackAvailability; the random
    /// track is drawn from this list.
    /// </summary>
    List<TrackLayerCache> trackLayerCacheAvailability;

    /// <summary>
    /// Used as a set of track paths that already received base-mesh, decoration and boost layers in
    /// the current call; the stored int is never read.
    /// </summary>
    Dictionary<string, int> tracksAddedScratch;

    /// <summary>
    /// Clears and refills pScratch with the entries of pMetaList that pass every filter, and writes
    /// one rejection value per entry into pMetaListRejections. Checks run in stages: first layer
    /// categories, path substring and cache for the restricted track, then theme, then track
    /// categories and availability across the layer's track caches. Unless pSlowDescriptiveErrors
    /// is set, an entry stops at the first stage that rejects it, so later flags are never recorded
    /// for it. The slow mode also scans the whole list for each entry, which costs quadratic time.
    /// </summary>
    private static void PopulateMetaList(ref List<TrackLayerMeta> pScratch, ref List<LayerRejection> pMetaListRejections,
                                         IList<TrackLayerMeta> pMetaList, ResourceMan.Context pThemeContext,
                                         LayerCategory pLayerCatsRequire, LayerCategory pLayerCatsExclude,
                                         TrackCategory pTrackCatsRequire, TrackCategory pTrackCatsExclude,
                                         LayerType pLayersRequired = (LayerType)0, IDictionary<string, LayerType> pTrackAvailability = null,
                                         string pRestrictToTrackPath = null, string pLayerPathContains = null, bool pSlowDescriptiveErrors = false)
    {
        pScratch.Clear();
        pMetaListRejections.Clear();

        for (int i = 0; i < pMetaList.Count; i++)
        {
            // Appends a zero before any check, so the rejection list stays index-aligned with
            // pMetaList even for entries skipped by continue.
            pMetaListRejections.Add(0);

            if (pSlowDescriptiveErrors)
            {
                // The count includes the entry itself, so copies above one means a repeat. Each
                // occurrence logs its own message: a path listed twice produces two errors, each
                // reporting 2.
                int copies = 0;
                for (int j = 0; j < pMetaList.Count; j++)
                {
                    if (pMetaList[j].layerPath == pMetaList[i].layerPath)
                    {
                        ++copies;
                    }
                }
                if (copies > 1)
                {
                    QueueConstructor.LogError(string.Format("[Track] Search: TrackLayer: {0} appears multiple times ({1}) in MetaList", pMetaList[i].layerPath, copies), null);
                }
            }

            TrackLayerMeta meta = pMetaList[i];

            if (pLayerCatsRequire != 0)
            {
                // Every required bit must be present. For example, require 0b0110 with layer flags
                // 0b0100 gives 0b0100, which differs from 0b0110, so the layer is rejected.
                if ((pLayerCatsRequire & meta.layerPrefab.categoryFlags) != pLayerCatsRequire)
                {
                    pMetaListRejections[i] |= LayerRejection.LayerCategoryRequirementsNotMet;
                }
            }

            if (pLayerCatsExclude != 0)
            {
                // Any shared bit with the excluded set rejects the layer.
                if ((pLayerCatsExclude & meta.layerPrefab.categoryFlags) != 0)
                {
                    pMetaListRejections[i] |= LayerRejection.LayerCategoryExcluded;
                }
            }

            // Null skips the check. An empty string always passes, because Contains with an empty
            // string returns true.
            if (pLayerPathContains != null)
            {
                if (!meta.layerPath.Contains(pLayerPathContains))
                {
                    pMetaListRejections[i] |= LayerRejection.LayerPathDidNotMatchSpec;
                }
            }

            if (!string.IsNullOrEmpty(pRestrictToTrackPath))
            { 
                // Null or empty skips this check, so all callers except the per-track layer passes
                // accept layers regardless of which tracks they cache.
                bool any = meta.HasCacheForTrack(pRestrictToTrackPath);
                if(!any)
                {
                    pMetaListRejections[i] |= LayerRejection.NoCacheForSpecifiedTrackPath;
                }
            }

            // In fast mode the theme and track checks below are skipped once the layer already has
            // a reason.
            if(!pSlowDescriptiveErrors && pMetaListRejections[i] != 0)
            {
                continue;
            }

            //Theme requirements
            if (meta.layerPrefab.HasExcludedTheme(pThemeContext))
            {
                pMetaListRejections[i] |= LayerRejection.ThemeExcluded;
            }

            if (!meta.layerPrefab.HasRequiredTheme(pThemeContext))
            {
                pMetaListRejections[i] |= LayerRejection.NoRequiredTheme;
            }

            if (!pSlowDescriptiveErrors && pMetaListRejections[i] != 0)
            {
                continue;
            }

            // These three flags gather results across all of the layer's track caches, so a single
            // suitable track is enough for the layer to pass each check.
            bool atLeastOneTrackMatchedRequire = false;
            bool atLeastOneTrackMatchedExclude = false;
            bool atLeastOneTrackMatchedLayerRequire = false;
            foreach (var track in meta.trackLayerCaches)
            {
                TrackCategory trackCategories = track.Value.trackPrefab.categories;
                string prefabPath = track.Value.trackPrefabPath;

                // Unlike the layer check, a track needs only one overlapping bit. With require
                // 0b0011, a track with 0b0010 counts as a match.
                if ((pTrackCatsRequire & trackCategories) != 0)
                {
                    atLeastOneTrackMatchedRequire = true;
                }

                // A layer passes exclusion if at least one of its tracks has none of the excluded
                // bits. It is rejected only when every track has some excluded category.
                if ((pTrackCatsExclude != 0) && (pTrackCatsExclude & trackCategories) == 0)
                {
                    atLeastOneTrackMatchedExclude = true;
                }

                LayerType availability;
                if (pTrackAvailability != null)
                {
                    // The track path must already be in the availability dictionary, and its flags
                    // must overlap pLayersRequired. With required LaneItems|BaseMeshes and stored
                    // BaseMeshes, the overlap is nonzero, so it matches.
                    if (pTrackAvailability.TryGetValue(prefabPath, out availability))
                    {
                        if ((pLayersRequired & availability) != 0)
                        {
                            atLeastOneTrackMatchedLayerRequire = true;
                        }
                    }
                }
            }

            if (pTrackCatsRequire != 0 && !atLeastOneTrackMatchedRequire)
            {
                pMetaListRejections[i] |= LayerRejection.TrackCategoryRequirementsNotMet;
            }

            if (pTrackCatsExclude != 0 && !atLeastOneTrackMatchedExclude)
            {
                pMetaListRejections[i] |= LayerRejection.TrackCategoriesExcluded;
            }

            // This check applies only when a dictionary was passed and some layer type is
            // required; the later layer passes pass null and skip it.
            if (pTrackAvailability != null && pLayersRequired != 0 && !atLeastOneTrackMatchedLayerRequire)
            {
                pMetaListRejections[i] |= LayerRejection.LayersRequiredUnavailable;
            }

            // Reached in fast mode only by entries with no flags, but in slow mode this is where
            // entries with reasons from any stage are finally dropped.
            if (pMetaListRejections[i] != 0)
            {
                continue;
            }
            pScratch.Add(meta);
        }
    }
    

    /// <summary>
    /// Adds pFlagToSet to pTrackDict for every track path cached by a layer that passes the layer
    /// category and layer path filters, provided that track passes the track path substring and
    /// track category filters. Entries are only added or ORed, never removed, so the caller must
    /// clear the dictionary first. A path found under several layers keeps a single entry.
    /// </summary>
    private void ConstructTrackAvailabilityList(ref Dictionary<string, LayerType> pTrackDict, IList<TrackLayerMeta> pLayerMeta, LayerType pFlagToSet,
                                                LayerCategory pLayerCatsRequire, LayerCategory pLayerCatsExclude, TrackCategory pTrackCatsRequire, TrackCategory pTrackCatsExclude,
                                                string pLayerPathContains = null, string pTrackPathContains = null)
    {
        for (int i = 0; i < pLayerMeta.Count; i++)
        {
            TrackLayerMeta meta = pLayerMeta[i];
            if (!meta.layerPrefab.MeetsLayerRequirements(pLayerCatsRequire, pLayerCatsExclude))
            {
                continue;
            }

            // Only null skips this filter here; an empty substring matches every path anyway.
            if (pLayerPathContains != null)
            {
                if (!meta.layerPath.Contains(pLayerPathContains))
                {
                    continue;
                }
            }

            foreach (var track in meta.trackLayerCaches)
            {
                if (!string.IsNullOrEmpty(pTrackPathContains))
                {
                    if (!track.Value.trackPrefabPath.Contains(pTrackPathContains))
                    {
                        continue;
                    }
                }

                if (!track.Value.trackPrefab.MeetsTrackRequirements(pTrackCatsRequire, pTrackCatsExclude))
                {
                    continue;
                }

                string prefabPath = track.Value.trackPrefabPath;
                LayerType existing;
                // A new path gets the flag on its own; an existing one keeps its earlier bits, for
                // example LaneItems becomes LaneItems|BaseMeshes when the same dictionary is
                // reused for both.
                if (!pTrackDict.TryGetValue(prefabPath, out existing))
                {
                    pTrackDict.Add(prefabPath, pFlagToSet);
                }
                else
                {
                    pTrackDict[prefabPath] = existing | pFlagToSet;
                }
            }
        }
    }

    
    /// <summary>
    /// Appends items to pQueue and returns the sum of their approximate lengths, adding the item
    /// count to pTracksAdded. A target of -1 means no limit; with both at -1 only the iteration cap
    /// stops the loop. When pLayersRequired has the LaneItems bit, layers drive the choice of
    /// track; otherwise tracks are picked directly. Failure paths return 0 and leave pTracksAdded
    /// unchanged. Decoration and boost category filters only affect the layer assignment pass, not
    /// which tracks are chosen.
    /// </summary>
    public float EnqueueTracks(ref CyclicQueue<TrackQueueItem> pQueue, ref int pTracksAdded,
                                BrivaRo.Random.IFFRandom pRandom, TrackBuilder pBuilder, ResourceMan.Context pThemeContext,
                                float pQueueTargetLength = -1, int pQueueTargetCount = -1,
                                TrackCategory pTrackCatsRequire = 0, TrackCategory pTrackCatsExclude = 0,
                                QueueConstructor.LayerType pLayersRequired = 0, //Either lane, layer, or both
                                LayerCategory pLaneItemsRequire = 0, LayerCategory pLaneItemsExclude = 0,
                                LayerCategory pBaseMeshesRequire = 0, LayerCategory pBaseMeshesExclude = 0,
                                LayerCategory pDecorationsRequire = 0, LayerCategory pDecorationsExclude = 0,
                                LayerCategory pBoostLayerRequire = 0, LayerCategory pBoostLayerExclude = 0,
                                string pTrackPathContains = null, string pLaneItemPathContains = null,
                                string pBaseMeshPathContains = null, object pTrackNodeUserData = null,
                                QueueConstructor.ErrorReport pErrorReporting = ErrorReport.Any)
    {
        inUse = true;

        // Without loaded matrices for this theme there is nothing to filter, so the call ends here
        // with 0.
        if (!pBuilder.themedLayerMatrices.AreMatricesLoadedForContext(pThemeContext))
        {
            QueueConstructor.LogError(string.Format("TrackBuilder needs theme context:{0} building as builder.themedLayerMatrices does not have anything built/loaded", pThemeContext), null);
            inUse = false;
            return 0;
        }

        // Cleared here because ConstructTrackAvailabilityList only adds entries.
        laneitemTrackAvailability.Clear();
        basemeshTrackAvailability.Clear();
          
        TrackLayerMatrix laneitemMatrix = pBuilder.themedLayerMatrices.GetMatrixWithContext(pThemeContext, ThemedLayerMatrices.MatrixLayer.Laneitems);
        TrackLayerMatrix boostLayerMatrix = pBuilder.themedLayerMatrices.GetMatrixWithContext(pThemeContext, ThemedLayerMatrices.MatrixLayer.Boost);
        TrackLayerMatrix baseMeshMatrix = pBuilder.themedLayerMatrices.GetMatrixWithContext(pThemeContext, ThemedLayerMatrices.MatrixLayer.BaseMeshes);
        TrackLayerMatrix decorationMatrix = pBuilder.themedLayerMatrices.GetMatrixWithContext(pThemeContext, ThemedLayerMatrices.MatrixLayer.Decorations);

        if (laneitemMatrix == null)
        {
            QueueConstructor.LogError("Expected laneitemMatrix to be loaded in Trackbuilder for theme: " + pThemeContext, null);
        }
        if (boostLayerMatrix == null)
        {
            QueueConstructor.LogError("Expected boostLayerMatrix to be loaded in Trackbuilder for theme: " + pThemeContext, null);
        }
        if (baseMeshMatrix == null)
        {
            QueueConstructor.LogError("Expected baseMeshMatrix to be loaded in Trackbuilder for theme: " + pThemeContext, null);
        }
        if (decorationMatrix == null)
        { 
            QueueConstructor.LogError("Expected decorationMatrix to be loaded in Trackbuilder for theme: " + pThemeContext, null);
        }

        // Both availability lists apply the same track category and track path filters, each with
        // its own layer filters and flag.
        ConstructTrackAvailabilityList(ref laneitemTrackAvailability, laneitemMatrix.layerMetas, LayerType.LaneItems,
                                       pLaneItemsRequire, pLaneItemsExclude, pTrackCatsRequire, pTrackCatsExclude, pLaneItemPathContains, pTrackPathContains);
        ConstructTrackAvailabilityList(ref basemeshTrackAvailability, baseMeshMatrix.layerMetas, LayerType.BaseMeshes,
                                       pBaseMeshesRequire, pBaseMeshesExclude, pTrackCatsRequire, pTrackCatsExclude, pBaseMeshPathContains, pTrackPathContains);

        // Merge rule: a lane-item track enters only if BaseMeshes is not required or the track
        // also has base meshes, and the reverse holds for base-mesh tracks. With
        // LaneItems|BaseMeshes required, track A in both lists gets both flags, while track B with
        // lane items only is left out; with pLayersRequired 0 the result is the union.
        combinedTrackAvailability.Clear();
        Dictionary<string, LayerType>.Enumerator e = laneitemTrackAvailability.GetEnumerator();
        while (e.MoveNext())
        {
            if ((pLayersRequired & LayerType.BaseMeshes) != 0)
            {
                LayerType unused;
                if (!basemeshTrackAvailability.TryGetValue(e.Current.Key, out unused))
                {
                    continue;
                }
            }

            // In this first loop each key is new, so it is always added; the OR branch matters in
            // the second loop, where base-mesh flags join entries already present.
            if (combinedTrackAvailability.ContainsKey(e.Current.Key))
            {
                combinedTrackAvailability[e.Current.Key] = combinedTrackAvailability[e.Current.Key] | LayerType.LaneItems;
            }
            else
            {
                combinedTrackAvailability.Add(e.Current.Key, LayerType.LaneItems);
            }
        }

        e = basemeshTrackAvailability.GetEnumerator();
        while (e.MoveNext())
        {
            if ((pLayersRequired & LayerType.LaneItems) != 0)
            { 
                LayerType unused;
                if (!laneitemTrackAvailability.TryGetValue(e.Current.Key, out unused))
                {
                    continue;
                }
            }

            if (combinedTrackAvailability.ContainsKey(e.Current.Key))
            {
                combinedTrackAvailability[e.Current.Key] = combinedTrackAvailability[e.Current.Key] | LayerType.BaseMeshes;
            }
            else
            {
                combinedTrackAvailability.Add(e.Current.Key, LayerType.BaseMeshes);
            }
        }

        // An empty merge means no track meets the combined rules, so nothing can be enqueued and
        // the call returns 0.
        if (combinedTrackAvailability.Count == 0)
        {
            if ((pErrorReporting & ErrorReport.NoTracksAvailable) != 0)
            { 
                StringBuilder criteriaFail = new StringBuilder(1024);
                criteriaFail.AppendLine("No track and layer combinations available for TrackQueue specifications. Check earlier output from TrackBuilder about layers that are skipped. Then check check desired track is in the TrackSet, and check the layers are available and enabled for tracks in the layermatrix objects used by the TrackBuilder. Check ThemeContext has basemesh layers built for compatible tracks. Requirements were:");

                criteriaFail.Append("\n pThemeContext: "); criteriaFail.Append(pThemeContext);
                criteriaFail.Append("\n pTrackCatsRequire: "); criteriaFail.Append(pTrackCatsRequire);
                criteriaFail.Append("\n pTrackCatsExclude: "); criteriaFail.Append(pTrackCatsExclude);
                criteriaFail.AppendLine();
                criteriaFail.Append("\n pLayersRequired: "); criteriaFail.Append(pLayersRequired);
                criteriaFail.AppendLine();
                criteriaFail.Append("\n pLaneItemsRequire: "); criteriaFail.Append(pLaneItemsRequire);
                criteriaFail.Append("\n pLaneItemsExclude: "); criteriaFail.Append(pLaneItemsExclude);
                criteriaFail.Append("\n pBaseMeshesRequire: "); criteriaFail.Append(pBaseMeshesRequire);
                criteriaFail.Append("\n pBaseMeshesExclude: "); criteriaFail.Append(pBaseMeshesExclude);
                criteriaFail.Append("\n pDecorationsRequire: "); criteriaFail.Append(pDecorationsRequire);
                criteriaFail.Append("\n pDecorationsExclude: "); criteriaFail.Append(pDecorationsExclude);
                criteriaFail.AppendLine();
                criteriaFail.Append("\n pLaneItemPathContains: "); criteriaFail.Append(pLaneItemPathContains);
                criteriaFail.Append("\n pBaseMeshPathContains: "); criteriaFail.Append(pBaseMeshPathContains);
                criteriaFail.Append("\n pTrackPathContains: "); criteriaFail.Append(pTrackPathContains);

                QueueConstructor.LogError(criteriaFail.ToString(), null);
            }
            inUse = false;
            return 0;
        }

        //Enqueue tracks to queue
        int amountEnqueued = 0;
        float lengthEnqueued = 0;
        if ((pLayersRequired & LayerType.LaneItems) != 0)
        {
            // Passing combinedTrackAvailability means a lane-item layer is kept only if one of its
            // tracks survived the merge with a required layer type. No track path restriction is
            // used here.
            PopulateMetaList(ref metaListScratch, ref metaListRejectionScratch, laneitemMatrix.layerMetas, pThemeContext, pLaneItemsRequire, pLaneItemsExclude,
                             pTrackCatsRequire, pTrackCatsExclude, pLayersRequired, combinedTrackAvailability, null,
                             pLaneItemPathContains, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);

            // No usable lane-item layer: the report lists every layer of the lane-item matrix with
            // its rejection reasons, then the call returns 0.
            if (metaListScratch.Count == 0)
            {
                if ((pErrorReporting & ErrorReport.NoLaneItemsAvailable) != 0)
                {
                    StringBuilder criteriaFail = new StringBuilder(1024);

                    criteriaFail.Append("\n pThemeContext: " + pThemeContext);
                    criteriaFail.Append("\n pQueueTargetLength: " + pQueueTargetLength);
                    criteriaFail.Append("\n pQueueTargetCount: " + pQueueTargetCount);
                    criteriaFail.Append("\n");
                    criteriaFail.Append("\n pTrackCatsRequire: " + pTrackCatsRequire);
                    criteriaFail.Append("\n pTrackCatsExclude: " + pTrackCatsExclude);
                    criteriaFail.Append("\n");
                    criteriaFail.Append("\n pLayersRequired: " + pLayersRequired);
                    criteriaFail.Append("\n");
                    criteriaFail.Append("\n pLaneItemsRequire: " + pLaneItemsRequire);
                    criteriaFail.Append("\n pLaneItemsExclude: " + pLaneItemsExclude);
                    criteriaFail.Append("\n pBaseMeshesRequire: " + pBaseMeshesRequire);
                    criteriaFail.Append("\n pBaseMeshesExclude: " + pBaseMeshesExclude);
                    criteriaFail.Append("\n pDecorationsRequire: " + pDecorationsRequire);
                    criteriaFail.Append("\n pDecorationsExclude: " + pDecorationsExclude);
                    criteriaFail.Append("\n pBoostLayerRequire: " + pBoostLayerRequire);
                    criteriaFail.Append("\n pBoostLayerExclude: " + pBoostLayerExclude);
                    criteriaFail.Append("\n");
                    criteriaFail.Append("\n pLaneItemPathContains: " + pLaneItemPathContains);
                    criteriaFail.Append("\n pBaseMeshPathContains: " + pBaseMeshPathContains);
                    criteriaFail.Append("\n");
                    criteriaFail.Append("\n");

                    CompileValidRejectReport(ref criteriaFail, laneitemMatrix.layerMetas, metaListRejectionScratch);

                    QueueConstructor.LogError(string.Format("No LaneItem layer & Track combo matched requirements. Check it has been added to the layer matrices, also check the track categories, track set, and Layer categories. Requirements & Rejection reasons:\n{0}", criteriaFail), null);
                }
                inUse = false;
                return 0;
            }

            // Informational report written even on success, using the rejection flags just
            // computed.
            if ((logReportingLevel & LogReporting.AvailableLaneitems) != 0)
            {
                StringBuilder searchInfo = new StringBuilder(1024);
                searchInfo.AppendLine("[Track] Searched available Laneitems " + metaListScratch.Count + ":");
                searchInfo.AppendLine("\n\nCriteria:");

                searchInfo.Append("\n pThemeContext: " + pThemeContext);
                searchInfo.Append("\n pQueueTargetLength: " + pQueueTargetLength);
                searchInfo.Append("\n pQueueTargetCount: " + pQueueTargetCount);
                searchInfo.Append("\n");
                searchInfo.Append("\n pTrackCatsRequire: " + pTrackCatsRequire);
                searchInfo.Append("\n pTrackCatsExclude: " + pTrackCatsExclude);
                searchInfo.Append("\n");
                searchInfo.Append("\n pLayersRequired: " + pLayersRequired);
                searchInfo.Append("\n");
                searchInfo.Append("\n pLaneItemsRequire: " + pLaneItemsRequire);
                searchInfo.Append("\n pLaneItemsExclude: " + pLaneItemsExclude);
                searchInfo.Append("\n pBaseMeshesRequire: " + pBaseMeshesRequire);
                searchInfo.Append("\n pBaseMeshesExclude: " + pBaseMeshesExclude);
                searchInfo.Append("\n pDecorationsRequire: " + pDecorationsRequire);
                searchInfo.Append("\n pDecorationsExclude: " + pDecorationsExclude);
                searchInfo.Append("\n pBoostLayerRequire: " + pBoostLayerRequire);
                searchInfo.Append("\n pBoostLayerExclude: " + pBoostLayerExclude);
                searchInfo.Append("\n");
                searchInfo.Append("\n pLaneItemPathContains: " + pLaneItemPathContains);
                searchInfo.Append("\n pBaseMeshPathContains: " + pBaseMeshPathContains);

                CompileValidRejectReport(ref searchInfo, laneitemMatrix.layerMetas, metaListRejectionScratch);

                Debug.Log(searchInfo);
            }

            // The layers are shuffled once; the loop then takes them in that order and wraps
            // around, so every layer is used before any repeats.
            BrivaRo.Random.FFRandomUtils.Shuffle(pRandom, metaListScratch);

            // nextMeta starts at -1 because it is pre-incremented before use, so the first pick is
            // index 0.
            int breakoutIter = 0;
            int nextMeta = -1;
            while (true)
            {
                // Targets are checked before each addition, so the final length can overshoot.
                // With target 100 and tracks of 60, two items are added for a total of 120.
                if (pQueueTargetLength != -1)
                {
                    if (lengthEnqueued >= pQueueTargetLength)
                    {
                        break;
                    }
                }

                //We have at least 1 layer that should fit requirements, so don't consider adding items above this limit to be an error
                if (pQueueTargetCount != -1)
                {
                    if (amountEnqueued >= pQueueTargetCount)
                    {
                        break;
                    }
                }

                // The counter is compared before it is incremented, so at most 1001 items are
                // added here before the loop logs and stops.
                if (breakoutIter++ > 1000)
                {
                    QueueConstructor.LogError("[Track]  Search Breakout:" + breakoutIter, null);
                    break;
                }

                //Normally there's repeats, so need to deal with the case 
                if (++nextMeta >= metaListScratch.Count)
                {
                    nextMeta = 0;
                    if ((pErrorReporting & ErrorReport.LaneItemsRepeated) != 0)
                    { 
                        StringBuilder criteriaFail = new StringBuilder(1024);
                        criteriaFail.Append("Track QueueConstructor had to repeat laneItem layers to fill length:" + pQueueTargetLength + " meters or track count:" + pQueueTargetCount + ". Found " + metaListScratch.Count + " valid lane item layers & valid tracks using spec:\n");
                        criteriaFail.Append("\n pThemeContext: " + pThemeContext);
                        criteriaFail.Append("\n pQueueTargetLength: " + pQueueTargetLength);
                        criteriaFail.Append("\n pQueueTargetCount: " + pQueueTargetCount);
                        criteriaFail.Append("\n");
                        criteriaFail.Append("\n pTrackCatsRequire: " + pTrackCatsRequire);
                        criteriaFail.Append("\n pTrackCatsExclude: " + pTrackCatsExclude);
                        criteriaFail.Append("\n");
                        criteriaFail.Append("\n pLayersRequired: " + pLayersRequired);
                        criteriaFail.Append("\n");
                        criteriaFail.Append("\n pLaneItemsRequire: " + pLaneItemsRequire);
                        criteriaFail.Append("\n pLaneItemsExclude: " + pLaneItemsExclude);
                        criteriaFail.Append("\n pBaseMeshesRequire: " + pBaseMeshesRequire);
                        criteriaFail.Append("\n pBaseMeshesExclude: " + pBaseMeshesExclude);
                        criteriaFail.Append("\n pDecorationsRequire: " + pDecorationsRequire);
                        criteriaFail.Append("\n pDecorationsExclude: " + pDecorationsExclude);
                        criteriaFail.Append("\n");
                        criteriaFail.Append("\n pLaneItemPathContains: " + pLaneItemPathContains);
                        criteriaFail.Append("\n pBaseMeshPathContains: " + pBaseMeshPathContains);
                        criteriaFail.Append("\n");
                        criteriaFail.Append("\n");
                        
                        CompileValidRejectReport(ref criteriaFail, laneitemMatrix.layerMetas, metaListRejectionScratch);

                        QueueConstructor.LogError(criteriaFail.ToString(), null);
                    }
                }

                //Randomly select a track from the available caches for this layer, and queue it in the track
                TrackLayerMeta candidateMeta = metaListScratch[nextMeta];
                TrackLayerCache selectedTracklayerCache = null;
                // Only caches whose key is in combinedTrackAvailability are eligible, which keeps
                // the merge rules in force for the chosen track.
                trackLayerCacheAvailability.Clear();
                foreach (var track in candidateMeta.trackLayerCaches)
                {
                    if (combinedTrackAvailability.ContainsKey(track.Key))
                    {
                        trackLayerCacheAvailability.Add(track.Value);
                    }
                }

                if (trackLayerCacheAvailability.Count > 0)
                {
                    // The index comes from a modulo of the random int; with 3 caches and NextInt
                    // returning 10, it picks index 1.
                    int rndCache = (pRandom.NextInt() % (trackLayerCacheAvailability.Count));
                    selectedTracklayerCache = trackLayerCacheAvailability[rndCache];

                    TrackQueueItem nextTrackItem = new TrackQueueItem();
                    amountEnqueued++;
                    TrackLayerMeta meta = metaListScratch[nextMeta];
                    nextTrackItem.laneitem = meta.layerPath;
                    nextTrackItem.trackPrefabPath = selectedTracklayerCache.trackPrefabPath;
                    nextTrackItem.themeContext = pThemeContext;
                    nextTrackItem.approxLength = selectedTracklayerCache.trackLength;
                    nextTrackItem.userData = pTrackNodeUserData;
                    pQueue.PushBack(nextTrackItem);
                }
                else
                {
                    // An empty list here means none of this layer's cache keys is in
                    // combinedTrackAvailability, and the call ends with an exception.
                    throw new System.Exception("Expected a TrackLayer to have a valid track at this point in QueueConstruction query");
                }

                if (selectedTracklayerCache != null)
                {
                    lengthEnqueued += selectedTracklayerCache.trackLength;
                }
            }
        }
        else //Tracks only.
        { 
            // Counts items added in this branch and is checked against pQueueTargetCount, playing
            // the role amountEnqueued plays in the lane-item branch.
            int trackQueuedLength = 0;
            int breakoutIter = 0;
            while (true)
            {
                if (pQueueTargetLength != -1)
                {
                    if (lengthEnqueued >= pQueueTargetLength)
                    {
                        break;
                    }
                }

                //We always have at least 1 track, so don't consider adding items above this limit to be an error
                if (pQueueTargetCount != -1)
                {
                    if (trackQueuedLength >= pQueueTargetCount)
                    {
                        break;
                    }
                }

                // Bounds the tracks-only branch at roughly 1000 items, as in the lane-item branch.
                if (breakoutIter++ > 1000)
                {
                    QueueConstructor.LogError("[Track]  Search Breakout:" + breakoutIter, null);
                    break;
                }

                // Walks the dictionary enumerator to a random position. MoveNext runs before the
                // count test: with 3 entries and NextInt 7, randomTrack is 1, the first step lands
                // on entry 0 and decrements it to 0, and the next step lands on entry 1 and stops
                // there. A value of 0 stops on entry 0.
                int randomTrack = (pRandom.NextInt() % combinedTrackAvailability.Count);

                Dictionary<string, QueueConstructor.LayerType>.Enumerator trackIter = combinedTrackAvailability.GetEnumerator();
                while (trackIter.MoveNext() && randomTrack > 0)
                {
                    randomTrack--;
                }

                string candidateTrackPrefabPath = trackIter.Current.Key;
                TrackNodePool pool;
                // The bool result is not checked; the pool found for the path supplies the length.
                pBuilder.TryGetPool(candidateTrackPrefabPath, out pool);

                lengthEnqueued += pool.approxTrackLength;

                trackQueuedLength++;
                TrackQueueItem trackItem = new TrackQueueItem();
                amountEnqueued++;
                trackItem.themeContext = pThemeContext;
                trackItem.trackPrefabPath = candidateTrackPrefabPath;
                trackItem.approxLength = pool.approxTrackLength;
                trackItem.userData = pTrackNodeUserData;

                pQueue.PushBack(trackItem);
            }

        }

        //Apply basemesh and decoration layers for the tracks/currently enqueued items
        tracksAddedScratch.Clear();
        for (int i = 0; i < amountEnqueued; i++)
        {
            //We can only apply baseMeshes for tracks that could be added with lane items, so figure out what tracks to consider first
            string restrictToTrackPath;
            // With pQueue.count 10 and amountEnqueued 4, i from 0 to 3 visits indices 6 to 9.
            int index = pQueue.count - amountEnqueued + i;
            restrictToTrackPath = pQueue[index].trackPrefabPath;

            if (tracksAddedScratch.ContainsKey(restrictToTrackPath))
            {
                continue;
            }
            
            // Restricting to this track path keeps only base-mesh layers that cache this track. No
            // availability dictionary is passed, so the layer-type check is skipped.
            PopulateMetaList(ref metaListScratch, ref metaListRejectionScratch, baseMeshMatrix.layerMetas, pThemeContext,
                             pBaseMeshesRequire, pBaseMeshesExclude, pTrackCatsRequire, pTrackCatsExclude,
                             pLayersRequired, null, restrictToTrackPath, pBaseMeshPathContains, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);

            BrivaRo.Random.FFRandomUtils.Shuffle(pRandom, metaListScratch);

            int nextMeta = 0;
            if (metaListScratch.Count > 0)
            {
                // Layers are dealt round-robin over the items sharing this path. With shuffled
                // layers [X, Y] and three such items, they get X, Y, X.
                for (int j = 0; j < amountEnqueued; j++)
                {
                    //Nb: 'UserData' pool objects only enqueued by name in this class
                    int ind = pQueue.count - amountEnqueued + j;
                    TrackQueueItem trackItem = pQueue[ind];
                    if (trackItem.trackPrefabPath == restrictToTrackPath)
                    {
                        TrackLayerMeta meta = metaListScratch[nextMeta];
                        trackItem.baseMesh = meta.layerPath;
                        if (++nextMeta >= metaListScratch.Count)
                        {
                            nextMeta = 0;
                        }
                    }
                } 
            }
            else if ((pLayersRequired & LayerType.BaseMeshes) == LayerType.BaseMeshes)
            {
                StringBuilder criteriaFail = new StringBuilder(1024);
                criteriaFail.Append("No " + LayerType.BaseMeshes + " layer & Track combination fits requirements. Check track categories, track set, Layer categories, and layer matrix.:\n");

                criteriaFail.Append("\n pThemeContext: " + pThemeContext);
                criteriaFail.Append("\n pQueueTargetLength: " + pQueueTargetLength);
                criteriaFail.Append("\n pQueueTargetCount: " + pQueueTargetCount);
                criteriaFail.Append("\n");
                criteriaFail.Append("\n pTrackCatsRequire: " + pTrackCatsRequire);
                criteriaFail.Append("\n pTrackCatsExclude: " + pTrackCatsExclude);
                criteriaFail.Append("\n");
                criteriaFail.Append("\n pLayersRequired: " + pLayersRequired);
                criteriaFail.Append("\n");
                criteriaFail.Append("\n pLaneItemsRequire: " + pLaneItemsRequire);
                criteriaFail.Append("\n pLaneItemsExclude: " + pLaneItemsExclude);
                criteriaFail.Append("\n pBaseMeshesRequire: " + pBaseMeshesRequire);
                criteriaFail.Append("\n pBaseMeshesExclude: " + pBaseMeshesExclude);
                criteriaFail.Append("\n pDecorationsRequire: " + pDecorationsRequire);
                criteriaFail.Append("\n pDecorationsExclude: " + pDecorationsExclude);
                criteriaFail.Append("\n pBoostLayerRequire: " + pBoostLayerRequire);
                criteriaFail.Append("\n pBoostLayerExclude: " + pBoostLayerExclude);
                criteriaFail.Append("\n");
                criteriaFail.Append("\n pLaneItemNameContains: " + pLaneItemPathContains);
                criteriaFail.Append("\n pRestrictToTrackPath: " + restrictToTrackPath);
                criteriaFail.Append("\n");
                criteriaFail.Append("\n");

                CompileValidRejectReport(ref criteriaFail, baseMeshMatrix.layerMetas, metaListRejectionScratch);

                QueueConstructor.LogError(criteriaFail.ToString(), null);
                inUse = false;
                return 0;
            }
            // Decorations are always attempted. When none match, no error is logged and the items
            // keep whatever decoration value they already had.
            if (true)
            { 
                // No layer path filter is applied to decorations, and decoration categories are
                // checked here only, never during track selection.
                PopulateMetaList(ref metaListScratch, ref metaListRejectionScratch, decorationMatrix.layerMetas,
                                 pThemeContext, pDecorationsRequire, pDecorationsExclude, pTrackCatsRequire, pTrackCatsExclude,
                                 pLayersRequired, pTrackAvailability : null, pRestrictToTrackPath : restrictToTrackPath,
                                 pLayerPathContains : null, pSlowDescriptiveErrors : (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);

                BrivaRo.Random.FFRandomUtils.Shuffle(pRandom, metaListScratch);

                nextMeta = 0;
                if (metaListScratch.Count > 0)
                {
                    for (int j = 0; j < amountEnqueued; j++)
                    {
                        //Nb: 'UserData' pool objects only enqueued by name in this class
                        int ind = pQueue.count - amountEnqueued + j;
                        TrackQueueItem trackItem = pQueue[ind];
                        if (trackItem.trackPrefabPath == restrictToTrackPath)
                        {
                            TrackLayerMeta meta = metaListScratch[nextMeta];
                            trackItem.decoration = meta.layerPath;
                            if (++nextMeta >= metaListScratch.Count)
                            {
                                nextMeta = 0;
                            }
                        }
                    }
                }
            }
            if (true)
            { 
                // Boost layers follow the same round-robin rule as decorations, also with no error
                // when none match.
                PopulateMetaList(ref metaListScratch, ref metaListRejectionScratch, boostLayerMatrix.layerMetas, pThemeContext,
                                 pBoostLayerRequire, pBoostLayerExclude, pTrackCatsRequire, pTrackCatsExclude, pLayersRequired,
                                 pTrackAvailability : null, pRestrictToTrackPath : restrictToTrackPath, pLayerPathContains : null, pSlowDescriptiveErrors : (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);

                BrivaRo.Random.FFRandomUtils.Shuffle(pRandom, metaListScratch);

                nextMeta = 0;
                if (metaListScratch.Count > 0)
                {
                    for (int j = 0; j < amountEnqueued; j++)
                    {
                        //Nb: 'UserData' pool objects only enqueued by name in this class
                        int ind = pQueue.count - amountEnqueued + j;
                        TrackQueueItem trackItem = pQueue[ind];
                        if (trackItem.trackPrefabPath == restrictToTrackPath)
                        {
                            TrackLayerMeta meta = metaListScratch[nextMeta];
                            trackItem.boostLayer = meta.layerPath;
                            if (++nextMeta >= metaListScratch.Count)
                            {
                                nextMeta = 0;
                            }
                        }
                    }
                }
            }
            // Marks the path as done, so later items with the same path are skipped by the check
            // at the top of the loop.
            tracksAddedScratch.Add(restrictToTrackPath, 0);
        }
        inUse = false;
        // Only reached when every pass completed, so the counter grows by exactly the number of
        // items pushed in this call.
        pTracksAdded += amountEnqueued;
        return lengthEnqueued;
    }

    /// <summary>
    /// Only whether pObject is non-null is passed on, not the object itself; every call in this
    /// class passes null.
    /// </summary>
    public static void LogError(string pMessage, Object pObject = null)
    {
        MoonBug.LogError(pMessage, null != pObject);
    }

    /// <summary>
    /// Appends to pResults two sections, accepted and rejected layers, each with a count over the
    /// total. It reads pRejections by the same index as pMeta, so it must receive the rejection
    /// list most recently filled from that same meta list. Every caller here meets this, because
    /// each pairs the matrix with the PopulateMetaList call that just ran on it.
    /// </summary>
    private static void CompileValidRejectReport(ref StringBuilder pResults, List<TrackLayerMeta> pMeta, List<LayerRejection> pRejections)
    {
        StringBuilder validResults = new StringBuilder(1024);
        StringBuilder rejectResults = new StringBuilder(1024);
        int validCount = 0;
        int rejectCount = 0;
        for (int i = 0; i < pMeta.Count; i++)
        {
            StringBuilder target;
            if (pRejections[i] == 0)
            {
                target = validResults;
                validCount++;
            }
            else
            {
                target = rejectResults;
                rejectCount++;
            }

            // Each line starts with the index padded to three digits, so entry 7 prints as 007,
            // followed by the layer path.
            target.Append("\n  " + i.ToString("d3") + " " + pMeta[i].layerPath);
            if (pRejections[i] != 0)
            {
                // Pads rejected lines so the flags start near column 100; a path of length 30 gets
                // 70 spaces, and a path of 100 or more characters gets none.
                int spaces = 100 - pMeta[i].layerPath.Length;
                while (spaces-- > 0)
                {
                    target.Append(" ");
                }
                target.Append(pRejections[i]);
            }
        }

        // Produces headers such as "Valid 3/10 :" followed by the accepted lines.
        pResults.AppendFormat("\n\nValid {0}/{1} :", validCount, pMeta.Count);
        pResults.Append(validResults);

        pResults.AppendFormat("\n\nRejections{0}/{1} :", rejectCount, pMeta.Count);
        pResults.Append(rejectResults);
    }
}
