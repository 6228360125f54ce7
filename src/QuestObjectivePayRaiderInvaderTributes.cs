/*
 * Objective that counts invader tribute payments, one per tribute-paid action, until the target is
 * met.
 */
using System;

public class QuestObjectivePayRaiderInvaderTributes : QuestObjective
{
    public QuestObjectivePayRaiderInvaderTributes(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
	
        // Without data, the target defaults to a single payment.
        TargetCount = data != null ? (int)data[0] : 1;
    }
	
	public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
        if (!state.Complete)
        {
            if (action is GameActionInvaderTributePaid)
            {
                // Counting stops once the objective is complete, and the clamp keeps the counter
                // from passing the target.
                state.Counter = Math.Min(TargetCount, ++state.Counter);
                if (state.Counter >= TargetCount)
                {
                    state.Complete = true;
                }
            }
        }

        return state.Complete;
	}
}
