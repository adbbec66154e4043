using System;
using UnityEngine;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// The data of one kind of pickup, an asset named "Pickup_&lt;kind&gt;": its icon, the half size of
	/// the box around the collection origin in which it is collected, whether it is collect-only,
	/// and its upgrade levels. Subclasses add what the kind does when collected.
	/// </summary>
	public class FFPickupDefinition : ScriptableObject
	{
		/// <summary>Sprite name shown on the HUD's timer bar.</summary>
		public string m_Icon;
		/// <summary>Collect-only: the player hears of it when it is collected, not when it ends.</summary>
		public bool m_Collect;
		public Vector3 m_Size = Vector3.one;
		public FFPickupDefinitionUpgradeBase[] m_UpgradeLevels = new FFPickupDefinitionUpgradeBase[] { new FFPickupDefinitionUpgradeBase() };

		/// <summary>Set from the player's stored upgrades by FFPickupManager.PreparePickups.</summary>
		[NonSerialized]
		public int m_CurrentUpgradeLevel;

		public string Name { get { return name; } }

		/// <summary>
		/// Runs when the pickup is collected, before it becomes active.
		/// </summary>
		public virtual void OnPickup(bool lPlayEffect)
		{
		}

		public FFPickupDefinitionUpgradeBase GetCurrentUpgradeLevel()
		{
			return GetUpgradeLevelAt(m_CurrentUpgradeLevel);
		}

		/// <summary>
		/// Levels past the last one give the last one.
		/// </summary>
		public FFPickupDefinitionUpgradeBase GetUpgradeLevelAt(int pLevel)
		{
			return m_UpgradeLevels[Mathf.Clamp(pLevel, 0, m_UpgradeLevels.Length - 1)];
		}

		/// <summary>
		/// Makes the first level last pBaseDuration and moves the other levels by the same amount,
		/// so each upgrade keeps what it adds. For example, levels of 5 and 7 with a base of 6
		/// become 6 and 8.
		/// </summary>
		public void SetDurationFromBase(float pBaseDuration)
		{
			float lShift = pBaseDuration - m_UpgradeLevels[0].m_Duration;
			for (int i = 0; i < m_UpgradeLevels.Length; ++i)
				m_UpgradeLevels[i].m_Duration += lShift;
		}
	}
}
