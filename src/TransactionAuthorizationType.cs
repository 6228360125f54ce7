/// <summary>
/// Authorization results: None is 0, UserValidated is 1 and UserDeclined is 2.
/// </summary>
public enum TransactionAuthorizationType
{
	None = 0,
	UserValidated,
	UserDeclined,
}
