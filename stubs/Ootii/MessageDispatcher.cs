// Stand-in for ootii's messages (com.ootii.Messages): src only imports the namespace
// (FlashSalePopup.cs) and sends no message, so its dispatcher has no members here.
namespace com.ootii.Messages
{
	public static class MessageDispatcher
	{
	}
}
