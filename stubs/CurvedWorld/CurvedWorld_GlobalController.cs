// Stand-in for Curved World's global controller (VacuumShaders.CurvedWorld), a shader plug-in: it
// holds the bend and fog values the game sets; nothing is rendered, so nothing is drawn bent.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_GlobalController : MonoBehaviour
	{
		public bool bIsDisabled;
		public float _V_CW_X_Bend_Size_GLOBAL;
		public float _V_CW_Y_Bend_Size_GLOBAL;
		public bool enableFog;
		public Color _V_CW_Fog_Color_GLOBAL;
		public float _V_CW_Fog_Density_GLOBAL;
		public float _V_CW_Fog_Start_GLOBAL;
		public float _V_CW_Fog_End_GLOBAL;

		/// <summary>
		/// The scene's controller.
		/// </summary>
		public static CurvedWorld_GlobalController get
		{
			get { return FindObjectOfType<CurvedWorld_GlobalController>(); }
		}

		/// <summary>
		/// Where a world position is drawn: where it is, as no shader bends it here.
		/// </summary>
		public Vector3 GetBendPoint(Vector3 pWorldPosition)
		{
			return pWorldPosition;
		}
	}
}
