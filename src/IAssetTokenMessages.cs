/// <summary>
/// Implemented by components of pooled assets that want to know when their asset is taken from
/// or returned to its pool.
/// </summary>
public interface IAssetTokenMessages
{
	void OnTakenFromPool();
	void OnReturnToPool();
}
