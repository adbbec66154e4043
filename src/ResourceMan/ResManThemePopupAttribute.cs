using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// Marks a string field as a theme name, drawn as a list of the known themes in the editor.
	/// </summary>
	public class ResManThemePopupAttribute : PropertyAttribute
	{
	}
}
