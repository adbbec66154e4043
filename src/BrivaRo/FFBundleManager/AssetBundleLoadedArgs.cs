using UnityEngine;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Handed to a load's callback: the finished operation, the bundle it read (null when the assets
	/// were simulated) and the bundle's name.
	/// </summary>
	public class AssetBundleLoadedArgs
	{
		public AssetBundleLoadOperation operation;
		public AssetBundle loadedBundle;
		public string bundleName;
	}
}
