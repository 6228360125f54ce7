/*
 * Battle interaction modes: None is zero, then seven modes up to StartActiveSkill at 7.
 */
namespace KingdomsClient
{
	public enum ClientBattlePhaseInteractionType
	{
		None = 0,
		SelectingSwapSlot,
		SelectingTauntEnemy,
		SelectingRangeEnemy,
		SelectingPowerTarget,
		StopRangeAttack,
		SelectingArtilleryTarget,
		StartActiveSkill,
	}
}
