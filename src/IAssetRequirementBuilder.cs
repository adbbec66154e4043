/// <summary>
/// Collects how many instances of each asset path a layer needs at once.
/// </summary>
public interface IAssetRequirementBuilder
{
	void Add(string pResManPath, int pCount = 1);
}
