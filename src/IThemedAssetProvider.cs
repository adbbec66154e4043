/// <summary>
/// Lends out pooled instances of asset paths, looked up in the themes of a context.
/// </summary>
public interface IThemedAssetProvider
{
	void TakeAsset(string pResManPath, ResourceMan.Context pThemeContext, out AssetToken pToken);
	bool TryTakeAsset(string pResManPath, ResourceMan.Context pThemeContext, out AssetToken pToken);
}
