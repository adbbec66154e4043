/// <summary>
/// Interstitial message for the sub-menu: `CreateMessage` asks the `MessageManager` singleton for
/// an Interstitial message, and `GetAdSector` returns `SUBMENU_INTERSTITIAL`.
/// </summary>
public class SubMenuInterstitialMessage : global::InterstitalMessage
{
    public const string MESSAGE_SPACE_NAME = "SubMenuInterstitials";

    private const string MESSAGE_TYPE_NAME = "Interstitial";

    public static void CreateMessage()
    {
        MessageScreens.MessageManager.Instance.CreateMessage("Interstitial");
    }

    protected override global::MiderelAdverts.AdSector GetAdSector()
    {
        return global::MiderelAdverts.AdSector.SUBMENU_INTERSTITIAL;
    }
}
