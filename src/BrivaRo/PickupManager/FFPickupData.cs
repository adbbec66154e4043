using System;
using UnityEngine;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// An entry of the pickup manager: the pickup's definition and the transform (on the player)
	/// around which its models are collected and drawn in.
	/// </summary>
	[Serializable]
	public class FFPickupData
	{
		public FFPickupDefinition DataReference;
		public Transform CollectionOrigin;
	}
}
