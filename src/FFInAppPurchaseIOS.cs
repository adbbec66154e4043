/// <summary>
/// The iOS purchase bridge's restore state. Restores run through the App Store only on iOS; on this
/// platform no iOS restore ever runs, so none completes or fails.
/// </summary>
public static class FFInAppPurchaseIOS
{
	public static bool HasRestorePurchasesCompleted()
	{
		return false;
	}

	public static bool HasRestorePurchasesFailed()
	{
		return false;
	}
}
