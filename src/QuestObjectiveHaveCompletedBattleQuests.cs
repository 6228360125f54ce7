/*
 * Objective that tracks how many battle quests the realm has completed against a target. The count
 * is re-read from the realm when the objective becomes active and after each battle-quest-complete
 * action, so quests finished before activation also count.
 */
using System;

public class QuestObjectiveHaveCompletedBattleQuests : QuestObjective
{
    public QuestObjectiveHaveCompletedBattleQuests(string instructionLabel, params object[] data)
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
        if (action is GameActionBattleQuestComplete)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
	}

    private bool EvaluateState(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        // The counter is copied from the realm total and capped at the target, not incremented;
        // once complete, it stays complete.
        state.Counter = Math.Min(TargetCount, realmState.CompletedBattleQuestsCount);
        if (state.Counter >= TargetCount)
            state.Complete = true;
        return state.Complete;
    }
}
