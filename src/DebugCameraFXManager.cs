/*
 * Cycles camera image filters on the main camera for debugging. Start adds one disabled component
 * for each type name in AllFilters and registers an F7 debug function. That function flips a flag,
 * re-registers itself with an updated ON/OFF label, and shows or hides the filter debug panel.
 * NextFilter and PrevFilter step a wrapping index through the list, disabling the previous filter
 * and enabling the new one, and ClearFilter disables whichever filter is on. These calls look
 * components up on Camera.main by the same names, so they rely on Start having run with that
 * camera.
 */
using UnityEngine;

public class DebugCameraFXManager : SingletonMonoBehaviour<DebugCameraFXManager> 
{	
	/// <summary>
	/// Only drives the F7 label and the panel visibility; it does not enable or disable any filter.
	/// </summary>
	bool m_IsActive;
	
	/// <summary>
	/// Array order is the cycling order; each entry is used both as a type name for AddComponent
	/// and as a component name for GetComponent.
	/// </summary>
	string[] AllFilters = new string[]
	{
		"CameraFilterPack_AAA_SuperHexagon",
		"CameraFilterPack_AAA_WaterDrop",
		"CameraFilterPack_Blur_Bloom",
		"CameraFilterPack_Blur_Blurry",
		"CameraFilterPack_Blur_DitherOffset",
		"CameraFilterPack_Blur_Dithering2x2",
		"CameraFilterPack_Blur_Focus",
		"CameraFilterPack_Blur_GaussianBlur",
		"CameraFilterPack_Blur_Movie",
		"CameraFilterPack_Blur_Noise",
		"CameraFilterPack_Blur_Regular",
		"CameraFilterPack_Blur_Steam",
		"CameraFilterPack_Color_BrightContrastSaturation",
		"CameraFilterPack_Color_Chromatic_Aberration",
		"CameraFilterPack_Color_Contrast",
		"CameraFilterPack_Color_GrayScale",
		"CameraFilterPack_Color_Invert",
		"CameraFilterPack_Color_Noise",
		"CameraFilterPack_Color_RGB",
		"CameraFilterPack_Color_Sepia",
		"CameraFilterPack_Color_Switching",
		"CameraFilterPack_Colors_Brightness",
		"CameraFilterPack_Colors_HSV",
		"CameraFilterPack_Colors_HUE_Rotate",
		"CameraFilterPack_Colors_Threshold",
		"CameraFilterPack_Distortion_BigFace",
		"CameraFilterPack_Distortion_BlackHole",
		"CameraFilterPack_Distortion_Dream",
		"CameraFilterPack_Distortion_Dream2",
		"CameraFilterPack_Distortion_FishEye",
		"CameraFilterPack_Distortion_Flag",
		"CameraFilterPack_Distortion_Half_Sphere",
		"CameraFilterPack_Distortion_Heat",
		"CameraFilterPack_Distortion_Lens",
		"CameraFilterPack_Distortion_Noise",
		"CameraFilterPack_Distortion_Water_Drop",
		"CameraFilterPack_Distortion_Wave_Horizontal",
		"CameraFilterPack_Drawing_CellShading",
		"CameraFilterPack_Drawing_CellShading2",
		"CameraFilterPack_Drawing_Comics",
		"CameraFilterPack_Drawing_Crosshatch",
		"CameraFilterPack_Drawing_Halftone",
		"CameraFilterPack_Drawing_Laplacian",
		"CameraFilterPack_Drawing_Manga",
		"CameraFilterPack_Drawing_Manga2",
		"CameraFilterPack_Drawing_Manga3",
		"CameraFilterPack_Drawing_Manga4",
		"CameraFilterPack_Drawing_Manga5",
		"CameraFilterPack_Drawing_Manga_Color",
		"CameraFilterPack_Drawing_Toon",
		"CameraFilterPack_Edge_BlackLine",
		"CameraFilterPack_Edge_Edge_filter",
		"CameraFilterPack_Edge_Golden",
		"CameraFilterPack_Edge_Neon",
		"CameraFilterPack_Edge_Sigmoid",
		"CameraFilterPack_Edge_Sobel",
		"CameraFilterPack_FX_8bits",
		"CameraFilterPack_FX_8bits_gb",
		"CameraFilterPack_FX_Ascii",
		"CameraFilterPack_FX_Dot_Circle",
		"CameraFilterPack_FX_Drunk",
		"CameraFilterPack_FX_Funk",
		"CameraFilterPack_FX_Grid",
		"CameraFilterPack_FX_Hexagon",
		"CameraFilterPack_FX_Hexagon_Black",
		"CameraFilterPack_FX_InverChromiLum",
		"CameraFilterPack_FX_Mirror",
		"CameraFilterPack_FX_Psycho",
		"CameraFilterPack_FX_Spot",
		"CameraFilterPack_FX_ZebraColor",
		"CameraFilterPack_FX_superDot",
		"CameraFilterPack_Oculus_NightVision1",
		"CameraFilterPack_Oculus_NightVision2",
		"CameraFilterPack_Oculus_NightVision3",
		"CameraFilterPack_Pixelisation_OilPaint",
		"CameraFilterPack_Pixelisation_OilPaintHQ",
		"CameraFilterPack_Sharpen_Sharpen",
		"CameraFilterPack_TV_50",
		"CameraFilterPack_TV_80",
		"CameraFilterPack_TV_ARCADE",
		"CameraFilterPack_TV_Artefact",
		"CameraFilterPack_TV_Chromatical",
		"CameraFilterPack_TV_CompressionFX",
		"CameraFilterPack_TV_Distorted",
		"CameraFilterPack_TV_Old",
		"CameraFilterPack_TV_Old_Movie",
		"CameraFilterPack_TV_PlanetMars",
		"CameraFilterPack_TV_Posterize",
		"CameraFilterPack_TV_Rgb",
		"CameraFilterPack_TV_Vcr",
		"CameraFilterPack_TV_Video3D",
		"CameraFilterPack_TV_Videoflip",
		"CameraFilterPack_TV_Vintage"
	};

