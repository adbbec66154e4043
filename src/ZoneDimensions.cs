using UnityEngine;

[System.Serializable]
public class TransitionDimensions
{
	public float transitionLength;			// Length of the transition area in number of lanes
	public float exitZoneLength;					// Minimum distance that must be trailing behind before this transition is valid
	public bool isSkippable;
}

[System.Serializable]
public class ZoneDimensions
{
	[Header("~~ Zone ~~")]
	public float approxZoneLength;	// Some transition takes into account this length
	/// <summary>
	/// Added on top of approxZoneLength when planning the zone, so both values are in the same
	/// units.
	/// </summary>
	public float approxZoneTransitionLength; // Setting this will increase the zone's length by the length of it's transition. This is to appropriately plan for the zone.
	/// <summary>
	/// Bit flags of LayerCategory; zero means no requirement or exclusion.
	/// </summary>
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory laneItemsRequire = 0;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory laneItemsExclude = 0;
}

[System.Serializable]
public class ThemeStyle
{
	public bool isDebugTheme;
	public ResourceMan.Context themeContext;

	public bool enableAltTheme;
	public ResourceMan.Context altThemeContext;	// altThemeContext is alternate visualiation for tracLayers. It will be used every <altThemeContextIntervalDistance>, lasting for <altThemeContextLength> units.
	public float altThemeContextIntervalDistance;
	public float altThemeContextLength;

	/// <summary>
	/// Only counts as having an alternate theme when it is both enabled and the context holds at
	/// least one entry; an enabled but empty context is treated as no alternate theme.
	/// </summary>
	public bool HasAltTheme() { return enableAltTheme && altThemeContext.count > 0; }
}
