/// <summary>
/// Four value kinds numbered 0 to 3, with RTPCValue_Default as zero.
/// </summary>
public enum RTPCValue_type
{
	RTPCValue_Default = 0,
	RTPCValue_Global,
	RTPCValue_GameObject,
	RTPCValue_Unavailable,
}
