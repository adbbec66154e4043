/*
 * Points the resource manager at a fixed track resources root and declares three theme identifier
 * constants.
 */
using UnityEngine;

public class ResManSettings : ResourceMan.IResManSettings
{
	public const string kTrackResourcesRoot = "Assets/Game/Track/Resources";

	public const string kCoreTheme = "Core";
	public const string kBossTheme = "Boss";
	public const string kBlockworldTheme = "Blockworld";

	public string	GetResourcesRoot()
	{
		return kTrackResourcesRoot;
	}
}
