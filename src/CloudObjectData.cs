/*
 * Track object data type that adds no members of its own.
 */
using UnityEngine;

public class CloudObjectData : TrackObjectData
{
}
