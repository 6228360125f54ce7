/*
 * Client message kinds numbered from Connect at 0 to Info at 7.
 */
namespace KingdomsBattle
{
	public enum BattleClientMessageType
	{
		Connect = 0,
		SetupBattleDone,
		ConsumableChosen,
		ConsumablesEnd,
		BattleEnd,
		Surrender,
		Order,
		Info,
	}
}
