/*
 * Counts required pooled objects by type. With DebugUtil.enabled set, a type that is not a
 * Component logs an error but is still counted.
 */
using UnityEngine;

public class ObjectRequirementDictionary : RequirementDictionary<System.Type>, IObjectRequirementBuilder
{
    public ObjectRequirementDictionary(int pInitialCapacity) : base(pInitialCapacity) {}

    public override void Add(System.Type pKey, int pCount = 1)
    {
        if (DebugUtil.enabled && !typeof(Component).IsAssignableFrom(pKey))
        {
            Debug.LogError("Objects are required to be components so that we know how to create them in the pools. Type:" + pKey.Name);
        }

        base.Add(pKey, pCount);
    }
}
