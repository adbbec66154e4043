/*
 * Each frame, when focusObject is at least relocationDistance from the origin of its parent space,
 * every direct child of gameSceneRoot is shifted by the negation of the focus object's local
 * position. Rigidbodies on those children are moved too, and particles in world-space systems
 * anywhere beneath them are shifted by the same delta so they stay in place relative to the moved
 * objects.
 */
using UnityEngine;

public class SceneTransposer : MonoBehaviour
{
	#region Public Members
	public Transform focusObject;
	public Transform gameSceneRoot;
	
	[Range(50, 10000)]
	public float relocationDistance = 50;
	#endregion
	
	#region Private Members
	ParticleSystem.Particle[] worldSpaceParticles;
	#endregion
	
	#region Monobehaviour Functions
	void Start()
	{
		// GetParticles copies at most the buffer length, so at most 16384 particles per system are
		// shifted.
		worldSpaceParticles = new ParticleSystem.Particle[16384];
	}
	
	void Update()
	{
		if(focusObject != null && gameSceneRoot != null)
		{
			if(focusObject.localPosition.magnitude >= relocationDistance)
			{
				ExecuteMove(-focusObject.localPosition);
			}
		}
	}
	#endregion
	
	#region Private Functions
	void ExecuteMove(Vector3 delta)
	{
		// cycle through all root scene children and move them
		for (int i = 0; i < gameSceneRoot.childCount; i++)
		{
			Transform childNode = gameSceneRoot.GetChild(i);
			
			// The body is moved with MovePosition in addition to the transform change below.
			if(childNode.GetComponent<Rigidbody>() != null)
			{
				childNode.GetComponent<Rigidbody>().MovePosition(childNode.GetComponent<Rigidbody>().position + delta);
			}
			
			childNode.localPosition += delta;
			
			//move particles
			MoveWorldSpaceParticles(childNode, delta);
		}
	}
	
	/// <summary>
	/// Walks the whole subtree recursively. Local-space particles already follow their transforms,
	/// so only world-space systems need their particle positions rewritten.
	/// </summary>
	void MoveWorldSpaceParticles(Transform node, Vector3 delta)
	{
		ParticleSystem particles = node.GetComponent<ParticleSystem>();
		
		if(particles != null && particles.simulationSpace == ParticleSystemSimulationSpace.World)
		{
			// The count is how many particles were copied into the buffer, and only those are
			// written back.
			int lParticleCount = particles.GetParticles(worldSpaceParticles);
			
			Debug.Log("Particle relocation count: " + lParticleCount);
			
			for (int i = 0; i < lParticleCount; ++i)
			{
				worldSpaceParticles[i].position += delta;
			}
			
			particles.SetParticles(worldSpaceParticles, lParticleCount);
		}
		
		for (int i = 0; i < node.childCount; i++)
		{
			MoveWorldSpaceParticles(node.GetChild(i), delta);
		}
	}
	#endregion
}
