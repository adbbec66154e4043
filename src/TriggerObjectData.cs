/*
 * Holds data for trigger volumes on the track, namely a layer, tag, name and size, and reports
 * that these objects are not destroyed when a boost ends. Static factory methods each create a new
 * GameObject, attach the component and fill in a preset for a plain trigger, tutorial zone,
 * knocker, tunnel entrance or exit, or metric trigger. Mirroring runs the base mirror and then
 * also passes triggerName through the asset path mirror.
 */
using UnityEngine;


public class TriggerObjectData : TrackObjectData
{
    [HideInInspector]
    public int layer;
    public string triggerName;
    [HideInInspector]
    public string tag;
    [HideInInspector]
    public Vector3 size = kDefaultTriggerSize;

    public TriggerObjectData()
    {
    }

    public override bool destroyOnBoostEnd
    {
        get { return false; }
    }

    public static TriggerObjectData CreateDefault()
    {
        TriggerObjectData data = new GameObject("Trigger UNNAMED").AddComponent<TriggerObjectData>();
        data.layer = 14;
        return data;
    }

    public static TriggerObjectData CreateTutorialZone()
    {
        TriggerObjectData data = new GameObject("Tutorial UNNAMED").AddComponent<TriggerObjectData>();
        data.layer = 14;
        data.tag = "Trigger_Tutorial";
        return data;
    }

    public static TriggerObjectData CreateKnocker(bool pMoveLeft)
    {
        TriggerObjectData data = new GameObject("GrindAlert UNNAMED").AddComponent<TriggerObjectData>();
        data.layer = 14;
        data.tag = "Trigger_Knocker";
        data.triggerName = "Knocker " + (pMoveLeft ? "Left" : "Right");
        // A knocker is 3 wide and 0.5 deep and keeps the default height.
        data.size = new Vector3(3, kDefaultTriggerSize.y, 0.5f);
        return data;
    }

    public static TriggerObjectData CreateTunnelEnterExit(bool pIsEntrance)
    {
        TriggerObjectData data = new GameObject("GrindAlert UNNAMED").AddComponent<TriggerObjectData>();
        data.layer = 14;
        data.tag = "Trigger_Tunnel";
        data.triggerName = "TriggerTunnel" + (pIsEntrance ? "Enter" : "Exit");
        // An entrance is 4 deep and an exit 1 deep, both 10 wide and 4 high.
        data.size = new Vector3(10, 4, pIsEntrance ? 4 : 1);
        // Raises the trigger by half its height, 2 units.
        data.splineOffsetPos = new Vector2(0, data.size.y / 2.0f);
        return data;
    }

    public static TrackObjectData CreateMetric()
    {
        // Builds the MetricTriggerData subclass but returns it through the TrackObjectData base
        // type.
        MetricTriggerData data = new GameObject("Metric UNNAMED").AddComponent<MetricTriggerData>();
        data.layer = 14;
        data.tag = "Trigger_Metric";
        data.triggerName = "TriggerMetric";
        data.size = new Vector3(10, 10, 2);
        // Vector3.zero is converted implicitly to a Vector2 zero.
        data.splineOffsetPos = Vector3.zero;
        return data;
    }

    /// <summary>
    /// Static and writable, so one value is shared by every instance created afterwards.
    /// </summary>
    public static Vector3 kDefaultTriggerSize = new Vector3(20f, 50f, 0.1f);

    public override void MirrorAboutSpline()
    {
        base.MirrorAboutSpline();

        // triggerName goes through the same path mirror as the prefab paths, so it is replaced by
        // whatever the helper writes out.
        TrackSystemHelper.TryMirrorAssetPath(triggerName, out triggerName);
    }
}
