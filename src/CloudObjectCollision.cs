/*
 * Marks a cloud's collision setup and adds nothing to the base track collision.
 */
using UnityEngine;

public class CloudObjectCollision : TrackObjectCollision
{

}
