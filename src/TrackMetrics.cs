/*
 * Builds string key-value records that describe where a position lies on the track, for metrics.
 * AddTrackData finds the nearest track node and records the position in that node's local space,
 * together with the node's theme and layer names. It nests the fuller detail as a JSON string.
 * TrackPositionJSON writes a similar position record through a JSONBuilder.
 */
using UnityEngine;
using System.Collections.Generic;
using BrivaRo;

public class TrackMetrics
{
	public class TrackPositionJSON
	{
		public string layer;
		public string config;
		public string track;
		public string lane;
		public float laneTf;
		public Vector3 laneOffset;

		public static void CreateJSON(JSONBuilder pBuilder, string pLayer, string pConfig, string pTrack, string pLane, float pLaneTf, Vector3 pLaneOffset)
		{
			pBuilder.AppendValue("layer", pLayer);
			pBuilder.AppendValue("config", pConfig);
			pBuilder.AppendValue("track", pTrack);
			pBuilder.AppendValue("lane", pLane);
			pBuilder.AppendValue("laneTf", pLaneTf);
			pBuilder.AppendValue("laneOffset", pLaneOffset);
		}

		public void CreateJSON(JSONBuilder pBuilder)
		{
			CreateJSON(pBuilder, layer, config, track, lane, laneTf, laneOffset);
		}
	}

	public TrackMetrics()
	{

	}

	public static void AddTrackData(Dictionary<string, string> pDict, Vector3 pPosition, float pDrivingVelocity, TrackBuilder pTrackBuilder)
	{
		TrackNode closestNode;
		float closestDist;
		// Nodes are searched only by the z coordinate of the position.
		pTrackBuilder.FindClosestNodeFast(pPosition.z, out closestNode, out closestDist);

		Vector3 lLocalPos = closestNode.transform.InverseTransformPoint(pPosition);

		var lLaneMgr = closestNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		// The cast truncates toward zero, so a local z of 12.9 is stored as "12". Dictionary.Add
		// throws if a key already exists, so pDict must not yet hold these keys or trackData.
		pDict.Add("trackZ", ((int)lLocalPos.z).ToString());
		pDict.Add("theme", closestNode.themeContext.ToString());
		AddLayerInfo(pDict, closestNode, TrackNode.LayerMgrId.LaneItem, true);

		Dictionary<string, string> lSubDictionary = new Dictionary<string, string>();
		lSubDictionary.Add("trackXYZ", lLocalPos.ToString());
		// Formatted to one decimal place, so 12.345 becomes "12.3".
		lSubDictionary.Add("drivingVelocity", pDrivingVelocity.ToString("f1"));
		AddLayerInfo(lSubDictionary, closestNode, TrackNode.LayerMgrId.LaneItem, true);
		AddLayerInfo(lSubDictionary, closestNode, TrackNode.LayerMgrId.BaseMesh, true);

		string lTrackJSON = MiniJSON.Json.Serialize(lSubDictionary);

		pDict.Add("trackData", lTrackJSON);
	}

	public static void AddLayerInfo(Dictionary<string, string> pDict, TrackNode pNode, TrackNode.LayerMgrId pLayer, bool pIncludeConfig)
	{
		var lNodeLaneMgr = pNode.GetLayerMgr(pLayer);
		string laneItemName;
		if (lNodeLaneMgr.layerMeta != null)
		{
			laneItemName = ResourceMan.ResMan.PrettyAssetName(lNodeLaneMgr.layerPath);
			if (pIncludeConfig)
			{
				laneItemName += ":" + lNodeLaneMgr.layerMeta.layerPrefab.GetConfiguration(lNodeLaneMgr.layerConfigIdx).name;
			}
		}
		else
		{
			laneItemName = "None";
		}
		// The key is the layer's enum name. The value is the asset's pretty name, with ":" and the
		// configuration name added when pIncludeConfig is set, or "None" when the layer has no
		// metadata.
		pDict.Add(pLayer.ToString(), laneItemName);
	}
}
