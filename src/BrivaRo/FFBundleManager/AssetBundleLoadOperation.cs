using System;
using UnityEngine;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// A queued load from a bundle; AssetBundleManager runs it and then calls its callback.
	/// </summary>
	public abstract class AssetBundleLoadOperation
	{
		internal abstract void Load();
	}

	/// <summary>
	/// Loads one asset of a bundle.
	/// </summary>
	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private string m_Path;
		private Type m_Type;
		private UnityEngine.Object m_Asset;

		public AssetBundleLoadAssetOperation(string pPath, Type pType)
		{
			m_Path = pPath;
			m_Type = pType;
		}

		internal override void Load()
		{
			m_Asset = Resources.Load(m_Path, m_Type);
		}

		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return m_Asset as T;
		}
	}

	/// <summary>
	/// Loads the assets of a bundle.
	/// </summary>
	public class AssetBundleLoadAssetsOperation : AssetBundleLoadOperation
	{
		private string m_Path;
		private Type m_Type;
		private UnityEngine.Object[] m_Assets;

		public AssetBundleLoadAssetsOperation(string pPath, Type pType)
		{
			m_Path = pPath;
			m_Type = pType;
		}

		internal override void Load()
		{
			m_Assets = Resources.LoadAll(m_Path, m_Type);
		}

		public T[] GetAssets<T>() where T : UnityEngine.Object
		{
			return Array.ConvertAll(m_Assets, lAsset => lAsset as T);
		}
	}

	/// <summary>
	/// Loads every asset of a bundle.
	/// </summary>
	public class AssetBundleLoadAllAssetsOperationFull : AssetBundleLoadAssetsOperation
	{
		public AssetBundleLoadAllAssetsOperationFull(string pPath, Type pType) : base(pPath, pType)
		{
		}
	}
}
