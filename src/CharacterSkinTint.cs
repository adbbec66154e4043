/*
 * Stores two inspector-set Unity colours, a main one and a shade one.
 */
using UnityEngine;

public class CharacterSkinTint : MonoBehaviour 
{
    public Color m_Colour;
    public Color m_ShadeColour;
}
