using UnityEngine;

/// <summary>
/// Model for Track Objects.
/// Tracks are made up from TrackObjects that have Models for the visuals and Collision setups to define how the object interacts with the environment.
/// </summary>
[ExecuteInEditMode]
public class TrackObjectModel : MonoBehaviour, ValidationUtility.IValidatable
{
	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public GameObject _gameObject;
	[System.NonSerialized]
	public GameObject visualiseCollisionObj;
	/// <summary>
	/// Use for objects that use gizmos - shows all objects but disables the Debug 'Show Track gizmos'
	/// </summary>
	public static bool drawCollision = true;

	public float m_boundsLength = 10.0f;

	[Header("Editor Gizmos Override")]
	/// <summary>
	/// Default behavior is to draw bounds if the model is >25 in height - set this to control this for this particular track object
	/// </summary>
	public bool m_overrideModelBounds;

	/// <summary>
	/// Mesh colliders are rejected anywhere in the hierarchy, including on inactive children.
	/// </summary>
	public virtual void RunValidation()
	{
		ValidationUtility.CheckMissingMeshes(gameObject);

		if(gameObject.GetComponentsInChildren<MeshCollider>(true).Length != 0)
		{
			throw new ValidationException("Did not expect mesh colliders on any objects in the project as they cost FPS and require an increase in mesh data size ", gameObject);
		}
	}

	/// <summary>
	/// The transform and GameObject are cached so subclasses can use _transform after calling
	/// base.Awake.
	/// </summary>
	virtual protected void Awake()
	{
		_transform = transform;
		_gameObject = gameObject;
	}
	
	virtual protected void OnDrawGizmos()
	{
		DrawGizmos(false);
	}
	virtual protected void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}

    // Debug Draw collision data
    public virtual void DrawGizmos(bool pSelected)
    {	
    	// gizmos are limited to a certain number of objects by unity so we can selectively disable them globally with
    	// this setting
    	if(TrackSystemHelper.hideTrackGizmos)
    	{
    		// Subclasses that call the base first still go on drawing afterwards, because
    		// returning here only exits this method.
    		return;
    	}
    }
}
