// Stand-in for Unibill's product definitions and purchase answers (namespace Unibill).
namespace Unibill
{
	public enum PurchaseFailureReason
	{
		PAYMENT_DECLINED,
		REFUND_ALREADY_OWNED,
	}

	public class ProductDefinition
	{
		/// <summary>
		/// The purchase type is dropped here, whereas Unibill's definition keeps it as the
		/// product's type.
		/// </summary>
		public ProductDefinition(string pId, PurchaseType pType)
		{
			Id = pId;
		}

		public string Id { get; private set; }
	}

	public class PurchaseEvent
	{
		public PurchaseEvent(PurchasableItem pItem, string pReceipt)
		{
			PurchasedItem = pItem;
			Receipt = pReceipt;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
	}

	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem pItem, PurchaseFailureReason pReason)
		{
			PurchasedItem = pItem;
			Reason = pReason;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
	}
}
