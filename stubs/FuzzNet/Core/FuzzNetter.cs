// Stand-in for the game server client library's connections ("fuzznetters"): Send hands requests
// to the in-process server stand-in (FuzzNetClient.FuzzServer.Server), which answers them in a
// later frame.
using System.Collections.Generic;

namespace FuzzNetClient
{
	public class BasicFuzzNetter
	{
		public enum ErrorMode
		{
			ProcessesAllResponses,
			/// <summary>
			/// When a later group is sent with this mode, the answers to the earlier groups are dropped.
			/// </summary>
			ProcessesOnlyResponsesFromTheLatestGroupSent
		}

		public class Options
		{
			/// <summary>
			/// When the server cannot be reached, answer at once with a FuzznetNetworkAccessError;
			/// otherwise the request waits until the connection is back.
			/// </summary>
			public bool networkErrorAsFuzzNetError;

			public ErrorMode errorMode;
		}

		/// <summary>
		/// A request on its way, with the options it was sent with.
		/// </summary>
		internal class Pending
		{
			public FuzzNetRequest Request;
			public Options Options;
		}

		internal readonly List<Pending> m_Pending = new List<Pending>();

		public void Send(FuzzNetRequest pRequest)
		{
			Send(new FuzzNetRequest[] { pRequest }, null);
		}

		public void Send(FuzzNetRequest pRequest, Options pOptions)
		{
			Send(new FuzzNetRequest[] { pRequest }, pOptions);
		}

		public void Send(FuzzNetRequest[] pRequests, Options pOptions)
		{
			Options lOptions = pOptions ?? new Options();
			if (lOptions.errorMode == ErrorMode.ProcessesOnlyResponsesFromTheLatestGroupSent)
			{
				foreach (Pending lPending in m_Pending)
				{
					if (lPending.Options.errorMode == ErrorMode.ProcessesOnlyResponsesFromTheLatestGroupSent)
					{
						lPending.Request.m_Cancelled = true;
					}
				}
			}
			foreach (FuzzNetRequest lRequest in pRequests)
			{
				lRequest.m_Cancelled = false;
				lRequest.fuzznetError = null;
				lRequest.fuzznetResponse = null;
				m_Pending.Add(new Pending { Request = lRequest, Options = lOptions });
			}
		}

		/// <summary>
		/// Answers the requests sent before this call, one at a time, so that a callback that throws
		/// leaves the rest for the next frame. Requests sent from a callback wait for the next call.
		/// </summary>
		internal void Process(FuzzServer.Server pServer)
		{
			List<Pending> lBatch = new List<Pending>(m_Pending);
			foreach (Pending lPending in lBatch)
			{
				if (!m_Pending.Contains(lPending))
				{
					continue;
				}
				FuzzNetRequest lRequest = lPending.Request;
				if (lRequest.m_Cancelled)
				{
					m_Pending.Remove(lPending);
					continue;
				}
				if (!pServer.Online)
				{
					if (!lPending.Options.networkErrorAsFuzzNetError)
					{
						continue;
					}
					m_Pending.Remove(lPending);
					lRequest.fuzznetError = new FuzznetNetworkAccessError("The server could not be reached.");
				}
				else
				{
					m_Pending.Remove(lPending);
					FuzzNetError lError;
					lRequest.fuzznetResponse = pServer.Answer(lRequest, AnonymousIdentifierManager.AnonymousIdentifier, out lError);
					lRequest.fuzznetError = lError;
				}
				if (lRequest.fuzznetRequestCompleteCallback != null)
				{
					lRequest.fuzznetRequestCompleteCallback(lRequest);
				}
			}
		}
	}

	/// <summary>
	/// The signed-in connection (this device's player).
	/// </summary>
	public class AuthenticatedFuzzNetter : BasicFuzzNetter
	{
		/// <summary>
		/// The lowest client version the server accepts ("" when it accepts any).
		/// </summary>
		public string RequiredClientVersion
		{
			get { return FuzzServer.Server.Current.RequiredClientVersion; }
		}
	}
}
