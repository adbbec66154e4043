namespace SoldaTo
{
	/// <summary>
	/// One local notification: its id, how many minutes from now it fires, and what it shows.
	/// </summary>
	public class NotificationData
	{
		public int id;
		public int minutes;
		public string body;
		public string title;
		public string sound;
	}
}
