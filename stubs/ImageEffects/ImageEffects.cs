// Stand-in for the Unity Standard Assets image effects (UnityStandardAssets.ImageEffects), camera
// effects: they hold the values the game sets; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
		public float threshold;
		public float intensity;
	}

	public class BlurOptimized : MonoBehaviour
	{
	}
}
