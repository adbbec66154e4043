/*
 * An obsolete, empty collision type that adds nothing to the base class.
 */
using System;

[Obsolete]
public class GrindObjectCollision : TrackObjectCollision
{
}
