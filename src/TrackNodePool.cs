using UnityEngine;

public class TrackNodePool : MonoBehaviour
{
    public TrackServiceProvider serviceProvider; // Good luck finding a nice way to share this between all the IAsset's ?

    public TrackPrefabInfo trackPrefabInfo;

    /// <summary>
    /// Not Destroyed Track
    /// </summary>
    public TrackBase trackPrefab;

    /// <summary>
    /// Not Released TrackNodes
    /// </summary>
    public System.Collections.Generic.List<TrackNode> available;

    public float approxTrackLength;
    public int playCount;

    public void Initialise(TrackServiceProvider pServiceProvider, TrackPrefabInfo pTrackPrefabInfo)
    {
        serviceProvider = pServiceProvider;
        trackPrefabInfo = pTrackPrefabInfo;
        available = new System.Collections.Generic.List<TrackNode>(trackPrefabInfo.instances);
    }

    /// <summary>
    /// Builds track instances until the list reaches the capacity set in Initialise, yielding
    /// whenever the timer asks.
    /// </summary>
    public System.Collections.IEnumerator WarmPools(ResourceMan.Context themeContext, YieldTimer timer, System.Action<float> OnProgressReport = null)
    {
        // Probably want some kind of id or something to say this pool is warmed up
        trackPrefab = ResourceMan.ResMan.Instance.LoadObjectWithContext<TrackBase>(themeContext, trackPrefabInfo.trackPrefabPath);

        if (trackPrefab == null)
        {
            Debug.LogError("Cannot find track prefab with theme context: '{0}' at path: '{1}'".Fmt(themeContext, trackPrefabInfo.trackPrefabPath), gameObject);
            yield break;
        }

        int start = available.Count;
        int built = 0;

        // The list capacity serves as the target instance count, so the list must not grow past it
        // elsewhere during warming.
        while (available.Count < available.Capacity)
        {
            TrackNode node = BuildTrackInstance(serviceProvider, trackPrefab, trackPrefabInfo, available.Count + 1);
            node.name = trackPrefab.name + " " + (available.Count + 1);
            node.parentPool = this;
            available.Add(node);
            // Every built node overwrites this, so it holds the length of the last one built.
            approxTrackLength = node.GetApproxLength();
            node.transform.parent = this.transform; // parenting to container to avoid inspector clutter

            if (OnProgressReport != null)
            {
                // Progress is reported before built is incremented, so it runs from 0 and never
                // reports 1.
                OnProgressReport((float)built / (float)(available.Capacity - start));
            }

            // Performance friendly yield, time constrained
            if (timer.ShouldYield())
            {
                yield return new WaitForSeconds(0);
                timer.ResumedFromYield();
            }

            built++;
        }
    }

    /// <summary>
    /// Each instance gets its own clone of the prefab, wrapped in a fresh node from the service
    /// provider.
    /// </summary>
    private TrackNode BuildTrackInstance(TrackServiceProvider pServiceProvide, TrackBase pTrackPrefab, TrackPrefabInfo pInfo, int pInstanceNumber)
    {
        TrackNode node = pServiceProvide.CreateTrackNode();
        node.transform.position = Vector3.zero;
        TrackBase track = GameObject.Instantiate(pTrackPrefab.gameObject).GetComponent<TrackBase>();
        track.name = pTrackPrefab.name + " " + pInstanceNumber;

        node.Initialise(serviceProvider, this, track);
        return node;
    }


    public int count
    {
        get
        {
            return available.Count;
        }
    }

    /// <summary>
    /// Called by track Node
    /// </summary>
    public TrackNode TakeFromPool()
    {
        TrackNode node = available[available.Count - 1];
        available.RemoveAt(available.Count - 1);
        node.OnTrackTakenFromPool();

        return node;
    }

    public TrackNode Peek()
    {
        return available[available.Count - 1];
    }

    /// <summary>
    /// For use by TrackQueue.
    /// </summary>
    public void ReturnToPool(TrackNode pNode)
    {
        pNode.OnTrackReturnToToPool();
        pNode.gameObject.SetActive(false);
        pNode.transform.parent = transform; // parenting to container to avoid inspector clutter
        available.Add(pNode);
    }
}

/// <summary>
/// Exposed track data in inspector
/// </summary>
[System.Serializable]
public class TrackPrefabInfo
{
    // Editor
    [ResourceMan.ResManAsset("Prefabs/Track Prefabs/", ".prefab")]
    public string trackPrefabPath;

    public int instances;
}
