using System.Collections.Generic;

/// <summary>
/// A named notification count and the badges on screen that show it.
/// </summary>
public class FFBadge
{
	public int Count;

	public readonly List<FFBadgeHandlerBase> Handlers = new List<FFBadgeHandlerBase>();
}
