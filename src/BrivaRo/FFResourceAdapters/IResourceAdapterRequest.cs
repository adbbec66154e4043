namespace BrivaRo.FFResourceAdapters
{
	/// <summary>
	/// A resource load that may finish later: poll IsDone, then read Asset.
	/// </summary>
	public interface IResourceAdapterRequest
	{
		bool IsDone();

		UnityEngine.Object Asset { get; }
	}
}
