using System;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// One upgrade level of a pickup: how long it stays active and the value it gives.
	/// </summary>
	[Serializable]
	public class FFPickupDefinitionUpgradeBase
	{
		public float m_Duration;
		public int m_Value;
	}
}
