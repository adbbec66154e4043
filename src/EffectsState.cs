/*
 * Holds one serializable set of scene look settings (two fog layers, cloud fog, background mode
 * with a sky gradient, camera clear color and bloom) and pushes it to the renderer. CopyFrom or
 * the public Lerp fill an instance, the latter blending two other instances field by field.
 * ApplyLerped then writes the result to the curved-world fog controller, Unity's RenderSettings
 * and the bloom effect. Through ApplySkybox it also sets the main camera and a one-pixel-wide
 * gradient texture. The camera and fog controller are reached through the CameraController
 * singleton, which must exist whenever the apply methods run.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class EffectsState
{
	public bool audioChange;

	public bool renderChange;

	public bool fogActive;

	public Color fogColor;

	public float fogDensity;

	public float fogStart;

	public float fogEnd;

	public Color fog2Color;

	public float fog2Density;

	public float fog2Start;

	public float fog2End;

	public float cloudFogDensity;

	public float cloudFogStart;

	public float cloudFogEnd;

	public eBackground backgroundMode;

	public Gradient skyQuadGradient;

	public Material skyBoxMaterial;

	public Color cameraClearColor;

	[UnityEngine.Serialization.FormerlySerializedAs("bloomThresholdMin")]
	public float bloomThreshold;

	[UnityEngine.Serialization.FormerlySerializedAs("bloomIntensityMin")]
	public float bloomIntensity;

	public AnimationCurve BloomCurve;

	public float bloomTime;

	/// <summary>
	/// Runtime-only reference, excluded from serialization and written by neither CopyFrom nor
	/// Lerp.
	/// </summary>
	[NonSerialized]
	public AssetPool p_CloudsPool;

	/// <summary>
	/// Number of evenly spaced keys the gradient Lerp writes, one at each time i/7.
	/// </summary>
	private const int kGradient_MaxKeys = 8;

	private const int kGradientTextureHeight = 32;

	[UnityEngine.Serialization.FormerlySerializedAs("zoneName")]
	public string effectName;

	public TransitionData[] transitions = new TransitionData[0];

	public enum eBackground
	{
		SkyQuad,
		SkyBox,
		SkyCamera
	}

	/// <summary>
	/// Builds a new Gradient holding the source's color and alpha keys; a null source throws
	/// because its keys are read directly.
	/// </summary>
	public static Gradient GradientCopy(Gradient source)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(source.colorKeys, source.alphaKeys);
		return gradient;
	}

	/// <summary>
	/// Copies every setting except transitions and p_CloudsPool; the sky gradient becomes a new
	/// Gradient object, while skyBoxMaterial and BloomCurve stay shared references to the source's
	/// objects.
	/// </summary>
	public void CopyFrom(EffectsState pSource)
	{
		effectName = pSource.effectName;
		audioChange = pSource.audioChange;
		renderChange = pSource.renderChange;
		fogActive = pSource.fogActive;
		fogColor = pSource.fogColor;
		fogDensity = pSource.fogDensity;
		fogStart = pSource.fogStart;
		fogEnd = pSource.fogEnd;
		fog2Color = pSource.fog2Color;
		fog2Density = pSource.fog2Density;
		fog2Start = pSource.fog2Start;
		fog2End = pSource.fog2End;
		cloudFogDensity = pSource.cloudFogDensity;
		cloudFogStart = pSource.cloudFogStart;
		cloudFogEnd = pSource.cloudFogEnd;
		backgroundMode = pSource.backgroundMode;
		skyQuadGradient = GradientCopy(pSource.skyQuadGradient);
		skyBoxMaterial = pSource.skyBoxMaterial;
		cameraClearColor = pSource.cameraClearColor;
		bloomThreshold = pSource.bloomThreshold;
		bloomIntensity = pSource.bloomIntensity;
		BloomCurve = pSource.BloomCurve;
		bloomTime = pSource.bloomTime;
	}

	/// <summary>
	/// Returns a fresh gradient for any t: a copy of an endpoint when t is outside (0,1), otherwise
	/// eight keys at times 0, 1/7, ... 1, each blending both gradients sampled at that time.
	/// Example: at t = 0.5 the key at time 3/7 lies halfway between start.Evaluate(3/7) and
	/// end.Evaluate(3/7).
	/// </summary>
	private Gradient Lerp(Gradient start, Gradient end, float t, bool useHSBColorLerp)
	{
		if (t <= 0f)
		{
			return Copy(start);
		}
		if (t >= 1f)
		{
			return Copy(end);
		}
		GradientColorKey[] lColourKeys = new GradientColorKey[kGradient_MaxKeys];
		GradientAlphaKey[] lAlphaKeys = new GradientAlphaKey[kGradient_MaxKeys];
		for (int i = 0; i < kGradient_MaxKeys; i++)
		{
			float lTime = (float)i / 7f;
			Color32 color = LerpColour(start.Evaluate(lTime), end.Evaluate(lTime), t, useHSBColorLerp);
			lColourKeys[i] = new GradientColorKey(color, lTime);
			lAlphaKeys[i] = new GradientAlphaKey(color.a, lTime);
		}
		Gradient gradient = new Gradient();
		gradient.SetKeys(lColourKeys, lAlphaKeys);
		return gradient;
	}

	private Gradient Copy(Gradient source)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(source.colorKeys, source.alphaKeys);
		return gradient;
	}

	/// <summary>
	/// Between the endpoints (t not about 0 or 1) the result is on if either side is on, so a
	/// feature stays enabled for the whole blend.
	/// </summary>
	private bool Lerp(bool start, bool end, float t)
	{
		if (Mathf.Approximately(t, 0f))
		{
			return start;
		}
		if (Mathf.Approximately(t, 1f))
		{
			return end;
		}
		return start || end;
	}

	/// <summary>
	/// Keeps the start string for the whole blend and switches to end only when t is about 1.
	/// </summary>
	private string Lerp(string start, string end, float t)
	{
		if (Mathf.Approximately(t, 0f))
		{
			return start;
		}
		if (Mathf.Approximately(t, 1f))
		{
			return end;
		}
		return start;
	}

	/// <summary>
	/// Blends in hue, saturation and brightness space when useHSBColorLerp is set, otherwise
	/// channel by channel in RGB, where Color.Lerp clamps t to 0..1.
	/// </summary>
	public static Color LerpColour(Color start, Color end, float t, bool useHSBColorLerp)
	{
		if (useHSBColorLerp)
		{
			return HSBColor.ToColor(HSBColor.Lerp(new HSBColor(start), new HSBColor(end), t));
		}
		return Color.Lerp(start, end, t);
	}

	/// <summary>
	/// Overwrites this instance with a blend of start and end: fog, cloud fog and clear color
	/// follow t, while bloom threshold and intensity follow the separate bloomT. fogActive,
	/// effectName, the change flags, skyBoxMaterial, BloomCurve and bloomTime are not written and
	/// keep whatever this instance held.
	/// </summary>
	public void Lerp(EffectsState start, EffectsState end, float t, float bloomT, bool useHSBColorLerp)
	{
		fogColor = LerpColour(start.fogColor, end.fogColor, t, useHSBColorLerp);
		fogDensity = Mathf.Lerp(start.fogDensity, end.fogDensity, t);
		fogStart = Mathf.Lerp(start.fogStart, end.fogStart, t);
		fogEnd = Mathf.Lerp(start.fogEnd, end.fogEnd, t);
		fog2Color = LerpColour(start.fog2Color, end.fog2Color, t, useHSBColorLerp);
		fog2Density = Mathf.Lerp(start.fog2Density, end.fog2Density, t);
		fog2Start = Mathf.Lerp(start.fog2Start, end.fog2Start, t);
		fog2End = Mathf.Lerp(start.fog2End, end.fog2End, t);
		cloudFogDensity = Mathf.Lerp(start.cloudFogDensity, end.cloudFogDensity, t);
		cloudFogStart = Mathf.Lerp(start.cloudFogStart, end.cloudFogStart, t);
		cloudFogEnd = Mathf.Lerp(start.cloudFogEnd, end.cloudFogEnd, t);
		// SkyQuad wins whenever either side uses it, so the gradient background stays up through a
		// switch to or from it; between other modes the end mode takes over only at t exactly 1.
		if (start.backgroundMode == eBackground.SkyQuad || end.backgroundMode == eBackground.SkyQuad)
		{
			backgroundMode = eBackground.SkyQuad;
		}
		else if (t == 1f)
		{
			backgroundMode = end.backgroundMode;
		}
		else
		{
			backgroundMode = start.backgroundMode;
		}
		// The gradient is blended only when both sides are SkyQuad; if just one side is, its
		// gradient is copied unblended, and if neither is, skyQuadGradient keeps its previous
		// value.
		if (start.backgroundMode == eBackground.SkyQuad && end.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = Lerp(start.skyQuadGradient, end.skyQuadGradient, t, useHSBColorLerp);
		}
		else if (start.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = Copy(start.skyQuadGradient);
		}
		else if (end.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = Copy(end.skyQuadGradient);
		}
		cameraClearColor = LerpColour(start.cameraClearColor, end.cameraClearColor, t, useHSBColorLerp);
		bloomThreshold = Mathf.Lerp(start.bloomThreshold, end.bloomThreshold, bloomT);
		bloomIntensity = Mathf.Lerp(start.bloomIntensity, end.bloomIntensity, bloomT);
	}

	/// <summary>
	/// Resizes the texture to one column of pDimensions pixels if needed so the pixel array fits.
	/// Sample i reads the gradient at 1 - i/(n-1): with 32 pixels, index 0 gets time 1 and index 31
	/// gets time 0.
	/// </summary>
	private static void SetGradientTexture(Texture2D pTexture, Gradient pGradient, int pDimensions)
	{
		Color[] lPixels = new Color[pDimensions];
		if (pTexture.height != pDimensions || pTexture.width != 1)
		{
			pTexture.Resize(1, pDimensions);
		}
		for (int i = 0; i < pDimensions; i++)
		{
			lPixels[i] = pGradient.Evaluate(1f - (float)i / ((float)pDimensions - 1f));
		}
		pTexture.SetPixels(lPixels);
		pTexture.Apply(updateMipmaps: false);
	}

	/// <summary>
	/// The gradient texture is refreshed for every mode; the gradient object is shown only for
	/// SkyQuad, where the camera clears to the solid cameraClearColor behind it.
	/// </summary>
	public void ApplySkybox(GameObject pSkyCameraRoot, Texture2D pGradientTexture)
	{
		SetGradientTexture(pGradientTexture, skyQuadGradient, kGradientTextureHeight);
		switch (backgroundMode)
		{
		case eBackground.SkyQuad:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.SolidColor;
			break;
		case eBackground.SkyBox:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.Skybox;
			break;
		case eBackground.SkyCamera:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.Depth;
			break;
		}
		SingletonMonoBehaviour<CameraController>.Instance.mainCameraSkyGradient.SetActive(backgroundMode == eBackground.SkyQuad);
	}

	/// <summary>
	/// Fog goes both to the curved-world controller, with UpdateShaderValues called once every
	/// field is set, and to Unity's built-in linear fog. Bloom is turned on only at HIGH
	/// performance level and off otherwise, and a null pBloomTarget skips bloom entirely.
	/// </summary>
	public void ApplyLerped(GameObject pSkyCameraRoot, BloomOptimized pBloomTarget, Texture2D pGradientTexture)
	{
		HugoCurvedWorldController curvedWorldController = SingletonMonoBehaviour<CameraController>.Instance.CurvedWorldController;
		curvedWorldController.enableFog = fogActive;
		curvedWorldController.enableFog = fogActive;
		curvedWorldController._V_CW_Fog_Color_GLOBAL = fogColor;
        curvedWorldController._V_CW_Fog_Density_GLOBAL = fogDensity;
        curvedWorldController._V_CW_Fog_Start_GLOBAL = fogStart;
        curvedWorldController._V_CW_Fog_End_GLOBAL = fogEnd;
        curvedWorldController._Fog_2_Color_GLOBAL = fog2Color;
        curvedWorldController._Fog_2_Density_GLOBAL = fog2Density;
        curvedWorldController._Fog_2_Start_GLOBAL = fog2Start;
        curvedWorldController._Fog_2_End_GLOBAL = fog2End;
        curvedWorldController._Cloud_Fog_Density_GLOBAL = cloudFogDensity;
        curvedWorldController._Cloud_Fog_Start_GLOBAL = cloudFogStart;
        curvedWorldController._Cloud_Fog_End_GLOBAL = cloudFogEnd;
        curvedWorldController.UpdateShaderValues();
        RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.backgroundColor = cameraClearColor;
		if (pBloomTarget != null)
		{
			if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
			{
				pBloomTarget.enabled = true;
				pBloomTarget.threshold = bloomThreshold;
				pBloomTarget.intensity = bloomIntensity;
			}
			else
			{
				pBloomTarget.enabled = false;
			}
		}
		ApplySkybox(pSkyCameraRoot, pGradientTexture);
	}
}
