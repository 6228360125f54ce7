/// <summary>
/// Sampling levels run from Off at 0 to On at 4, and Count is 5.
/// </summary>
public enum MetricsSamplingRateType
{
	Off = 0,
	VeryLow,
	Low,
	Medium,
	On,
	Count,
}
