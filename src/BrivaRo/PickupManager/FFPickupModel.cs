using UnityEngine;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// A pickup in the world. The subclass registers it with the manager while enabled; the manager
	/// then updates it each frame and collects it once it is inside its pickup's collection box.
	/// </summary>
	public class FFPickupModel : MonoBehaviour
	{
		/// <summary>The definition of what this model gives when collected.</summary>
		public FFPickupDefinition ModelType;

		[HideInInspector]
		public Transform m_CachedTransform;

		public virtual void Awake()
		{
			m_CachedTransform = transform;
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Runs when the manager collects this model.
		/// </summary>
		public virtual void OnPickup()
		{
		}

		/// <summary>
		/// Runs each frame while registered.
		/// </summary>
		public virtual void OnPickupUpdate()
		{
		}

		public virtual bool CanPickup()
		{
			return true;
		}
	}
}
