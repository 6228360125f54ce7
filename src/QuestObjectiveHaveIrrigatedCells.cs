/*
 * Objective that counts unlocked, irrigated grid cells of a configured type and completes when the
 * count reaches the target. The whole grid is rescanned on activation and after every game action,
 * with no filter on the action kind.
 */
using System;

public class QuestObjectiveHaveIrrigatedCells : QuestObjective
{
    public QuestObjectiveHaveIrrigatedCells(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null)
        {
            // Data holds the cell type first and the target count second.
            CellType = (GridCellType)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool OnBecameActive(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }
	
	public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
        return EvaluateState(realmState, state);
	}

    private bool EvaluateState(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        int total = 0;
        var cells = realmState.HexGrid.Cells;
        int height = cells.GetLength(0);
        int width = cells.GetLength(1);
        for (int x = 0; x < height; ++x)
        {
            for (int y = 0; y < width; ++y)
            {
                var cell = cells[x, y];
                if (cell.IsUnlocked && cell.IsIrrigated)
                {
                    // A Tree target also accepts both forest kinds: two irrigated PineForest cells
                    // and one DecidForest cell give a total of 3, while locked or unirrigated
                    // cells never count.
                    if (cell.CellType == CellType
                        || (CellType == GridCellType.Tree && (cell.CellType == GridCellType.DecidForest || cell.CellType == GridCellType.PineForest)))
                    {
                        total++;
                    }
                }
            }
        }
        state.Counter = Math.Min(TargetCount, total);
        if (total >= TargetCount)
            state.Complete = true;
        return state.Complete;
    }
}
