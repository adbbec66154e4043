/*
 * Describes a track object with an intact and a broken model, plus the particle effect and
 * placement used when it breaks. RunValidation checks the setup in a fixed order and throws a
 * ValidationException at the first problem it finds. Awake only logs an error at play time when
 * the intact model is missing. DrawGizmos adds a marker for the particle placeholder.
 */
using UnityEngine;

public class BreakableObjectModel : TrackObjectModel, ValidationUtility.IValidatable
{
	public GameObject original;
	public GameObject broken;

	/// <summary>You only need to set this if the object is indestructible, as destructable sfx are played by hugo</summary>
	[Tooltip("You only need to set this if the object is indestructible, as destructable sfx are played by hugo")]
	public AudioClip sfx;

	[TrackParticleName]
	public string particlesName;
	public Transform particlePlaceholder;


	public override void RunValidation()
	{
		base.RunValidation();

		if (original == null) {
			throw new ValidationException("Original model is not setup on BreakableObjectModel", gameObject);
		}

		// The error message states the rule: the original model must sit under this object, not
		// elsewhere in the scene.
		if (!ValidationUtility.IsTransformDescendant(transform, original.transform)) {
			throw new ValidationException("Expected 'Original' model to be a child of this object", gameObject);
		}

		if (particlePlaceholder == null) {
			throw new ValidationException("particlePlaceholder is not setup on BreakableObjectModel to determine which way to fire particles on break", gameObject);
		}

		if(string.IsNullOrEmpty(particlesName))
		{
			throw new ValidationException("Particles haven't been chosen.", gameObject);
		}

		// The name is checked against the list held by the track particle manager, so any name
		// that list lacks fails validation.
		if(!StaticTrackServiceProvider.Get().trackParticleMgr.GetParticleNames().Contains(particlesName))
		{
			throw new ValidationException("Unknown particles:" + particlesName + " in TrackParticleMgr prefab ", gameObject);
		}
	}


	protected override void Awake()
	{
		base.Awake();
		// The check runs only while playing, so editing an unfinished prefab in the editor logs
		// nothing.
		if (Application.isPlaying && original == null) {
			Debug.LogError("[Track] BreakableObjectModel is not setup on prefab: " + TrackSystemHelper.TryGetPrefabPath(gameObject), gameObject);
		}
	}


	public override void DrawGizmos(bool selected)
	{
		base.DrawGizmos(selected);

		if (particlePlaceholder) {
			TrackParticleMgr.DrawGizmoParticlePlaceholder("Particle Placeholder", particlePlaceholder, selected);
		}
	}

}
