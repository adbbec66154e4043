/*
 * An iOS purchase platform that matches a store product id to a cost only when the id equals the
 * cost's decryptediOS string exactly.
 */
using UnityEngine; 

public class IOSInAppPurchasePlatform : GenericInAppPurchasePlatform
{
    public IOSInAppPurchasePlatform() : base()
    {

    }

    public override bool MatchesProductId(string productId, FuzzNetClient.Store.Core.InAppPurchaseCost inAppPurchaseCost)
    {
        return productId == inAppPurchaseCost.decryptediOS;
    }
}