	/// <summary>
	/// -1 means no filter is enabled; otherwise it is an index into AllFilters.
	/// </summary>
	int _currentFilter = -1;

	void Start()
	{
		if(Camera.main != null && Camera.main.transform != null && Camera.main.transform.gameObject != null)
		{
			for (int i = 0; i < AllFilters.Length; i++) 
			{
				// Type.GetType with a plain name only searches the calling assembly and the core
				// library, so each filter type must be found there.
				Behaviour b = (Behaviour) Camera.main.transform.gameObject.AddComponent (System.Type.GetType(AllFilters[i]));
				b.enabled = false;
			}

			// The label is fixed at registration, so it reads OFF at startup.
			MoonBug.AddFunction(MoonBug.Function.F7, "Camera Filter Test: "+( m_IsActive ? "ON" : "OFF"), ToggleFilterTest);
		}
	}

	void ToggleFilterTest()
	{
		m_IsActive = !m_IsActive;
		// Removed and added again because only registration sets the label text.
		MoonBug.RemoveFunction(MoonBug.Function.F7);
		MoonBug.AddFunction(MoonBug.Function.F7, "Camera Filter Test: "+( m_IsActive ? "ON" : "OFF"), ToggleFilterTest);

		UI.Instance.DisplayPanel("CameraFXDebug", m_IsActive);
	}

	// Update is called once per frame
	void Update () 
	{

	}

	/// <summary>
	/// From -1 this selects index 0; from the last index it wraps back to 0.
	/// </summary>
	public void NextFilter()
	{
		DisableCurrentFilter();
		_currentFilter++;
		if (_currentFilter >= AllFilters.Length)
			_currentFilter = 0;
		
		Behaviour T1 = (Behaviour) Camera.main.transform.gameObject.GetComponent (AllFilters[_currentFilter]);
		T1.enabled = true;
	}
	
	public void PrevFilter()
	{
		DisableCurrentFilter();
		// From -1 the index becomes -2 and wraps to the last filter, so the first press selects
		// the final entry.
		_currentFilter--;
		if (_currentFilter < 0)
			_currentFilter = AllFilters.Length - 1;
		
		Behaviour T1 = (Behaviour) Camera.main.transform.gameObject.GetComponent (AllFilters[_currentFilter]);
		T1.enabled = true;
	}
	
	public void ClearFilter()
	{
		DisableCurrentFilter();
		_currentFilter = -1;
	}
	
	void DisableCurrentFilter()
	{
		// The range check skips the -1 state, so Clear, Next and Prev all work before any filter
		// has been chosen.
		if (_currentFilter >= 0 && _currentFilter < AllFilters.Length)
		{
			Behaviour T1 = (Behaviour) Camera.main.transform.gameObject.GetComponent (AllFilters[_currentFilter]);
			T1.enabled = false;
		}
	}
}
