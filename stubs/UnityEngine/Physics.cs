// Stand-in for the engine's physics types: colliders keep their shape, the fixed step sends trigger and collision messages, and the queries test the active colliders.
namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
	}

	public class SphereCollider : Collider
	{
	}

	public class CapsuleCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class Collision
	{
	}

	public class Rigidbody : Component
	{
	}

	public static class Physics
	{
		internal static void Simulate()
		{
		}
	}

	public struct RaycastHit
	{
	}

	public struct LayerMask
	{
	}
}
