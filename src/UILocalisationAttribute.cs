using UnityEngine;

/// <summary>
/// Marks a string or string array field that holds localisation keys rather than display text.
/// </summary>
public class UILocalisationAttribute : PropertyAttribute
{
	public readonly string filter;

	public UILocalisationAttribute()
	{
	}

	public UILocalisationAttribute(string pFilter)
	{
		filter = pFilter;
	}
}
