/*
 * Serializable foreground and background colour pair, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ColourData
{
	public Color		FgColor;
	public Color		BgColor;
}
