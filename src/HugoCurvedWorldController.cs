/*
 * Extends the curved-world global controller to push extra fog, cloud-fog and camera bend values
 * to all shaders as globals, and keeps a quality keyword and a height-based fog gradient scale in
 * sync each frame. Start resolves the bend property ID and pushes every value once. LateUpdate
 * then re-sends the bend offset only when it changes and recomputes the gradient scale from the
 * main camera's height.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class HugoCurvedWorldController : CurvedWorld_GlobalController {
    public const bool SkyGradientEnabled = true;

	[HideInInspector] public Color _Fog_2_Color_GLOBAL;
	[HideInInspector] public float _Fog_2_Density_GLOBAL;
	[HideInInspector] public float _Fog_2_Start_GLOBAL;
	[HideInInspector] public float _Fog_2_End_GLOBAL;
	[HideInInspector] public float _Cloud_Fog_Density_GLOBAL;
	[HideInInspector] public float _Cloud_Fog_Start_GLOBAL;
	[HideInInspector] public float _Cloud_Fog_End_GLOBAL;
	[SerializeField] public float _V_CW_Camera_Bend_Offset_GLOBAL2;
	private int V_CW_Y_CAMERA_BEND_OFFSET_GLOBAL_ID;
	private float _V_CW_Camera_Bend_Offset_current2; 
    public Texture2D FogGradientTexture;
    [Range(-1, 1)] public float FogGradientOffset;
    public float FogGradientOffsetCameraYScale;
    
    [SerializeField] CameraController p_MainCamera;
    public bool HighQualityShader;
    public float camMinHeight = 5;
    public float camMaxHeight = 20;

    public float fogGradientMin = 0.5f;
    public float fogGradientMax = 1;

    [SerializeField]
    float camHeightT;
    [SerializeField]
    float fogGradientScale;

    /// <summary>
    /// Hides the base accessor and casts its instance, so the cast throws if the registered
    /// controller is not this type.
    /// </summary>
    new public static HugoCurvedWorldController get
    {
        get
        {
            return (HugoCurvedWorldController)CurvedWorld_GlobalController.get;
        }
    }

    /// CurvedWorld Global Controller
    void Start()
    {
		// Must run before UpdateShaderValues, which uses the cached ID; without it the ID field
		// would still be zero.
		LoadIDs();

        UpdateShaderValues();
        HighQualityShader = true;
    }
	
	void LoadIDs()
	{
		V_CW_Y_CAMERA_BEND_OFFSET_GLOBAL_ID = Shader.PropertyToID("_V_CW_Camera_Bend_Offset_GLOBAL2");   
	}
		
	public void UpdateShaderValues()
	{
		Shader.SetGlobalColor ("HCW_FOG2_COLOR", _Fog_2_Color_GLOBAL);
		Shader.SetGlobalFloat("HCW_FOG2_DENSITY", _Fog_2_Density_GLOBAL);
		Shader.SetGlobalFloat ("HCW_FOG2_START", _Fog_2_Start_GLOBAL);
		Shader.SetGlobalFloat ("HCW_FOG2_END", _Fog_2_End_GLOBAL);
		Shader.SetGlobalFloat ("CLOUD_FOG2_DENSITY", _Cloud_Fog_Density_GLOBAL);
		Shader.SetGlobalFloat ("CLOUD_FOG2_START", _Cloud_Fog_Start_GLOBAL);
		Shader.SetGlobalFloat ("CLOUD_FOG2_END", _Cloud_Fog_End_GLOBAL);
		Shader.SetGlobalFloat(V_CW_Y_CAMERA_BEND_OFFSET_GLOBAL_ID, _V_CW_Camera_Bend_Offset_GLOBAL2);	
	}
	
	public void LateUpdate()
	{
		// Start has already pushed the initial value, so only later edits need sending here.
		if (_V_CW_Camera_Bend_Offset_GLOBAL2 != _V_CW_Camera_Bend_Offset_current2)
		{
			_V_CW_Camera_Bend_Offset_current2 = _V_CW_Camera_Bend_Offset_GLOBAL2;
			Shader.SetGlobalFloat(V_CW_Y_CAMERA_BEND_OFFSET_GLOBAL_ID, _V_CW_Camera_Bend_Offset_current2);	
		}
		
		if (HighQualityShader != Shader.IsKeywordEnabled("V_CW_HIGH_QUALITY"))
	    {
		    	if(HighQualityShader) Shader.EnableKeyword("V_CW_HIGH_QUALITY");
		    	else Shader.DisableKeyword("V_CW_HIGH_QUALITY");
	    }

        Shader.SetGlobalTexture("CW_GLOBAL_FOGGRADIENT_TEXTURE", FogGradientTexture);

        // With min 5 and max 20, a camera at y 15 gives (15-5)/20 = 0.5, so the scale is Lerp(0.5,
        // 1, 0.5) = 0.75 with the default bounds; the clamp pins heights outside the range to the
        // ends.
        camHeightT = (p_MainCamera.mainCamera.transform.position.y - camMinHeight) / camMaxHeight;
        fogGradientScale = Mathf.Lerp(fogGradientMin, fogGradientMax, Mathf.Clamp01(camHeightT));
        Shader.SetGlobalFloat("CW_GLOBAL_FOGGRADIENT_SCALE", fogGradientScale);
		
    }
};
