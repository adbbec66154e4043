/*
 * Builds a GameObject named Respawn carrying this trigger data, on layer 17 with the Respawn tag.
 */
using UnityEngine;

public class RespawnTriggerData : TriggerObjectData
{
	public static RespawnTriggerData CreateRespawnZone()
	{
		RespawnTriggerData lData = new GameObject ("Respawn").AddComponent<RespawnTriggerData> ();

		lData.layer = 17;
		lData.tag = "Respawn";

		return lData;
	}
}
