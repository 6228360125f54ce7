/*
 * Charge results: Perfect is 0, Average is 1 and Missed is 2.
 */
namespace KingdomsBattle
{
	public enum ChargeQualityType
	{
		Perfect = 0,
		Average,
		Missed,
	}
}
