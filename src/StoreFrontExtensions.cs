using FuzzNetClient.Store.Core;
using FuzzNetClient.Store.Extensions;

/// <summary>
/// Convenience methods to make dealing with StoreFronts a bit better.
/// </summary>
public static class StoreFrontExtensions
{
    /// <summary>
    /// Determine if the StoreFront represents one that belongs to clothing
    /// </summary>
    /// <param name="pStoreFront"></param>
    /// <returns></returns>
    public static bool IsClothing(this StoreFront pStoreFront)
    {
        //get the store - different games use different store fronts, kind of hacky, but should be fine
        switch (pStoreFront.Name)
        {
            // The names are matched exactly, including case. Any other store front name counts as
            // not clothing.
            case "Gear":
                return true;
            case "Skateboard":
                return true;
            case "Headgear":
                return true;
            default:
                return false;
        }
    }
}
