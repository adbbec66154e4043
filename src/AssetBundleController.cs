/*
 * Configures the shared asset bundle manager for device over-the-air bundles. Start passes
 * DelayInvoke to InvokeFrameFF instead of calling it directly, and DelayInvoke sets the server
 * base URL and then initializes the manager.
 */
using BrivaRo.FFBundleManager;
using UnityEngine;

public class AssetBundleController : MonoBehaviour {

    public bool m_LocalManifest = false;

    [Header("Editor Bundles")]
    public int m_EditorBundleVersion = 2;
    public string m_EditorOTAServerURL = "http://bundles.example:8800/AssetBundles/Welrovio/{0}";
    public string m_EditorOTAUploadURL = "\\\\buildshare.example/OTABuilds/AssetBundles/Welrovio/{0}";


    [Header("OTA (Non Distribution) Device Bundles")]
    public string m_DeviceOTAServerURL = "http://bundles.example:8800/Publisher/Welrovio/Dev/Build{0}/AssetBundles";


    public void Start()
    {
        this.InvokeFrameFF("DelayInvoke", 1);
    }

    void DelayInvoke()
    {
        // The base URL is assigned before Initialize is called, with the build number filling {0}
        // in the device URL template.
        AssetBundleManager.Instance.OTAServerBaseUrl = string.Format(m_DeviceOTAServerURL, BuildConfig.GetData("BuildNumber"));
        AssetBundleManager.Instance.Initialize(AssetBundleManager.ServerType.DevOTA, m_LocalManifest);
    }

}
