// The namespace of the studio's shared message screens, which MainMenuInterstitialMessage imports
// without using any of its types.
namespace CommonMessages { }
