/*
 * Quest objective that counts finished crafting steps of any quality except None, and completes
 * once the configured target is reached. Progress lives in the ActiveQuestObjective passed in, not
 * in this object, and actions after completion are ignored.
 */
using System;

public class QuestObjectiveCraftItems : QuestObjective
{
    public QuestObjectiveCraftItems(string instructionLabel, params object[] data)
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
            GameActionCraftingStepCompleted completed = action as GameActionCraftingStepCompleted;
            if (completed != null)
            {
                if (completed.Quality != CraftingQualityType.None && completed.IsCompleted)
                {
                    // Increment, then clamp: with a target of 3 and a counter of 2, the counter
                    // becomes 3 and the objective completes.
                    state.Counter = Math.Min(TargetCount, ++state.Counter);
                    if (state.Counter >= TargetCount)
                    {
                        state.Complete = true;
                    }
                }
            }
        }

        return state.Complete;
	}
}
