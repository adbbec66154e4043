/*
 * Shows short-lived text prefabs at world positions, using fixed pools per text type. Awake finds
 * the UI and main cameras and builds each pool under this object. ShowText bends the position
 * through the curved-world controller when one exists, then places a free instance from the
 * matching pool over that point on the UI. Instances return to their pool by deactivating when
 * their tween finishes, or all together through Hide.
 */
using System;

using UnityEngine;



public class GenericTextPage : SingletonMonoBehaviour<GenericTextPage>
{
	public enum eGenericTextType
	{
		None = -1,

		PlayerKick,
		TargetHit,
	}

	[Serializable]
	private class GenericTextPool
	{
		/// <summary>
		/// At most 8 instances of a type can be active at once; a ninth request is logged and
		/// returns null.
		/// </summary>
		private const int POOL_SIZE = 8;



		[SerializeField]
		private eGenericTextType	m_Type					= eGenericTextType.None;

		[SerializeField]
		private GameObject			m_Prefab				= null;



		private Transform			m_Pool					= null;

		private GameObject[]		m_PoolList				= null;



		public eGenericTextType type
		{
			get { return m_Type; }
		}
		public void Init(Transform lRoot)
		{
			m_Pool			= new GameObject("Pool - " + m_Type).transform;
			m_PoolList		= new GameObject[POOL_SIZE];

			m_Pool.ObjectAttach(lRoot);

			for (int i = 0; i < POOL_SIZE; i++)
			{
				GameObject poolChild = GameObject.Instantiate(m_Prefab) as GameObject;

				m_PoolList[i] = poolChild;

				poolChild.SetActive(false);
				poolChild.transform.ObjectAttach(m_Pool);

				// When this tween finishes, the instance deactivates itself, which marks it free
				// for ShowText.
				UITweener t = poolChild.GetMaxTimeTween();

				t.AddOnFinished(new EventDelegate(() =>
				{
					poolChild.SetActive(false);
				}));
			}
		}
		public void Hide()
		{
			for (int i = 0; i < m_PoolList.Length; i++)
			{
				m_PoolList[i].gameObject.SetActive(false);
			}
		}
		public GameObject ShowText(Vector3 lWorldSpacePosition, Camera lGameCamera, Camera lUICamera)
		{
			GameObject poolObject = null;

			for (int i = 0; i < m_PoolList.Length; i++)
			{
				if (!m_PoolList[i].gameObject.activeSelf)
				{
					poolObject = m_PoolList[i];

					break;
				}
			}

			if (poolObject == null)
			{
				MoonBug.LogError(string.Format("[GenericTextPool] '{0}' Has ran out elements", m_Type), false);
			}
			else
			{
				// The point is projected to the game camera's viewport and back out through the UI
				// camera, so viewport (0.5, 0.5) lands at the UI's centre. The Vector2 cast then
				// drops depth, leaving local z at 0.
				Vector3 viewSpacePosition = lGameCamera.WorldToViewportPoint(lWorldSpacePosition);
				lWorldSpacePosition = lUICamera.ViewportToWorldPoint(viewSpacePosition);

				poolObject.transform.localPosition = (Vector2)m_Pool.InverseTransformPoint(lWorldSpacePosition);
				poolObject.gameObject.SetActive(true);
			}

			return poolObject;
		}
	}



	[SerializeField]
	private SerializableDictionary<string, GenericTextPool> m_Pools2	= null;

	[SerializeField]
	private GenericTextPool[]	m_Pools								= null;



	private UnityEngine.Camera	m_UICamera							= null;

	private UnityEngine.Camera	m_GameCamera						= null;



	#region Unity Methods
	public override void Awake()
	{
		base.Awake();

		m_UICamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
		m_GameCamera = Camera.main;

		if (m_UICamera == null || m_GameCamera == null || m_Pools == null || m_Pools.Length <= 0)
		{
			// If any camera or pool is missing, the empty array makes Hide do nothing and ShowText
			// return null.
			m_Pools = new GenericTextPool[0];

			MoonBug.LogError("[GenericTextPage] Not all objects could be found", false);
		}
		else
		{
			for (int i = 0; i < m_Pools.Length; i++)
			{
				m_Pools[i].Init(transform);
			}
		}
	}
	#endregion



	#region Class Methods
	public void Hide()
	{
		for (int i = 0; i < m_Pools.Length; i++)
		{
			m_Pools[i].Hide();
		}
	}
	public GameObject ShowText(eGenericTextType lType, Vector3 lWorldSpacePosition)
	{
		if (HugoCurvedWorldController.get != null)
		{
			lWorldSpacePosition = HugoCurvedWorldController.get.GetBendPoint(lWorldSpacePosition);
		}

		// Only the first pool whose type matches is used; a type with no pool returns null.
		for (int i = 0; i < m_Pools.Length; i++)
		{
			if (m_Pools[i].type == lType)
			{
				return m_Pools[i].ShowText(lWorldSpacePosition, m_GameCamera, m_UICamera);
			}
		}

		return null;
	}
	#endregion
}
