// Stand-in for the game server client library's configuration documents: the generic (global)
// configuration, static text documents and static data documents, and the client-side cache of
// the latter.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace FuzzNetClient.GenericConfiguration.Core
{
	/// <summary>
	/// Asks for the game's global configuration document.
	/// </summary>
	public class GetGenericConfiguration : FuzzNetRequest
	{
	}

	public class GetGenericConfigurationResponse : FuzzNetClientSerialisable
	{
		/// <summary>
		/// The document's keys and values, "$timestamp" (epoch milliseconds) among them.
		/// </summary>
		public Dictionary<string, object> Elements;
	}
}

namespace FuzzNetClient.StaticDataAPI.Core
{
	/// <summary>
	/// Asks for a static text document by name.
	/// </summary>
	public class GetStaticDocumentRequest : FuzzNetRequest
	{
		public string DocumentName;
	}

	public class GetStaticDocumentResponse : FuzzNetClientSerialisable
	{
		public string DocumentText;
	}

	/// <summary>
	/// Asks for a static data document, answered with a GetStaticDataResponse only when the server
	/// holds a newer one than TimeStamp (or another variation); otherwise with a plain success.
	/// </summary>
	public class GetStaticDataRequestIfNewer : FuzzNetRequest
	{
		public string DocumentName;
		public string VariationName;
		public long TimeStamp;
	}

	public class GetStaticDataResponse : FuzzNetClientSerialisable
	{
		public Dictionary<string, object> StaticData;
		public long TimeStamp;
		public string VariationName;
	}
}

namespace FuzzNetClient.StaticDataAPI.FuzzNetStaticDataCache
{
	/// <summary>
	/// Keeps the latest copy of one static data document (in PlayerPrefs) and asks the server for
	/// a newer one.
	/// </summary>
	public class FuzzNetStaticDataCache
	{
		private readonly BasicFuzzNetter m_FuzzNetter;
		private readonly string m_DocumentName;
		private readonly string m_VariationName;

		public FuzzNetStaticDataCache(BasicFuzzNetter pFuzzNetter, string pDocumentName, string pVariationName)
		{
			m_FuzzNetter = pFuzzNetter;
			m_DocumentName = pDocumentName;
			m_VariationName = pVariationName;
		}

		private string CacheKey
		{
			get { return "FuzzNetStaticDataCache_" + m_DocumentName + "_" + m_VariationName; }
		}

		/// <summary>
		/// Calls back with the server's newer document, else with the cached one (null when there is
		/// none); on an error, with the error and the cached one.
		/// </summary>
		public void GetLatestStaticData(Action<FuzzNetError, Core.GetStaticDataResponse> pCallback)
		{
			Core.GetStaticDataResponse lCached = null;
			string lJson = PlayerPrefs.GetString(CacheKey, string.Empty);
			if (!string.IsNullOrEmpty(lJson))
			{
				lCached = new Core.GetStaticDataResponse();
				lCached.Deserialise(Json.Deserialize(lJson) as Dictionary<string, object>);
			}
			Core.GetStaticDataRequestIfNewer lRequest = new Core.GetStaticDataRequestIfNewer();
			lRequest.DocumentName = m_DocumentName;
			lRequest.VariationName = m_VariationName;
			lRequest.TimeStamp = lCached == null ? 0 : lCached.TimeStamp;
			lRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest pRequest)
			{
				Core.GetStaticDataResponse lNewer = pRequest.fuzznetResponse as Core.GetStaticDataResponse;
				if (lNewer != null)
				{
					PlayerPrefs.SetString(CacheKey, lNewer.Serialise());
					PlayerPrefs.Save();
					lCached = lNewer;
				}
				pCallback(pRequest.fuzznetError, lCached);
			};
			m_FuzzNetter.Send(lRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
		}
	}
}
