/// <summary>
/// A screen that may show the message manager's messages while it is the top screen, in the
/// message space of the given name.
/// </summary>
public interface IMessageManagerSpace
{
	bool AllowMessageManagerMessages { get; }

	string MessageManagerSpaceName { get; }
}
