/*
 * An empty model type; all of its behaviour comes from the base model.
 */
using UnityEngine;

public class LaneWalkerModel : TrackObjectModel
{

}
