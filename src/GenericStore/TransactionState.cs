/*
 * Purchase transaction states: None is zero and the rest count up to Processed at 6.
 */
namespace GenericStore
{
	public enum TransactionState
	{
		None = 0,
		Pending,
		UserValidated,
		ServerValidated,
		Failed,
		WaitingForPurchaseAck,
		Processed,
	}
}
