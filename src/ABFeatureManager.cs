/*
 * Loads a remote feature configuration document and serves its values by key. Start restores the
 * last response cached in user settings, so GetSetting can answer before the network replies, then
 * sends a request carrying the cached timestamp and variation name. When a static-data response
 * arrives, it is serialised back under the same settings key and replaces the live configuration.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using FuzzNetClient;
using FuzzNetClient.StaticDataAPI.Core;
using BrivaRo.Analytics.Events;

public class ABFeatureManager : SingletonMonoBehaviour<ABFeatureManager>
{
    /// <summary>
    /// User setting key under which the serialised response is kept between sessions.
    /// </summary>
    const string CACHE_KEY = "ABFMCachedData";
    const string DOCUMENT_NAME = "FeatureConfiguration";

    GetStaticDataResponse m_ResponseData = null;

    Dictionary<string, object> m_Config;

	void Start () 
    {

        // get timeStamp
        GetStaticDataRequestIfNewer lRequest = new GetStaticDataRequestIfNewer();                
        string lConfigCache = null;
        // With no cached response, TimeStamp and VariationName keep the request's default values.
        if (User.Instance.GetSetting(CACHE_KEY, out lConfigCache))
        {
            Dictionary<string, object> jsonDict1 = Json.Deserialize(lConfigCache) as Dictionary<string, object>;
            this.m_ResponseData = new GetStaticDataResponse();
            this.m_ResponseData.Deserialise(jsonDict1);
            this.m_Config = this.m_ResponseData.StaticData;
            lRequest.TimeStamp       = m_ResponseData.TimeStamp;
            lRequest.VariationName   = m_ResponseData.VariationName;
        }
        lRequest.DocumentName = DOCUMENT_NAME;
        lRequest.fuzznetRequestCompleteCallback += this.OnRequestCompleted;
        GameController.Instance.fuzzNetter.Send(lRequest);
	}

    private void OnRequestCompleted(FuzzNetClient.FuzzNetRequest req)
    {
        // Any other response type is ignored, and the previously cached configuration stays in
        // use.
        if (req.fuzznetResponse is GetStaticDataResponse)
        {
            string lCache = req.fuzznetResponse.Serialise();
            User.Instance.SetSetting(CACHE_KEY, lCache);

            m_ResponseData = req.fuzznetResponse as GetStaticDataResponse; 
            
            m_Config = m_ResponseData.StaticData;
        }
    }


    public object GetSetting(string key) 
    {
        if (m_Config != null && m_Config.ContainsKey(key))
        {
            return m_Config[key];
        }
        return null;
    }

}
