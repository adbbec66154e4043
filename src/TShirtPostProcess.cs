/*
 * Builds a material from the Hidden/TShirt shader and turns a shirt base texture, a flag, a mask
 * and a TShirtData layout into that material's shader parameters. ExecuteInEditMode lets Awake run
 * in the editor as well, so the material exists there too. The completion callback and file name
 * are only stored by this code.
 */
using UnityEngine;
using System;


[ExecuteInEditMode]
public class TShirtPostProcess : MonoBehaviour
{
	[SerializeField]
	public RenderTexture	resultTexture		= null;
	private Texture			baseTexture;
	public Material			material			= null;
	System.Action			onComplete;
	string					saveFileName;
 
 	#region Unity Methods
	void Awake()
	{
		material = new Material(Shader.Find("Hidden/TShirt"));
	}
	#endregion

	#region Configure
	public void SetCompleteCallback(Action onComplete)
	{
		this.onComplete = onComplete;
	}
	
	public void SetFilename(string filename)
	{
		saveFileName = filename;
	}
	
	public void SetTextureData(Texture baseTexture, Texture flag, Texture multiMask, TShirtData data)
	{
		// Nothing is set if Awake has not created the material yet.
		if(material == null)
		{
			return;
		}
		this.baseTexture = baseTexture;
		// The base texture is stored before the null check, so a null call still clears the
		// earlier one.
		if(baseTexture == null)
		{
			Debug.LogError("Base texture is null");
			return;
		}
		material.SetTexture("_BaseTexture", baseTexture);
		material.SetTexture("_FlagFront", flag);
		material.SetTexture("_MultiMask", multiMask);

		float flagAspectRatio = 1.0f;
		if(flag != null)
		{
			// Width over height, so a 2:1 flag gives 2 and doubles the y scale on both sides; with
			// no flag the ratio stays 1.
			flagAspectRatio = (float)flag.width/(float)flag.height;
		}
		material.SetVector("_Scale", new Vector4(data.front.textureScale.x,
		                                         data.front.textureScale.y*flagAspectRatio,
		                                         data.back.textureScale.x,
		                                         data.back.textureScale.y*flagAspectRatio
		                                         ));
		// Front and back share one vector, xy front and zw back, the same packing as _Scale.
		material.SetVector("_Offset", new Vector4(data.front.uvoffset.x,
		                                          data.front.uvoffset.y,
		                                          data.back.uvoffset.x,
		                                          data.back.uvoffset.y
		                                         ));

		// Layout rotations are kept in degrees and the shader receives radians, so 90 becomes
		// about 1.571.
		material.SetFloat("_FrontRotation", data.front.rotation*Mathf.Deg2Rad);
		material.SetFloat("_BackRotation", data.back.rotation*Mathf.Deg2Rad);
	}
	#endregion
}
