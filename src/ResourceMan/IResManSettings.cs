namespace ResourceMan
{
	/// <summary>
	/// Project settings of the resource manager: where the themed resources sit in the project.
	/// </summary>
	public interface IResManSettings
	{
		string GetResourcesRoot();
	}
}
