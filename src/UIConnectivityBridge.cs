/*
 * Turns the colliders of named UI buttons on or off as the primary connectivity monitor reports
 * the connection going up or down. Update polls until ConnectivityMonitor.Primary exists,
 * subscribes both handlers, then disables itself so it subscribes only once.
 */
using UnityEngine;
using FuzzNetClient;

/// <summary>
/// This class will allow for the disabling of Managed buttons specified via in-editor means
/// when we do not have an internet connection.
/// </summary>
public class UIConnectivityBridge : SingletonMonoBehaviour<UIConnectivityBridge>
{
	[Tooltip("Names of Managed buttons which should be disabled when offline")]
	public string[] OnlineOnlyButtons = new string[0];
	
	void Start ()
	{
	}
	
	void Update ()
	{
        if (ConnectivityMonitor.Primary != null) {
		ConnectivityMonitor.Primary.OnConnectionUp +=OnConnectionUp;
		ConnectivityMonitor.Primary.OnConnectionDown +=OnConnectionDown;
            enabled = false;
	}
	}

	
	public void OnConnectionUp(BasicFuzzNetter fuzznet)
	{
		EnableAllButtons(true);
	}
	
	public void OnConnectionDown(BasicFuzzNetter fuzznet)
	{
		EnableAllButtons(false);
	}
	
	private void EnableAllButtons(bool enabled)
	{
		for(int i=0;i<OnlineOnlyButtons.Length;++i)
		{
			UIButton button = UI.Instance.GetButton(OnlineOnlyButtons[i]);
			// Unknown names are logged and skipped, so the remaining buttons still update.
			if (button == null) {
				Debug.LogError(string.Format("[Connectivity] Error while attempting to {0} button. No such Managed button '{1}'.",enabled ? "enable" : "disable" ,OnlineOnlyButtons[i]));
				continue;
			}
			EnableButton(button,enabled);
		}
	}

	public static void EnableButton(UIButton button,bool enabled)
	{
		// Only an object active in the hierarchy is switched off and back on around the collider
		// change; an inactive one just has the collider flag set.
		bool wasActive = button.gameObject.activeInHierarchy;
		if (wasActive)
			button.gameObject.SetActive(false);
		button.gameObject.GetComponent<BoxCollider2D>().enabled = enabled;
		if (wasActive)
			button.gameObject.SetActive(true);
	}
}
