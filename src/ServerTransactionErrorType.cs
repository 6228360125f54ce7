/// <summary>
/// Duplicate is the zero default, followed by FailedToSave, TransactionError and ServerError.
/// </summary>
public enum ServerTransactionErrorType
{
	Duplicate = 0,
	FailedToSave,
	TransactionError,
	ServerError,
}
