/// <summary>
/// Collects how many view components of each type a layer needs at once.
/// </summary>
public interface IObjectRequirementBuilder
{
	void Add(System.Type pType, int pCount = 1);
}
