/*
 * Unit actions numbered 0 to 3; Count, 4, equals the number of actions.
 */
namespace KingdomsBattle
{
	public enum UnitActionType
	{
		Move = 0,
		Fire,
		StopFire,
		Taunt,
		Count,
	}
}
