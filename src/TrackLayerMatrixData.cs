/*
 * Stores an editable table of layers against track sets. Each track set is a named list of track
 * prefab paths, and each layer holds one enabled flag per track set. The track-set edit methods
 * keep every layer's flag list aligned by index. Layer lookups go through a map built on demand.
 * Validation throws when a layer's flag count differs from the number of track sets.
 */
using UnityEngine;

using System.Collections.Generic;

public class TrackLayerMatrixData : MonoBehaviour, ValidationUtility.IValidatable
{
    [System.Serializable]
    public class LayerEntry
    {
        [ResourceMan.ResManAsset("Prefabs/Track Layers/", ".prefab")]
        public string trackLayerPath;
        public bool ignoreLayer;
        /// <summary>
        /// enabled[k] refers to trackSets[k].
        /// </summary>
        public List<bool> enabled = new List<bool>();
    }

    [System.Serializable]
    public class TrackSetEntry
    {
        public string name;
        [ResourceMan.ResManAsset("Prefabs/Track Prefabs", ".prefab")]
        public List<string> tracks = new List<string>();
    }

    [HideInInspector]
    public List<TrackSetEntry> trackSets = new List<TrackSetEntry>();

    [HideInInspector]
    public List<LayerEntry> layers = new List<LayerEntry>();
    private Dictionary<string, LayerEntry> layersMap;

    public void AddTrackSet(TrackSetEntry pTrack)
    {
        // Appending goes through InsertTrackSet, so every layer gains a flag too.
        InsertTrackSet(trackSets.Count, pTrack);
    }

    /// <summary>
    /// The new column starts disabled for every layer. pIndex must be between 0 and Count, or
    /// List.Insert throws.
    /// </summary>
    public void InsertTrackSet(int pIndex, TrackSetEntry pTrack)
    {
        trackSets.Insert(pIndex, pTrack);
        for (int i = 0; i < layers.Count; i++)
        {
            LayerEntry layer = layers[i];
            layer.enabled.Insert(pIndex, false);
        }
    }

    public void RemoveTrackSet(int pIndex)
    {
        trackSets.RemoveAt(pIndex);
        for (int i = 0; i < layers.Count; i++)
        {
            LayerEntry layer = layers[i];
            layer.enabled.RemoveAt(pIndex);
        }
    }

    /// <summary>
    /// Swapping the flags as well keeps each layer's settings with the track set that moved.
    /// </summary>
    public void SwapTrackSet(int pIndexA, int pIndexB)
    {
        TrackSetEntry temp = trackSets[pIndexA];
        trackSets[pIndexA] = trackSets[pIndexB];
        trackSets[pIndexB] = temp;
        for (int i = 0; i < layers.Count; i++)
        {
            LayerEntry layer = layers[i];
            bool temp2 = layer.enabled[pIndexA];
            layer.enabled[pIndexA] = layer.enabled[pIndexB];
            layer.enabled[pIndexB] = temp2;
        }
    }

    public LayerEntry FindLayerEntry(string pTrackLayerPath)
    {
        // The map is built on first use and cleared by AddLayer and RemoveLayer, so it is rebuilt
        // after edits. A duplicate layer path makes Add throw.
        if (layersMap == null)
        {
            layersMap = new Dictionary<string, LayerEntry>();
            for (int i = 0; i < layers.Count; i++)
            {
                layersMap.Add(layers[i].trackLayerPath, layers[i]);
            }
        }

        LayerEntry n;
        if (layersMap.TryGetValue(pTrackLayerPath, out n))
        { return n; }
        else
        { return null; }
    }

    public void AddLayer(string pTrackLayerPath)
    {
        LayerEntry result = new LayerEntry();
        result.trackLayerPath = pTrackLayerPath;
        // The list is pre-sized and filled with false, one flag per existing track set.
        result.enabled = new List<bool>(trackSets.Count);
        while (result.enabled.Count < trackSets.Count)
        {
            result.enabled.Add(false);
        }
        layers.Add(result);
        layersMap = null;
    }

    public void RemoveLayer(LayerEntry entry)
    {
        // Remove deletes only the first matching reference and does nothing if the entry is
        // absent.
        layers.Remove(entry);
        layersMap = null;
    }

    public List<string> GetTracksForLayer(string pLayerPath)
    {
        LayerEntry layerEntry = FindLayerEntry(pLayerPath);
        List<string> result = new List<string>();
        // An ignored layer gets an empty list.
        if (layerEntry.ignoreLayer)
        { return result; }

        for (int j = 0; j < trackSets.Count; j++)
        {
            TrackSetEntry trackSetEntry = trackSets[j];
            if (layerEntry.enabled[j])
            {
                // A track listed in several enabled sets appears once per set.
                result.AddRange(trackSetEntry.tracks);
            }
        }

        return result;
    }

    public Dictionary<string, List<string>> GetTracksForAllLayers()
    {
        Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
        for (int i = 0; i < layers.Count; i++)
        {
            List<string> layerTracks = GetTracksForLayer(layers[i].trackLayerPath);
            result.Add(layers[i].trackLayerPath, layerTracks);
        }
        return result;
    }

    public void RunValidation()
    {
        ValidateEntryCount();
    }

    public void ValidateEntryCount()
    {
        if (layers == null)
        { return; }
        for (int i = 0; i < layers.Count; i++)
        {
            if (layers[i].enabled.Count != trackSets.Count)
            {
                // The exception is thrown for the first layer whose flag count does not match.
                throw new ValidationException("Track Set number(" + trackSets.Count + ") does not match Layer entry information (" + layers[i].enabled.Count + ")! Has SVN been merged? You will need to revert any merge, and re-apply your changes.", gameObject);
            }
        }
    }
}
