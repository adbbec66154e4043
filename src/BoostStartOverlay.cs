/*
 * An empty UIScreen subclass; all its behaviour comes from the base type.
 */
using UnityEngine;

public class BoostStartOverlay : UIScreen {

}
