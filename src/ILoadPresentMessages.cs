/// <summary>
/// Told by the track builder around its first show of a newly loaded object, so the object can
/// show all its variants for loading and then go back to its own look.
/// </summary>
public interface ILoadPresentMessages
{
	void OnWillPresentForLoad();
	void OnDidPresentForLoad();
}
