/*
 * Builds the paths for pre-cached text files for each client build type and loads them through
 * Unity Resources. A lazily created shared instance serves these calls. Overloads without a build
 * type take it from FuzzNetterManager.Instance.ClientBuildType.
 */
using System.IO;

using FuzzNetClient;

using UnityEngine;

//Loads Files from Path : "Resources/PreCache"
public class CacheManager
{
	private static CacheManager _Instance;
	public string[] clientBuildTypes = new string[] { "Default", "china" };

	public CacheManager()
	{
	}

	public static CacheManager Instance
	{
		get
		{
			// Creates the instance on first access, with no locking, so it assumes access from
			// Unity's single main thread.
			if (_Instance == null)
			{
				_Instance = new CacheManager();
			}

			return _Instance;
		}
	}

	public TextAsset LoadCachedFile(string fileName)
	{
		return (TextAsset)Resources.Load(GetFileResourcePath(FuzzNetterManager.Instance.ClientBuildType, fileName));
	}

	public TextAsset LoadCachedFile(string clientBuildType, string fileName)
	{
		return (TextAsset)Resources.Load(this.GetFileResourcePath(clientBuildType, fileName));
	}

	public string GetFileResourcePath(string fileName)
	{
		return this.GetFileResourcePath(FuzzNetterManager.Instance.ClientBuildType, fileName);
	}

	public string GetFileResourcePath(string clientBuildType, string fileName)
	{
		// The path is relative to a Resources folder and has no extension, as Resources.Load
		// expects; for example ("Default", "config") gives "PreCache/Default/config".
		return "PreCache/" + clientBuildType + "/" + fileName;
	}

	public string GetFileDataPath(string fileName)
	{
		return this.GetFileDataPath(FuzzNetterManager.Instance.ClientBuildType, fileName);
	}

	public string GetFileDataPath(string clientBuildType, string fileName)
	{
		// Gives the file-system location of the same file that GetFileResourcePath addresses,
		// under the project's PreCached/Resources folder.
		return Application.dataPath + "/PreCached/Resources/PreCache/" + clientBuildType + "/" + fileName;
	}
}
