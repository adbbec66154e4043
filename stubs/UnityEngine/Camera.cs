// Stand-in for the engine's Camera: its projection settings; Camera.main is the active camera tagged
// "MainCamera".
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public static Camera main
		{
			get
			{
				GameObject lObject = GameObject.FindGameObjectWithTag("MainCamera");
				return (object)lObject == null ? null : lObject.GetComponent<Camera>();
			}
		}
	}
}
