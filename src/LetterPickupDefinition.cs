/*
 * Declares a letter pickup definition that adds nothing to FFPickupDefinition.
 */
using UnityEngine;
using BrivaRo.PickupManager;

public class LetterPickupDefinition : FFPickupDefinition
{
}
