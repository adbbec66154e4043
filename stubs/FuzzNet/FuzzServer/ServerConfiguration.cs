// Stand-in for the game's online server: its configuration documents.
using System.Collections.Generic;
using FuzzNetClient.GenericConfiguration.Core;
using FuzzNetClient.StaticDataAPI.Core;
using UnityEngine;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		/// <summary>
		/// Where the build bundles its snapshot of the server's documents; the server starts from it.
		/// </summary>
		private const string SNAPSHOT_PATH = "PreCache/Default/PreCached_";

		/// <summary>
		/// The global configuration document (starts as the bundled snapshot).
		/// </summary>
		public Dictionary<string, object> GenericConfiguration;

		/// <summary>
		/// Static text documents by name, read from Resources/FuzzServer/ when first asked for.
		/// </summary>
		public readonly Dictionary<string, string> StaticDocuments = new Dictionary<string, string>();

		/// <summary>
		/// Static data documents by name (StaticData, TimeStamp), from the bundled snapshots.
		/// </summary>
		public readonly Dictionary<string, GetStaticDataResponse> StaticData = new Dictionary<string, GetStaticDataResponse>();

		/// <summary>
		/// The lowest client version the server accepts, from the static configuration document.
		/// </summary>
		public string RequiredClientVersion
		{
			get
			{
				string lText = GetStaticDocument("StaticConfiguration");
				Dictionary<string, object> lDocument = lText == null ? null : MiniJSON.Json.Deserialize(lText) as Dictionary<string, object>;
				object lVersion;
				return lDocument != null && lDocument.TryGetValue("$RequiredClientVersionAndroid", out lVersion) ? (string)lVersion : string.Empty;
			}
		}

		private void RegisterConfiguration()
		{
			GenericConfiguration = LoadJson(SNAPSHOT_PATH + "GlobalConfig") as Dictionary<string, object>;

			Register<GetGenericConfiguration>((pRequest, pPlayer) =>
			{
				if (GenericConfiguration == null)
				{
					return new OperationFailedEntryNotFoundError("No global configuration.");
				}
				return new GetGenericConfigurationResponse { Elements = GenericConfiguration };
			});

			Register<GetStaticDocumentRequest>((pRequest, pPlayer) =>
			{
				string lText = GetStaticDocument(pRequest.DocumentName);
				if (lText == null)
				{
					return new OperationFailedEntryNotFoundError("No static document " + pRequest.DocumentName + ".");
				}
				return new GetStaticDocumentResponse { DocumentText = lText };
			});

			Register<GetStaticDataRequestIfNewer>((pRequest, pPlayer) =>
			{
				GetStaticDataResponse lData = GetStaticData(pRequest.DocumentName);
				if (lData == null)
				{
					return new OperationFailedEntryNotFoundError("No static data " + pRequest.DocumentName + ".");
				}
				if (lData.TimeStamp <= pRequest.TimeStamp && lData.VariationName == pRequest.VariationName)
				{
					return new OperationSucceeded();
				}
				return lData;
			});
		}

		private string GetStaticDocument(string pName)
		{
			string lText;
			if (!StaticDocuments.TryGetValue(pName, out lText))
			{
				TextAsset lAsset = Resources.Load("FuzzServer/" + pName) as TextAsset;
				lText = lAsset == null ? null : lAsset.text;
				StaticDocuments[pName] = lText;
			}
			return lText;
		}

		/// <summary>
		/// A bundled snapshot {"$timestamp": ..., keys...} becomes the document's data and time stamp.
		/// </summary>
		private GetStaticDataResponse GetStaticData(string pName)
		{
			GetStaticDataResponse lData;
			if (!StaticData.TryGetValue(pName, out lData))
			{
				Dictionary<string, object> lSnapshot = LoadJson(SNAPSHOT_PATH + pName) as Dictionary<string, object>;
				if (lSnapshot != null)
				{
					lData = new GetStaticDataResponse { StaticData = lSnapshot, TimeStamp = (long)lSnapshot["$timestamp"], VariationName = "Default" };
					lSnapshot.Remove("$timestamp");
				}
				StaticData[pName] = lData;
			}
			return lData;
		}
	}
}
