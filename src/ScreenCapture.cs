using UnityEngine;

using UnityStandardAssets.ImageEffects;

#region Screen Capture
/// <summary>
/// Screen capture.
/// </summary>
public class ScreenCapture : SingletonMonoBehaviour<ScreenCapture> {

	#region Member Declaration
	//public
	public BlurOptimized						m_BlurEffect 						= null;
	#endregion

	/// <summary>
	/// Captures camera view and stores it in a square texture
	/// </summary>
	/// <returns>The screenshot.</returns>
	/// <param name="lCamera">Capturing camera.</param>
	/// <param name="lSize">Dimensions of the square texture.</param>
	/// <param name="lTexture">Target texture.</param>
	/// <param name="lBlur">Should the image be blurred.</param>
	public Texture2D CaptureScreenshot(Camera lCamera, int lSize, Texture2D lTexture, bool lBlur)
	{
		// Blur is applied only for this single render and is always switched off again afterwards.
		m_BlurEffect.enabled = lBlur;
		lTexture = DoCapture(lCamera, lTexture, lSize, lSize);
		m_BlurEffect.enabled = false;
		return lTexture;
	}

	/// <summary>
	/// Captures camera view into a square FOV(taking given aspect ratio) texture
	/// </summary>
	/// <returns>The screenshot.</returns>
	/// <param name="lCamera">Capturing camera.</param>
	/// <param name="lSize">Dimensions of the square texture.</param>
	/// <param name="lAspect">Aspect ratio.</param>
	public Texture2D CaptureScreenshot(Camera lCamera, int lSize, float lAspect)
	{
		m_BlurEffect.enabled = false;
        // The camera's aspect and clear flags are saved so the temporary override can be undone
        // after the capture.
        float orignialAspect = lCamera.aspect;
        CameraClearFlags originalFlags = lCamera.clearFlags;
		lCamera.aspect = lAspect;
		// The projection matrix is reset so the new aspect takes effect before the render.
		lCamera.ResetProjectionMatrix();
		lCamera.clearFlags = CameraClearFlags.SolidColor;
		Texture2D texture = DoCapture(lCamera, null, lSize, lSize);
		lCamera.aspect = orignialAspect;
		lCamera.clearFlags = originalFlags;
		lCamera.ResetProjectionMatrix();
		return texture;
	}

	/// <summary>
	/// Captures UI panel and camera view and stores those to a square texture.
	/// </summary>
	/// <returns>The screenshot U.</returns>
	/// <param name="lCamera">Capturing camera.</param>
	/// <param name="lPanel">UI panel.</param>
	/// <param name="lSize">Dimensions of the square texture.</param>
	/// <param name="lTexture">Target texture.</param>
	public Texture2D CaptureScreenshotUI(Camera lCamera, UIPanel lPanel, int lSize, Texture2D lTexture)
	{
		lPanel.gameObject.SetActive(true);
		// The panel was just activated and has not yet run its Unity callbacks. Broadcasting them
		// forces the NGUI widgets to lay out and fill in before this frame's render.
		lPanel.BroadcastMessage("Start");
		lPanel.BroadcastMessage("Update");
		lPanel.BroadcastMessage("LateUpdate");
		lTexture = DoCapture(lCamera, lTexture, lSize, lSize);
		lPanel.gameObject.SetActive(false);
		return lTexture;
	}

	/// <summary>
	/// Captures camera view and stores it in a texture
	/// </summary>
	/// <returns>The capture.</returns>
	/// <param name="lCamera">Capturing camera.</param>
	/// <param name="lTexture">Target texture.</param>
	/// <param name="lWidth">Texture width.</param>
	/// <param name="lHeight">Texture height.</param>
	Texture2D DoCapture(Camera lCamera, Texture2D lTexture, int lWidth, int lHeight)
	{
		GameObject obj = lCamera.gameObject;
		bool active = obj.activeSelf;
		// An inactive camera object would not render, so it is turned on for the capture and its
		// earlier state is restored afterwards.
		obj.SetActive(true);

		if(lTexture == null)
		{
			lTexture = new Texture2D(lWidth, lHeight, TextureFormat.ARGB32, false);
		}
		else
		{
			// A texture that is passed in keeps its own size, and the requested size is ignored.
			lWidth = lTexture.width;
			lHeight = lTexture.height;
		}

		RenderTexture rt = RenderTexture.GetTemporary(lWidth, lHeight, 24);
		// Discarding the contents of the temporary texture skips restoring whatever it held when
		// it was last pooled.
		rt.DiscardContents(true, true);
		RenderTexture previous = RenderTexture.active;
		lCamera.targetTexture = rt;
		RenderTexture.active = rt;
		lCamera.Render();
		// ReadPixels copies from the currently active render texture, which is why rt is made
		// active before this call and the previous one is restored after it.
		lTexture.ReadPixels(new Rect(0, 0, lWidth, lHeight), 0, 0, false);
		lTexture.Apply();
		lTexture.name = "ScreenCapture";
		RenderTexture.active = previous;
		lCamera.targetTexture = null;
		RenderTexture.ReleaseTemporary(rt);

		obj.SetActive(active);

		return lTexture;
	}

}
#endregion
