/*
 * Objective that counts completed prospect actions toward a target. Progress is held in the
 * ActiveQuestObjective, and actions after completion are ignored.
 */
using System;

public class QuestObjectivePerformProspects : QuestObjective
{
    public QuestObjectivePerformProspects(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null)
        {
            TargetCount = (int)data[0];
        }
    }
	
    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            if (action is GameActionProspectCompleted)
            {
                // With a target of 2, the second completed prospect raises the counter to 2 and
                // marks the objective complete.
                state.Counter = Math.Min(TargetCount, ++state.Counter);
                if (state.Counter >= TargetCount)
                    state.Complete = true;
            }
        }
			
        return state.Complete;
    }
}
