using UnityEngine;

// use this to add extra info to a collider
//   e.g. useful for a generic ground collider that needs to know if hugo hit it to die from falling or 
public class ColliderMeta : MonoBehaviour, ValidationUtility.IValidatable
{
	public string metricDeathName;

    /// <summary>
    /// Walks up from the collider through its parents and returns the nearest ColliderMeta. Returns
    /// false with a null out value when no ancestor has one.
    /// </summary>
    public static bool FindFirstColliderMetaData(Collider pCollider, out ColliderMeta pColliderMeta)
    {
		Transform lParent = pCollider.transform;
		while(true)
		{
			pColliderMeta = lParent.GetComponent<ColliderMeta>();
			if (!pColliderMeta)
			{
				lParent = lParent.parent;
				if(lParent == null)
				{
					break;
				}
			}
			else
			{
				return true;
			}
		}
		return false;
    }

    #region ValidationUtility.IValidatable implementation

    /// <summary>
    /// A meta component is only useful for naming the death, so an empty name is rejected.
    /// </summary>
    public void RunValidation()
    {
	    if (string.IsNullOrEmpty(metricDeathName))
	    {
	    	throw new ValidationException("Expected metricDeathName to be set", gameObject);
	    }
    }

    #endregion
    public void OnDrawGizmos()
	{
		DrawGizmos(false);
	}
	public void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
	
	private void DrawGizmos(bool pSelected)
	{
	}
}
