/*
 * Defines the delegate types used by the store platform events and provides the active platform
 * component. It prefers Google Play and falls back to the inert generic platform.
 */
using UnityEngine;

public class InAppPurchaseManager : MonoBehaviour
{
	public delegate void PurchaseAlreadyOwnedDelegate(string productId);

	public delegate void PurchaseFailureDelegate();

	public delegate void PreparationCompleteDelegate();

	public delegate void PurchaseSuccessDelegate(string productId, string countryCode , double price , string receipt , string signature);

	private static GenericInAppPurchasePlatform _instance;

	public static GenericInAppPurchasePlatform Instance
	{
		get
		{
			if (_instance == null)
			{
				// The result is cached only when an object is found, so a null result is looked up
				// again on the next access.
				_instance = FindObjectOfType(typeof(GenericInAppPurchasePlatform)) as GenericInAppPurchasePlatform;
			}

			return _instance;
		}
	}

	private void Awake()
	{
		// The new component can be found at once, so the fallback below runs only if the lookup
		// still finds nothing.
		this.gameObject.AddComponent<GooglePlayInAppPurchasePlatform>();

		if (Instance == null)
		{
			Debug.Log("InAppPurchaseManager: Falling back on Generic IAPs Platform. IAPS will not function.");
			this.gameObject.AddComponent<GenericInAppPurchasePlatform>();
		}
	}
}
