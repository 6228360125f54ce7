using KingdomsRealm;

/// <summary>
/// Counts completed constructions of CellType: data is the cell type and, optionally, how many
/// (one when not given).
/// </summary>
public class QuestObjectiveConstruct : QuestObjective
{
    public QuestObjectiveConstruct(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            CellType = (GridCellType)(int)data[0];
            TargetCount = data.Length > 1 ? (int)data[1] : 1;
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionConstructionComplete constructed = action as GameActionConstructionComplete;

            if(constructed != null && constructed.CellType == CellType)
            {
                state.Complete = (++state.Counter) >= TargetCount;
            }
        }

        return state.Complete;
    }
}
