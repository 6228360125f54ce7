/*
 * Holds two resource type and amount pairs, with no behaviour.
 */
namespace KingdomsRealm
{

public class BattleReward
{
	public ResourceType Type1;
	public int Amount1;
	
	public ResourceType Type2;
	public int Amount2;
}

}
