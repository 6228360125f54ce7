/// <summary>
/// Objective that completes once the realm's PVP rank number is at or below the target, so with a
/// target of 10 a rank of 7 completes it and a rank of 12 does not. It is checked on activation and
/// after battle-result or battle-rewards actions, keeps no counter, and never clears completion.
/// </summary>
public class QuestObjectiveHaveReachedPVPRank : QuestObjective
{
    public QuestObjectiveHaveReachedPVPRank(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null)
        {
            TargetRank = (int)data[0];
        }
    }

    public override bool OnBecameActive(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (action is GameActionBattleResult || action is GameActionBattleRewardsObtained)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        if (realmState.PVPRank.Rank <= TargetRank)
            state.Complete = true;

        return state.Complete;
    }
}
