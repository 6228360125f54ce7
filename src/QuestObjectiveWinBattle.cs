/*
 * Counts the player's wins of the mission whose BattleID equals Name and marks the step complete
 * at TargetCount wins; losses, other actions and wins after completion are ignored.
 */
using KingdomsRealm;

/// <summary>
/// A battle quest step: win the mission called Name the given number of times.
/// </summary>
public class QuestObjectiveWinBattle : QuestObjective
{
    public QuestObjectiveWinBattle(string instructionLabel, int repeats) : base(instructionLabel)
    {
        TargetCount = repeats;
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionBattleResult battleOverEvent = action as GameActionBattleResult;

            if(battleOverEvent != null && battleOverEvent.BattleInfo.PlayerWon && battleOverEvent.BattleInfo.BattleID == Name)
            {
                // With TargetCount 3, the third win raises Counter to 3 and sets Complete.
                state.Complete = (++state.Counter) >= TargetCount;
            }
        }

        return state.Complete;
    }
}
