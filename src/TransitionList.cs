/*
 * Serializable settings for a zone transition: whether audio changes and which music and ambient
 * tracks to use, and whether rendering changes. It also holds two fog setups, a sky quad material
 * and UV placement, the camera clear colour, and a bloom range with its curve and timing.
 * TransitionData pairs a length in meters with a curve.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TransitionData
{
	public float lengthMeters;
	public AnimationCurve transitionCurve;
};

[System.Serializable]
public class TransitionList
{
	public string zoneName;

	//--- Audio settings
	public bool audioChange;
	public MusicBehaviour.eMusic m_Music;
	public MusicBehaviour.eAmbient m_Ambient;

	//--- Rendered Settings
	public bool renderChange;
	//---- Fog1
	public bool fogActive;
	public Color fogColor;
	public float	fogDensity;
	public float	fogStart;
	public float	fogEnd;
	//--- Fog2
	public Color fog2Color;
	public float fog2Density;
	public float fog2Start;
	public float fog2End;
	//--- Sky Quad
	public Material skyQuadMaterial;
	/// <summary>
	/// Tiling starts at one, so a new entry shows the sky texture unscaled.
	/// </summary>
	public Vector2 skyQuadUVTiling = Vector2.one;
	public Vector2 skyQuadUVOffset;
	//--- Ambient
	[Obsolete]
	public Color ambientLightColor;
	//--- Camera
	public Color cameraClearColor;
	//--- Bloom settings
	public float bloomThresholdMin;
	public float bloomIntensityMin;
	public float bloomThresholdMax;
	public float bloomIntensityMax;
	public bool undergroundBool;
	public AnimationCurve BloomCurve;
	public float bloomTime;

	/// <summary>
	/// Copies every field, including the obsolete ambient colour. The material and curves are
	/// shared references, so editing them through one list changes the other.
	/// </summary>
	public void CopyFrom(TransitionList pList)
	{
		zoneName = pList.zoneName;
		//--- Audio settings
		audioChange = pList.audioChange;
		renderChange = pList.renderChange;
		fogActive = pList.fogActive;
		//--- Fog 
		fogColor = pList.fogColor;
		fogDensity = pList.fogDensity;
		fogStart = pList.fogStart;
		fogEnd = pList.fogEnd;
		//--- Fog 2
		fog2Color = pList.fog2Color;
		fog2Density = pList.fog2Density;
		fog2Start = pList.fog2Start;
		fog2End = pList.fog2End;
		//--- Sky Quad
		skyQuadMaterial = pList.skyQuadMaterial;
		skyQuadUVTiling = pList.skyQuadUVTiling;
		skyQuadUVOffset = pList.skyQuadUVOffset;
		//--- Ambient
		ambientLightColor = pList.ambientLightColor;
		//--- Camera
		cameraClearColor = pList.cameraClearColor;
		//--- Bloom settings
		bloomThresholdMin = pList.bloomThresholdMin;
		bloomIntensityMin = pList.bloomIntensityMin;
		bloomThresholdMax = pList.bloomThresholdMax;
		bloomIntensityMax = pList.bloomIntensityMax;
		undergroundBool = pList.undergroundBool;
		BloomCurve = pList.BloomCurve;
		bloomTime = pList.bloomTime;
		//--- Music
		m_Music = pList.m_Music;
		m_Ambient = pList.m_Ambient;
	}
	//---------------------------------------------------------------------------
};
