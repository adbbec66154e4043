/*
 * Serializable description of one track section: a name, an ignore flag, a repeat count, lane item
 * prefab paths, and track category flags to require and to exclude.
 */
using UnityEngine;

[System.Serializable]
public class TrackSectionData
{
    public string      name;
    public bool ignore = false;

    public int repeatLaneItems;

    [ResourceMan.ResManAsset("Prefabs/Track Layers/LaneItems/", ".prefab")]
    public string[] laneItems;
    public Criteria laneItemCriteria;

    [System.Serializable]
    public class Criteria
    {
        [EnumFlags(typeof(TrackCategory))]
        public TrackCategory trackCatsRequire;
        [EnumFlags(typeof(TrackCategory))]
        public TrackCategory trackCatsExclude;
    }
}
