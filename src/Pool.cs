using UnityEngine;

public class Pool : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Prefab = null;

	[SerializeField]
	private int m_PoolCount = 0;

	/// <summary>
	/// Spawned instances become children of this object, so its child list is the pool itself.
	/// Deactivating the pool afterwards leaves every pooled instance inactive in the hierarchy.
	/// </summary>
	private void Awake()
	{
		//create local objects
		if(m_Prefab != null)
		{
			for(int i = 0; i < m_PoolCount; ++i)
			{
				//instantiate prefab
				GameObject temp = Instantiate(m_Prefab) as GameObject;

				//add object to pool
				temp.transform.parent = transform;
			}
		}

		//disable the pool itself
		gameObject.SetActive(false);
	}

	//Take object from pool
	public Transform Get(Transform lParent)
	{
		Transform local = null;

		if(transform.childCount > 0)
		{
			//take object from pool
			local = transform.GetChild(0);

			// Reparenting removes the child from the pool, so the next Get sees the following
			// child at index 0.
			local.parent = lParent;
		}
		else if(m_Prefab != null)
		{
			//instantiate prefab
			local = (Instantiate(m_Prefab) as GameObject).transform;
			// When the pool is empty a new instance is created. It joins the pool only after it is
			// passed to Return, so the pool can grow past m_PoolCount.
			local.parent = lParent;
		}

		return local;
	}

	public Transform Take(Transform lParent, Vector3 lLocalPosition, Quaternion lLocalRotation, Vector3 lLocalScale)
	{
		Transform local = Get(lParent);

		if(local != null)
		{
			//set initial values
			local.localPosition = lLocalPosition;
			local.localRotation = lLocalRotation;
			local.localScale = lLocalScale;
		}

		return local;
	}

	//return object to pool
	public void Return(Transform lObj)
	{
		if(lObj != null)
		{
			// A returned object goes back under the inactive pool, which hides it without changing
			// its own active flag.
			lObj.transform.parent = transform;
		}
	}
}
