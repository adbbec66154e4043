/*
 * Shows a scrollable list of country flags loaded from the "flags" asset bundle, and keeps the
 * chosen flag's texture name in the user's "Flag" setting. Opening the screen, or MessageSetup on
 * the message path, starts an async load of every texture in the bundle. FlagsDownloaded then
 * builds one row per texture, sorted by localised country name, and centres the view on the row
 * matching the saved flag. Clicking a row runs SelectFlag, which stores the texture, saves the
 * setting, refreshes the character and hides the screen. FlagsDownloadedDirect restores the saved
 * flag's texture without building rows, and readyToDisplay is cleared when a load starts and set
 * once rows exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrivaRo.FFBundleManager;

public class FlagSelection : UISingletonScreen<FlagSelection>, MessageScreens.IMessage
{
    /// <summary>
    /// Pairs each texture with its localised name so rows can be sorted by the text the user sees
    /// rather than by asset name.
    /// </summary>
    private class FlagData
    {
        public string CountryName;
        public Texture2D FlagTexture;
    }

    private class FlagGenerationData
    {
        public string character;
        public string outfit;
        public string maskName;
    }

    // Actual UI
    public UITable m_table;
    public GameObject m_languageRowPrefab;

    [SerializeField]
    private UIPanel m_ScrollPanel;
    [SerializeField]
    private UIScrollView m_ScrollView;

    [Header("Processing & Data")]

    [SerializeField]
    private TShirtPostProcess postProcessor;

    [SerializeField]
    private string[] outfitNames;
    [SerializeField]
    private string[] validCharacters;

    /// <summary>
    /// Texture of the flag last chosen in SelectFlag or restored in FlagsDownloadedDirect.
    /// </summary>
    public UnityEngine.Texture m_CurrentFlagTexture;

    [Header("Downloading")]
    [SerializeField]
    private GameObject m_Downloading;

    protected override string m_ScreenName
    {
        get
        {
            return "FlagSelection";
        }
    }

    /// <summary>
    /// The downloading indicator is turned on before the load request and turned off again at the
    /// start of FlagsDownloaded.
    /// </summary>
    public override void ShowMenu_InvokeNextFrame()
    {
        this.m_Downloading.SetActive(true);
        base.ShowMenu_InvokeNextFrame();
        SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAllAssetsAsync("flags", typeof(Texture2D), -1, FlagsDownloaded);
    }

    private bool readyToDisplay = false;

    /// <summary>
    /// Opening is refused only when there is no network and the bundle is not loaded yet, so a
    /// cached bundle still lets the screen open offline.
    /// </summary>
    public override void ShowMenu()
    {
        this.readyToDisplay = false;

        // Without internet, stop now and display it.
        if (Application.internetReachability == NetworkReachability.NotReachable &&
            SingletonMonoBehaviour<AssetBundleManager>.Instance.GetLoadedState("flags") == AssetBundleManager.LoadedState.NotLoaded)
        {
            UISingletonScreen<Message>.Instance.DisplayConnectionRequired();
            // Returning here skips base.ShowMenu, so the screen stays hidden while the connection
            // message shows.
            return;
        }

        base.ShowMenu();
    }

    private void FlagsDownloaded(AssetBundleLoadedArgs obj)
    {
        m_Downloading.SetActive(false);

        // Reposition scroll view to top (in case we were somewhere else)
        m_ScrollView.ResetPosition();

        // Destroy existing children
        Generic.DestroyChildren(m_table.transform);

        GameObject currentFlagTableObject = null;

        AssetBundleLoadAssetsOperation loadedAssetOp = obj.operation as AssetBundleLoadAssetsOperation;
        if (loadedAssetOp != null)
        {
            // With no bundle and no editor simulation, the download error is logged and the method
            // stops, leaving the table empty and readyToDisplay unchanged.
            if (obj.loadedBundle == null && !SingletonMonoBehaviour<AssetBundleManager>.Instance.SimulateAssetBundleInEditor)
            {
                string reason = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetDownloadError(obj.bundleName);
                Debug.LogError(reason);
                return;
            }

            List<FlagData> flags = new List<FlagData>();
            Texture2D[] textureAssets = loadedAssetOp.GetAssets<Texture2D>();
            for (int i = 0; i < textureAssets.Length; ++i)
            {
                // The localisation key comes from the texture name, for example texture "fr" gives
                // key "country_fr".
                string country = string.Format("country_{0}", textureAssets[i].name);
                flags.Add(new FlagData 
                {
                    CountryName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(country),
                    FlagTexture = textureAssets[i]
                });
            }

            // Order the country names
            var orderedFlags = flags.OrderBy(f => f.CountryName);

            string theFlag = null;
            // If no setting exists, theFlag can stay null, and then the first sorted row is the
            // centring target.
            SingletonMonoBehaviour<User>.Instance.GetSetting("Flag", out theFlag);

            // Create the actual UI and set it up
            foreach (FlagData flag in orderedFlags)
            {
                GameObject newObject = GameObject.Instantiate(m_languageRowPrefab);

                UILabel label = newObject.GetComponentInChildren<UILabel>();
                label.text = flag.CountryName;

                UITexture texture = newObject.GetComponentInChildren<UITexture>();
                texture.mainTexture = flag.FlagTexture;

                UIButton button = newObject.transform.GetComponentInChildren<UIButton>();
                // The delegate binds SelectFlag by name, so this string must match that method.
                // parameters[0] is its texture argument, which gives each button its own flag.
                EventDelegate deleg = new EventDelegate(this, "SelectFlag");
                deleg.parameters[0] = new EventDelegate.Parameter(flag.FlagTexture);
                button.onClick.Add(deleg);

                Generic.ObjectAttach(newObject.transform, m_table.transform);

                // The first row is the fallback target, and any row whose texture name matches the
                // saved flag replaces it. The match ignores case, so "FR" matches texture "fr".
                if (currentFlagTableObject == null || (theFlag != null && theFlag.Equals(flag.FlagTexture.name, StringComparison.OrdinalIgnoreCase)))
                {
                    currentFlagTableObject = newObject;
                }
            }

        }

        this.readyToDisplay = true;

        // Layout must run after every row is attached, so that centring uses final row positions.
        m_table.Reposition();

        UIUtil.CenterOnChildInstant(m_ScrollPanel, m_ScrollView, currentFlagTableObject.transform);
    }

    private void FlagsDownloadedDirect(AssetBundleLoadedArgs obj)
    {            
        string theFlag = String.Empty;
        SingletonMonoBehaviour<User>.Instance.GetSetting("Flag", out theFlag);

        // If the saved name is not in the bundle, the texture named "default" is used instead.
        Texture2D flagTexture = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetSync("flags", theFlag, typeof(Texture2D)) as Texture2D;
        if (flagTexture == null)
        {
            flagTexture = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetSync("flags", "default", typeof(Texture2D)) as Texture2D;
        }

        m_CurrentFlagTexture = flagTexture;

        // The bundle is unloaded once the single texture has been taken from it.
        SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadAssetBundle(obj.bundleName);                            
    }

    private void SelectFlag(UnityEngine.Texture flagTexture)
    {
        m_CurrentFlagTexture = flagTexture;
        
        // The texture's asset name is what gets saved. FlagsDownloaded and FlagsDownloadedDirect
        // look flags up by this name.
        SingletonMonoBehaviour<User>.Instance.SetSetting("Flag", flagTexture.name);

        // This runs after the setting is saved and m_CurrentFlagTexture is set.
        SingletonMonoBehaviour<CharacterManager>.Instance.RefreshCharacter(true);
        HideMenu();
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {
        string theFlag = string.Empty;
        bool hasFlag = SingletonMonoBehaviour<User>.Instance.GetSetting("Flag", out theFlag);

        // A saved flag also starts a direct restore, and the full list load below always starts.
        if (hasFlag)
        {
            SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAllAssetsAsync("flags", typeof(Texture2D), -1, FlagsDownloadedDirect);            
        }

        this.readyToDisplay = false;
        SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAllAssetsAsync("flags", typeof(Texture2D), -1, FlagsDownloaded);
    }

    /// <summary>
    /// The message is offered only when no flag is saved, under the same network-or-cached-bundle
    /// condition that ShowMenu checks.
    /// </summary>
    public bool ReadyToDisplayMessage()
    {
        // Don't show this message if we've already got a flag.
        string theFlag = string.Empty;
        bool hasFlag = SingletonMonoBehaviour<User>.Instance.GetSetting("Flag", out theFlag);

        if (hasFlag)
        {
            return false;
        }

        return (Application.internetReachability != NetworkReachability.NotReachable || SingletonMonoBehaviour<AssetBundleManager>.Instance.GetLoadedState("flags") != AssetBundleManager.LoadedState.NotLoaded);
    }

    public void OnMessageManagerWillShow() { }
    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = null;
    }
}
