/// <summary>
/// Objective that completes once the realm has at least as many assignable masters as there are
/// master type entries in the battle settings. It is checked when it becomes active and after each
/// master-demands-complete action, and once set, completion is never cleared here.
/// </summary>
public class QuestObjectiveHaveCompletedAllMasterDemands : QuestObjective
{
    public QuestObjectiveHaveCompletedAllMasterDemands(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
    }

    public override bool OnBecameActive(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (action is GameActionMasterDemandsComplete)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(KingdomsRealm.RealmState realmState, ActiveQuestObjective state)
    {
        // Example: 4 type entries need 4 or more assignable masters.
        if (realmState.AssignableMasters.Count >= realmState.BattleSystemSettings.MasterTypeDetails.Length)
            state.Complete = true;

        return state.Complete;
    }
}
