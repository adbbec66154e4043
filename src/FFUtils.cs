using UnityEngine;

/// <summary>
/// Small engine helpers of the studio's framework.
/// </summary>
public static class FFUtils
{
	/// <summary>
	/// Copies what a render texture holds into a new texture of its size, as ScreenCapture does:
	/// the render texture is made active for the read and the previous one put back.
	/// </summary>
	public static Texture2D RenderTextureToTexture2D(RenderTexture pRenderTexture)
	{
		Texture2D lTexture = new Texture2D(pRenderTexture.width, pRenderTexture.height, TextureFormat.RGBA32, false);
		RenderTexture lPrevious = RenderTexture.active;
		RenderTexture.active = pRenderTexture;
		lTexture.ReadPixels(new Rect(0, 0, pRenderTexture.width, pRenderTexture.height), 0, 0, false);
		lTexture.Apply();
		RenderTexture.active = lPrevious;
		return lTexture;
	}
}
