using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// Keeps the pickup data, the pickups that are active and the models in the world. Each Update
	/// counts the active pickups down and ends those whose time is up, then updates the registered
	/// models and collects each one that is inside its pickup's collection box. OnPickupStateChanged
	/// reports each activation (again on a repeat) and each end.
	/// </summary>
	public class FFPickupManager : MonoBehaviour
	{
		public FFPickupData[] _pickups = new FFPickupData[0];

		protected List<FFActivePickup> _activePickups = new List<FFActivePickup>();
		private List<FFPickupModel> m_Models = new List<FFPickupModel>();

		public event Action<FFActivePickup, bool> OnPickupStateChanged;

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
			FFActivePickup[] lActive = _activePickups.ToArray();
			for (int i = 0; i < lActive.Length; ++i)
			{
				if (_activePickups.Contains(lActive[i]) && !lActive[i].Tick(Time.deltaTime))
				{
					_activePickups.Remove(lActive[i]);
					StateChanged(lActive[i], false);
				}
			}

			FFPickupModel[] lModels = m_Models.ToArray();
			for (int i = 0; i < lModels.Length; ++i)
			{
				FFPickupModel lModel = lModels[i];
				if (lModel == null || !m_Models.Contains(lModel))
					continue;

				// Reaches the model and the components beside it that draw it in.
				lModel.gameObject.SendMessage("OnPickupUpdate", SendMessageOptions.DontRequireReceiver);

				if (!m_Models.Contains(lModel) || lModel.ModelType == null || !lModel.CanPickup())
					continue;

				FFPickupData lData = GetPickup(lModel.ModelType.GetType());
				if (lData == null || lData.CollectionOrigin == null)
					continue;

				Bounds lBox = new Bounds(lData.CollectionOrigin.position, lData.DataReference.m_Size * 2.0f);
				if (lBox.Contains(lModel.m_CachedTransform.position))
				{
					OnPickup(lModel, lModel.ModelType.GetType(), true);
					lModel.OnPickup();
				}
			}
		}

		public void CollectionRegisterPickup(FFPickupModel pModel)
		{
			if (!m_Models.Contains(pModel))
				m_Models.Add(pModel);
		}

		public void CollectionReleasePickup(FFPickupModel pModel)
		{
			m_Models.Remove(pModel);
		}

		/// <summary>
		/// Reads each pickup's upgrade level from storage; a run starts with it.
		/// </summary>
		public void PreparePickups()
		{
			for (int i = 0; i < _pickups.Length; ++i)
			{
				if (_pickups[i].DataReference != null)
					_pickups[i].DataReference.m_CurrentUpgradeLevel = GetUpgradeLevelFromStorage(_pickups[i]);
			}
		}

		public int GetPickupUpgrade(Type pType)
		{
			FFPickupData lData = GetPickup(pType);
			return lData != null ? GetUpgradeLevelFromStorage(lData) : 0;
		}

		/// <summary>
		/// The stored upgrade level of a pickup; none here.
		/// </summary>
		protected virtual int GetUpgradeLevelFromStorage(FFPickupData pPickup)
		{
			return 0;
		}

		public FFPickupData GetPickup(Type pType)
		{
			for (int i = 0; i < _pickups.Length; ++i)
			{
				if (_pickups[i].DataReference != null && _pickups[i].DataReference.GetType() == pType)
					return _pickups[i];
			}
			return null;
		}

		/// <summary>
		/// The pickup whose definition asset is named pTag, e.g. "Pickup_BoostStart".
		/// </summary>
		public FFPickupData FindPickupFromTag(string pTag)
		{
			for (int i = 0; i < _pickups.Length; ++i)
			{
				if (_pickups[i].DataReference != null && _pickups[i].DataReference.Name == pTag)
					return _pickups[i];
			}
			return null;
		}

		public FFActivePickup GetActivePickup(Type pType)
		{
			for (int i = 0; i < _activePickups.Count; ++i)
			{
				if (_activePickups[i].GetPickupType() == pType)
					return _activePickups[i];
			}
			return null;
		}

		public bool HasActivePickup(Type pType)
		{
			return GetActivePickup(pType) != null;
		}

		public void PausePickup(Type pType, bool pPaused)
		{
			FFActivePickup lPickup = GetActivePickup(pType);
			if (lPickup != null)
				lPickup.Pause(pPaused);
		}

		public bool PickupPaused(Type pType)
		{
			FFActivePickup lPickup = GetActivePickup(pType);
			return lPickup != null && lPickup.Paused;
		}

		/// <summary>
		/// Collects a pickup of pickupType (from a model, or none): the definition gives what it
		/// gives, then the pickup becomes active. Null when the type has no data.
		/// </summary>
		public virtual FFActivePickup OnPickup(FFPickupModel lPickupModel, Type pickupType, bool lPlayEffect)
		{
			FFPickupData lData = GetPickup(pickupType);
			if (lData == null)
				return null;

			lData.DataReference.OnPickup(lPlayEffect);
			return Activate(lData, lPickupModel);
		}

		public FFActivePickup ActivatePickup(FFPickupData pData)
		{
			return Activate(pData, null);
		}

		/// <summary>
		/// Ends every active pickup.
		/// </summary>
		public virtual void ClearPickups()
		{
			FFActivePickup[] lActive = _activePickups.ToArray();
			_activePickups.Clear();
			for (int i = 0; i < lActive.Length; ++i)
				StateChanged(lActive[i], false);
		}

		/// <summary>
		/// Starts the pickup for its full duration, or starts an active one over.
		/// </summary>
		FFActivePickup Activate(FFPickupData pData, FFPickupModel pModel)
		{
			FFActivePickup lPickup = GetActivePickup(pData.DataReference.GetType());
			if (lPickup == null)
			{
				lPickup = new FFActivePickup(pData);
				_activePickups.Add(lPickup);
			}

			lPickup.ParentObject = pModel;
			lPickup.Pause(false);
			lPickup.Restart();
			StateChanged(lPickup, true);
			return lPickup;
		}

		void StateChanged(FFActivePickup pPickup, bool pActivated)
		{
			if (OnPickupStateChanged != null)
				OnPickupStateChanged(pPickup, pActivated);
		}
	}
}
