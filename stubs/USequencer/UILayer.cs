// Stand-in for uSequencer's UILayer, the screen layer its UI events draw on; src only keeps one in
// a field (USNGUIFadeScreenEvent) and names no value.
namespace WellFired
{
	public enum UILayer
	{
	}
}
