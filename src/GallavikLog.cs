/*
 * Reads the build number from a JSON text asset at startup and reports it, with a config string,
 * to MoonBug. Errors are logged when the asset or its key is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class GallavikLog : SingletonMonoBehaviour<GallavikLog>
{
	public string m_Version = string.Empty;
	private string m_BuildConfig = string.Empty;
	
	public string GetBuildConfig()
	{
		string lDebugText = string.Empty;
		
		// lDebugText is empty, so this returns "/" plus m_BuildConfig when that is non-empty, and
		// otherwise an empty string.
		if(lDebugText != m_BuildConfig)
			return lDebugText + "/" + m_BuildConfig;
		else
			return lDebugText;
	}
	
	void Start()
	{
		TextAsset tBuildInformation = (TextAsset)Resources.Load("buildInformation", typeof(TextAsset));
		if (tBuildInformation != null) 
		{
			Dictionary<string, object> tBuildConfig = (Dictionary<string, object>)Json.Deserialize(tBuildInformation.text);
			
			if (tBuildConfig.ContainsKey("buildNumber")) 
			{
				m_Version = tBuildConfig["buildNumber"].ToString();
			} 
			else 
			{
				// When the key is missing, m_Version keeps its previous value, which is empty by
				// default.
				Debug.LogError("[Application] buildInformation does not contain 'buildNumber' entry");
			}
		}
		else 
		{
			Debug.LogError("[Application] buildInformation text asset missing. No build numbers available");
		}
		
		MoonBug.ApplicationData(MoonBug.DataType.BuildNumber, string.Format ("Build Number: " + m_Version));
		MoonBug.ApplicationData(MoonBug.DataType.Config, string.Format ("Config: " + GetBuildConfig ()));
		
	}
}
