/// <summary>
/// Example:
/// Battle quest completed.
/// </summary>
public class GameActionBattleQuestComplete : GameAction
{
    public GameActionBattleQuestComplete()
    {

    }
}
