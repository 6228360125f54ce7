/*
 * Objective that requires a total number of town walls in the realm. The total is compared on
 * activation and again only after actions that changed cells of the TownWall type.
 */
using System;

public class QuestObjectiveHaveWalls : QuestObjective
{
    public QuestObjectiveHaveWalls(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool OnBecameActive(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }
	
	public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
        if (action.CellsChanged && action.CellType == GridCellType.TownWall)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
	}

    private bool EvaluateState(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        // The counter mirrors the realm total capped at the target; a later, lower total lowers
        // the counter but does not clear completion.
        state.Counter = Math.Min(TargetCount, realmState.TotalTownWallCount);
        if (state.Counter >= TargetCount)
            state.Complete = true;
        return state.Complete;
    }
}
