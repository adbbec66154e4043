/*
 * Empty PropertyAttribute that serves only as a marker for a custom property drawer to target.
 */
using UnityEngine;

public class TrackParticleName : PropertyAttribute { }
