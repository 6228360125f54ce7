/*
 * A FlashingButton subtype that BattlePanel.InitialiseButton registers with ClientBattle.Instance.
 */
namespace KingdomsClient
{
	public class BattleButton : FlashingButton 
	{
	}
}
