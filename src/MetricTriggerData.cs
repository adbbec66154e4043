/*
 * Holds a list of metric values; SendMetrics logs one PlayerBehaviour event per value, with the
 * value under Trigger, and CreateMetricZone builds the trigger object on layer 14 with its tag.
 */
using UnityEngine;

public class MetricTriggerData : TriggerObjectData
{
	private static readonly string kEventName = "PlayerBehaviour";
	private static readonly string kParameterName = "Trigger";

	[SerializeField]
	private string[] _metricEvents;

	public static MetricTriggerData CreateMetricZone()
	{
		MetricTriggerData lData = new GameObject ("Metric").AddComponent<MetricTriggerData> ();

		lData.layer = 14;
		lData.tag = "Trigger_Metric";

		return lData;
	}

	public void SendMetrics()
	{
		// A null or empty list sends nothing.
		if (_metricEvents != null && _metricEvents.Length > 0)
		{
			for (int i = 0; i < _metricEvents.Length; ++i)
			{
				System.Collections.Generic.Dictionary<string, string> lParams = new System.Collections.Generic.Dictionary<string, string>();

				lParams.Add(kParameterName, _metricEvents[i]);

                MetricsManager.LogEventWithParameters(kEventName, lParams);
            }
		}
	}
}
