namespace ResourceMan
{
	/// <summary>
	/// Describes a themed asset path for the editor's asset picker: the folder it is picked from and
	/// its extension.
	/// </summary>
	public class ResManAsset
	{
		public ResManAsset(string folder = null, string ext = null, string extra1 = null, string extra2 = null, string extra3 = null)
		{
		}
	}
}
