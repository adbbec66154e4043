// Stand-in for the engine's WWW: reads a local file (a path or a file:// address) at once; any other
// address answers with an error, as the stand-in has no network.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] m_Bytes;

		public WWW(string pUrl)
		{
			url = pUrl;
			string lPath = pUrl.StartsWith("file://", StringComparison.Ordinal) ? new Uri(pUrl).LocalPath : pUrl;
			if (pUrl.Contains("://") && !pUrl.StartsWith("file://", StringComparison.Ordinal))
			{
				error = "Cannot connect to destination host";
			}
			else if (!File.Exists(lPath))
			{
				error = "Cannot open file: " + lPath;
			}
			else
			{
				m_Bytes = File.ReadAllBytes(lPath);
			}
		}

		public string url { get; private set; }

		/// <summary>Null when the request worked.</summary>
		public string error { get; private set; }

		public bool isDone
		{
			get { return true; }
		}

		public override bool keepWaiting
		{
			get { return false; }
		}

		public byte[] bytes
		{
			get { return m_Bytes == null ? new byte[0] : (byte[])m_Bytes.Clone(); }
		}

		public string text
		{
			get { return m_Bytes == null ? "" : new System.Text.UTF8Encoding(false).GetString(m_Bytes); }
		}

		/// <summary>The image as a texture: sized from PNG data; a small blank one otherwise.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D lTexture = new Texture2D(8, 8);
				LoadImageIntoTexture(lTexture);
				return lTexture;
			}
		}

		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		public void LoadImageIntoTexture(Texture2D pTexture)
		{
			if (m_Bytes != null)
			{
				pTexture.LoadImage(m_Bytes);
			}
		}

		public void Dispose()
		{
		}
	}
}
