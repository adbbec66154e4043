// Stand-in for namespaces of the game server client library that the game imports without using
// any of their types (and, under their joined names, those the game imported as SelnoRelClient.*,
// MoonBackend.* and FuzzNetClient.MiderelTrollRace2.*). Each holds one empty marker so that the
// using lines resolve.
namespace FuzzNet { public static class NamespaceMarker { } }
namespace FuzzNet.Client { public static class NamespaceMarker { } }
namespace FuzzNet.Data { public static class NamespaceMarker { } }
namespace FuzzNet.PlayerService.DataContract { public static class NamespaceMarker { } }
namespace FuzzNetClient.Badge { public static class NamespaceMarker { } }
namespace FuzzNetClient.Bulletins { public static class NamespaceMarker { } }
namespace FuzzNetClient.Container { public static class NamespaceMarker { } }
namespace FuzzNetClient.FeatureToggle { public static class NamespaceMarker { } }
namespace FuzzNetClient.Impl { public static class NamespaceMarker { } }
namespace FuzzNetClient.LoginAPI.Core { public static class NamespaceMarker { } }
namespace FuzzNetClient.Matchmaking.Core { public static class NamespaceMarker { } }
namespace FuzzNetClient.Store.Extensions { public static class NamespaceMarker { } }
namespace FuzzNetClient.Store.Serialization { public static class NamespaceMarker { } }
namespace FuzzNetClient.Welrovio.Tournaments { public static class NamespaceMarker { } }
namespace FuzzNetClient.HugoTrollRace2.Receipts { public static class NamespaceMarker { } }
namespace FuzzNetClient.HugoTrollRace2.Core.BoardItems { public static class NamespaceMarker { } }
namespace FuzzNetClient.BrivaRoShared { public static class NamespaceMarker { } }
namespace FuzzNetClient.BrivaRoNetShared { public static class NamespaceMarker { } }
namespace FuzzNetClient.Core.Store.Items { public static class NamespaceMarker { } }
