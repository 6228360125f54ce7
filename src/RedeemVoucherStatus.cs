/// <summary>
/// Errors take 0 to 3 and Success is 4, so the zero default is ErrorUnknown.
/// </summary>
public enum RedeemVoucherStatus
{
	ErrorUnknown = 0,
	ErrorUsed,
	ErrorExpired,
	ErrorInvalid,
	Success = 0x00000004,
}
