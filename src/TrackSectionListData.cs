/*
 * Component holding an array of track sections plus a repeat count.
 */
using UnityEngine;

public class TrackSectionListData : MonoBehaviour
{
    public TrackSectionData[] sections;
    public int repeatListCount;
}
