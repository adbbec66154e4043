using UnityEngine; 

/// <summary>
/// Adds no overrides, so product matching and all other behaviour come from the base platform
/// class.
/// </summary>
public class WelsaNoInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	public WelsaNoInAppPurchasePlatform() : base()
	{

	}
}
