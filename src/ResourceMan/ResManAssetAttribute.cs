using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// Marks a string field as a themed asset path, drawn with the editor's asset picker.
	/// </summary>
	public class ResManAssetAttribute : PropertyAttribute
	{
		public ResManAssetAttribute(string folder = null, string ext = null, string extra1 = null, string extra2 = null, string extra3 = null)
		{
		}
	}
}
