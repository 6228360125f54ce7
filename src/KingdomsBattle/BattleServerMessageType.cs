/*
 * Server message kinds numbered from SetupBattle at 0 to LiveOpsMessage at 5.
 */
namespace KingdomsBattle
{
	public enum BattleServerMessageType
	{
		SetupBattle = 0,
		StartBattle,
		BattleOrder,
		StartVictory,
		StartConsumables,
		LiveOpsMessage,
	}
}
