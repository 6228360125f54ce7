/*
 * Order kinds numbered from Power at 0 to EnableAIPlayers at 8.
 */
namespace KingdomsBattle
{
	public enum BattleOrderType
	{
		Power = 0,
		RangeAttack,
		ChangeSlot,
		ChargeBoost,
		FireArtillery,
		Taunt,
		StartActiveSkill,
		ArmiesWaitTime,
		EnableAIPlayers,
	}
}
