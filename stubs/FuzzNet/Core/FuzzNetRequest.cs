// Stand-in for the game server client library's request and error types: a request carries its
// completion callback and, once answered, the response or the error.
using System;

namespace FuzzNetClient
{
	/// <summary>
	/// Base of every request. Send queues it; the answer comes in a later frame, when the response
	/// or the error is set and the completion callback is called once.
	/// </summary>
	public class FuzzNetRequest
	{
		public Action<FuzzNetRequest> fuzznetRequestCompleteCallback;
		public FuzzNetError fuzznetError;
		public FuzzNetClientSerialisable fuzznetResponse;

		internal bool m_Cancelled;

		/// <summary>
		/// The request is dropped: no answer and no callback follow.
		/// </summary>
		public void CancelRequest()
		{
			m_Cancelled = true;
		}
	}

	/// <summary>
	/// An error answer (the server refused the request, or it could not be reached).
	/// </summary>
	public class FuzzNetError : FuzzNetClientSerialisable
	{
		public string message;

		public FuzzNetError()
		{
		}

		public FuzzNetError(string pMessage)
		{
			message = pMessage;
		}
	}

	/// <summary>
	/// The server could not be reached (given only to requests sent with networkErrorAsFuzzNetError).
	/// </summary>
	public class FuzznetNetworkAccessError : FuzzNetError
	{
		public FuzznetNetworkAccessError()
		{
		}

		public FuzznetNetworkAccessError(string pMessage) : base(pMessage)
		{
		}
	}

	/// <summary>
	/// The entry the request asks for does not exist on the server.
	/// </summary>
	public class OperationFailedEntryNotFoundError : FuzzNetError
	{
		public OperationFailedEntryNotFoundError()
		{
		}

		public OperationFailedEntryNotFoundError(string pMessage) : base(pMessage)
		{
		}
	}

	/// <summary>
	/// The server refuses this client's version.
	/// </summary>
	public class OperationFailedClientUpdateRequiredError : FuzzNetError
	{
		public OperationFailedClientUpdateRequiredError()
		{
		}

		public OperationFailedClientUpdateRequiredError(string pMessage) : base(pMessage)
		{
		}
	}

	/// <summary>
	/// The answer to a request that carries nothing back but its success.
	/// </summary>
	public class OperationSucceeded : FuzzNetClientSerialisable
	{
	}
}
