namespace MessageScreens
{
	/// <summary>
	/// A screen or panel that shows one of the message manager's messages.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Hands the queued message to the screen before it is queued.
		/// </summary>
		void MessageSetup(MessageManager.MessageData pMsg);

		bool ReadyToDisplayMessage();

		void OnMessageManagerWillShow();

		/// <summary>
		/// Data for showing the message from the test menu.
		/// </summary>
		void OnTestMessage(out object pMessageData);
	}
}
