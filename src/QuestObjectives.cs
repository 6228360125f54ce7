/*
 * Defines quest objective rules, each a subclass of QuestObjective that turns game actions and
 * realm state into progress on a per-quest ActiveQuestObjective record (Counter and Complete).
 * Each constructor reads its settings by position from the params data array, unboxing each value
 * as int. Event objectives count matching actions in HandleGameAction. State objectives recompute
 * progress from RealmState in a private EvaluateState, called once from OnBecameActive and again
 * whenever HandleGameAction sees a related action, so progress made before activation also counts.
 * No method here sets Complete back to false, and every HandleGameAction returns the current
 * Complete flag.
 */
using System;
using KingdomsRealm;


/// <summary>
/// Counts single fishing events: each qualifying action adds exactly one, whatever amount it
/// produced.
/// </summary>
public class QuestObjectiveCatchFish : QuestObjective
{
    public QuestObjectiveCatchFish(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            // Only a null array is skipped; an empty one makes data[0] throw, and a value boxed as
            // anything other than int (such as a long) throws InvalidCastException when unboxed.
            TargetCount = (int)data[0];
        }
    }

    /// <summary>
    /// Skips all work once complete, so a finished objective ignores later actions and just reports
    /// true.
    /// </summary>
    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            // Two sources count: a direct fish-fished action, or a rush collection whose collector
            // is the Fish cell type; any other collector is ignored.
            if(action is GameActionFishFished
                || (action is GameActionRushCollection && (action as GameActionRushCollection).Collector == GridCellType.Fish))
            {
                // Clamped so the counter never passes TargetCount: with a target of 5 and a
                // counter of 5, another catch leaves it at 5.
                state.Counter = Math.Min(TargetCount, state.Counter + 1);
                if(state.Counter >= TargetCount)
                {
                    state.Complete = true;
                }
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts the amount of fish gathered, not the number of events, adding each collection's
/// ResourcesProduced.
/// </summary>
public class QuestObjectiveTrawlFish : QuestObjective
{
    public QuestObjectiveTrawlFish(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            TargetCount = (int)data[0];
        }
    }

    /// <summary>
    /// Only GameActionRushCollection actions matter; every other action returns at once with the
    /// unchanged flag.
    /// </summary>
    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionRushCollection collectionActionEvent = action as GameActionRushCollection;
            
            if(collectionActionEvent == null)
            {
                return state.Complete;
            }

            // Both the Fish and Harbour collector types count toward the same total.
            bool collectedByFisher = collectionActionEvent.Collector == GridCellType.Fish;
            bool collectedByHarbour = collectionActionEvent.Collector == GridCellType.Harbour;

            if(collectedByFisher || collectedByHarbour)
            {
                // No clamp here, so the counter can pass the target: at 8 with a target of 10, a
                // collection of 5 leaves it at 13 and completes.
                state.Counter += collectionActionEvent.ResourcesProduced;
                if(state.Counter >= TargetCount)
                {
                    state.Complete = true;
                }
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts clear-complete actions whose cleared cell matches CellType, with Ruins and Tree acting as
/// group matches.
/// </summary>
public class QuestObjectiveClear : QuestObjective
{
    public QuestObjectiveClear(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        // X and Y are read only when at least one value is given, and a single value makes data[1]
        // throw.
        if(data != null && data.Length > 0)
        {
            X = (int)data[0];
            Y = (int)data[1];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionClearComplete clearedActionEvent = action as GameActionClearComplete;

            if(clearedActionEvent != null)
            {
                // An exact cell type match always counts; if CellType is Ruins, any cleared cell
                // flagged IsRuins also counts, and likewise Tree with IsTrees.
                if(clearedActionEvent.CellType == CellType
                    || (CellType == GridCellType.Ruins && clearedActionEvent.IsRuins)
                    || (CellType == GridCellType.Tree && clearedActionEvent.IsTrees))
                {
                    // Increments first, then compares, so with a target of 2 the first clear
                    // leaves Complete false and the second sets it true.
                    state.Complete = (++state.Counter) >= TargetCount;
                }
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts finished mission battles that the player did not surrender.
/// </summary>
public class QuestObjectivePlayMissions : QuestObjective
{
    public QuestObjectivePlayMissions(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionBattleResult battleOverEvent = action as GameActionBattleResult;

            // A battle result counts only when WasMissionBattle is set and Surrendered is not, so
            // a non-mission battle or a surrendered mission adds nothing.
            if(battleOverEvent != null && battleOverEvent.BattleInfo.WasMissionBattle && !battleOverEvent.BattleInfo.Surrendered)
            {
                // Pre-increment means the new count is compared: a target of 3 completes on the
                // third qualifying battle.
                if(++state.Counter >= TargetCount)
                {
                    state.Complete = true;
                }
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes on the first battle-quest-complete action; the data array is ignored and no counter is
/// kept.
/// </summary>
public class QuestObjectiveWinBattleQuest : QuestObjective
{
    public QuestObjectiveWinBattleQuest(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionBattleQuestComplete battleQuestCompleteEvent = action as GameActionBattleQuestComplete;
            
            if(battleQuestCompleteEvent != null)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes after one duel battle that the player did not abandon without winning.
/// </summary>
public class QuestObjectivePlayDuel : QuestObjective
{
    public QuestObjectivePlayDuel(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionBattleResult battleOverEvent = action as GameActionBattleResult;

            // A duel counts when it was not surrendered, or when it was surrendered but PlayerWon
            // is set; only a surrendered and lost duel is ignored.
            if(battleOverEvent != null && battleOverEvent.BattleInfo.WasDuelBattle 
                && (!battleOverEvent.BattleInfo.Surrendered || battleOverEvent.BattleInfo.PlayerWon))
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes when a unit assignment action reports that the army is now full.
/// </summary>
public class QuestObjectiveFillArmy : QuestObjective
{
    public QuestObjectiveFillArmy(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionUnitAssignedFrom unitEvent = action as GameActionUnitAssignedFrom;
            if(unitEvent != null && unitEvent.IsFullArmy)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes on the first battle result in which a consumable was bought; any battle type
/// qualifies.
/// </summary>
public class QuestObjectiveBuyBattleConsumable : QuestObjective
{
    public QuestObjectiveBuyBattleConsumable(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(!state.Complete)
        {
            GameActionBattleResult battleOverEvent = action as GameActionBattleResult;
            if(battleOverEvent != null && battleOverEvent.BattleInfo.BoughtConsumable)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts prey-tracked actions up to TargetCount.
/// </summary>
public class QuestObjectiveTrackHuntingPrey : QuestObjective
{
    public QuestObjectiveTrackHuntingPrey(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Unlike most objectives here, there is no completion check first, so actions keep
        // reaching the counter after completion; the clamp keeps it at TargetCount.
        GameActionHuntingPreyTracked preyTracked = action as GameActionHuntingPreyTracked;
        if(preyTracked != null)
        {
            state.Counter = Math.Min(TargetCount, state.Counter + 1);
            if(state.Counter >= TargetCount)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes when one tracking succeeds within an allowed number of attempts; there is no counter.
/// </summary>
public class QuestObjectiveTrackHuntingPreyLimitedAttempts : QuestObjective
{
    public QuestObjectiveTrackHuntingPreyLimitedAttempts(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TrackAttemptsLimit = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionHuntingPreyTracked preyTracked = action as GameActionHuntingPreyTracked;
        if(preyTracked != null)
        {
            // The limit is inclusive: with a limit of 3, a prey tracked on the third attempt
            // completes, on the fourth it does not, and a failed tracking leaves the objective
            // open for later ones.
            if(preyTracked.TrackAttempts <= TrackAttemptsLimit)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Sums the amount of one resource type received from battle rewards, capped at TargetCount.
/// </summary>
public class QuestObjectiveObtainBattleRewards : QuestObjective
{
    public QuestObjectiveObtainBattleRewards(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        // Needs both values; the first is unboxed as int and then converted to ResourceType, so a
        // boxed enum value would fail the unboxing.
        if(data != null)
        {
            ResourceType = (ResourceType)(int)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionBattleRewardsObtained battleRewards = action as GameActionBattleRewardsObtained;
        if(battleRewards != null)
        {
            // Type1 is checked first and the else means at most one slot counts; if both slots
            // hold the wanted type only Amount1 is added.
            if(battleRewards.BattleRewards.Type1 == ResourceType)
            {
                state.Counter = Math.Min(TargetCount, state.Counter + battleRewards.BattleRewards.Amount1);
            }
            else if(battleRewards.BattleRewards.Type2 == ResourceType)
            {
                state.Counter = Math.Min(TargetCount, state.Counter + battleRewards.BattleRewards.Amount2);
            }

            // Runs even when neither slot matched, so a counter that already reached the target
            // completes on any reward action.
            if(state.Counter >= TargetCount)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes once any available unit has any of its first three skills at or above TargetRank.
/// </summary>
public class QuestObjectiveHaveUnitWithSkillRank : QuestObjective
{
    public QuestObjectiveHaveUnitWithSkillRank(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetRank = (int)data[0];
        }
    }

    /// <summary>
    /// Checks immediately on activation, so a unit that already qualifies completes the objective
    /// without a new rank change.
    /// </summary>
    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionUnitSkillRankChanged rankChanged = action as GameActionUnitSkillRankChanged;

        if(rankChanged != null)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    /// <summary>
    /// Scans available units and stops at the first qualifying skill; once complete it does no
    /// scanning at all.
    /// </summary>
    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        if(!state.Complete)
        {
            foreach(MilitaryConfig.Unit unitConfig in realmState.MilitaryConfig.GetAvailableUnits())
            {
                // Each available unit's config is looked up again by ID from MilitaryConfig, and
                // the ranks are read from that result.
                MilitaryConfig.Unit unit = realmState.MilitaryConfig.GetUnit(unitConfig.ID);
                // Skill ids 0, 1 and 2 are checked; the inner break exits only this loop, so the
                // outer loop tests Complete again to stop the scan.
                for(int skillId = 0; skillId < 3; skillId++)
                {
                    int skillRank = unit.GetSkillRank(skillId);
                    if(skillRank >= TargetRank)
                    {
                        state.Complete = true;
                        break;
                    }
                }
                
                if(state.Complete)
                {
                    break;
                }
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Progress equals the current number of assignable masters, capped at TargetCount.
/// </summary>
public class QuestObjectiveCompleteMasterDemands : QuestObjective
{
    public QuestObjectiveCompleteMasterDemands(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionMasterDemandsComplete masterComplete = action as GameActionMasterDemandsComplete;

        if(masterComplete != null)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        if(!state.Complete)
        {
            // Recomputed from realm state instead of incremented, so duplicate completion actions
            // cannot inflate the count: with 2 masters and a target of 3, the counter is 2 however
            // many actions arrive.
            state.Counter = Math.Min(TargetCount, realmState.AssignableMasters.Count);
            if(state.Counter >= TargetCount)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes on the first tomb-discovered action; no counter or completion check is involved.
/// </summary>
public class QuestObjectiveDiscoverTomb : QuestObjective
{
    public QuestObjectiveDiscoverTomb(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionTombDiscovered discovered = action as GameActionTombDiscovered;

        if(discovered != null)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts deposit-found actions for one cell type, up to TargetCount.
/// </summary>
public class QuestObjectiveFindDeposits : QuestObjective
{
    public QuestObjectiveFindDeposits(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            // Both values are required: the first becomes the GridCellType and the second the
            // count.
            CellType = (GridCellType)(int)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionDepositFound found = action as GameActionDepositFound;

        // Deposits of other cell types are ignored and leave the counter unchanged.
        if(found != null && found.CellType == CellType)
        {
            state.Counter = Math.Min(TargetCount, state.Counter + 1);
            if(state.Counter >= TargetCount)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes on the first dam-filled action; no settings are read.
/// </summary>
public class QuestObjectiveFillDam : QuestObjective
{
    public QuestObjectiveFillDam(string instructionLabel, params object[] data) : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionDamFilled damFilled = action as GameActionDamFilled;

        if(damFilled != null)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts grazer groups of one kind (sheep or cattle) that have reached their maximum size on
/// unlocked cells.
/// </summary>
public class QuestObjectiveHaveFullHerds : QuestObjectiveConstruct
{
    /// <summary>
    /// The same data array is also passed to the QuestObjectiveConstruct base constructor before
    /// this one reads the mobile type and count from it.
    /// </summary>
    public QuestObjectiveHaveFullHerds(string instructionLabel, params object[] data) : base(instructionLabel, data)
    {
        if(data != null && data.Length > 0)
        {
            MobileType = (MobileType)(int)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionGrazerGroupSizeChanged groupSizeChanged = action as GameActionGrazerGroupSizeChanged;

        if(groupSizeChanged != null)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    /// <summary>
    /// Recounts the whole grid on each call, even after completion, so the counter can fall when a
    /// herd shrinks while Complete stays true.
    /// </summary>
    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int fullGroupCount = 0;
        
        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];
                // Locked cells are skipped, so herds outside the unlocked area never count.
                if(cell.LockType == GridCellLockingType.Unlocked)
                {
                    // Only Sheep and Cattle can match; any other MobileType leaves the count at
                    // zero.
                    if((MobileType == MobileType.Sheep && cell.HasSheep)
                        || (MobileType == MobileType.Cattle && cell.HasCattle))
                    {
                        // Only an exactly full group counts: a group of 3 with a maximum of 4 adds
                        // nothing.
                        if(cell.Mobile.Grazer.GroupSize == cell.Mobile.Grazer.MaxGroupSize)
                        {
                            fullGroupCount++;
                        }
                    }
                }
            }
        }

        // The counter is capped but completion tests the raw count, so 6 full herds against a
        // target of 4 store 4 and complete.
        state.Counter = Math.Min(TargetCount, fullGroupCount);
        if(fullGroupCount >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Tracks how many towns are linked to a castle for its tier, taking the best castle on activation
/// and the reporting castle on each change.
/// </summary>
public class QuestObjectiveHaveConnectedTowns : QuestObjectiveConstruct
{
    public QuestObjectiveHaveConnectedTowns(string instructionLabel, params object[] data) : base(instructionLabel, data)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Progress here comes from the castle named in the action, not from a scan of every
        // castle.
        GameActionCastleTierConnectionCountChange castleTierConnectionCountChange = action as GameActionCastleTierConnectionCountChange;

        if(castleTierConnectionCountChange != null)
        {
            // A nonzero count is raised by one after clamping: a count of 2 with a target of 4
            // stores 3, and a count of 4 stores 5 and completes. A count of 0 stays 0.
            state.Counter = Math.Min(TargetCount, castleTierConnectionCountChange.Castle.CastleConnectionCountForTier);
            if(state.Counter > 0)
            {
                state.Counter++;
            }
            
            if(state.Counter >= TargetCount)
            {
                state.Complete = true;
            }
        }

        return state.Complete;
    }

    /// <summary>
    /// Takes the largest CastleConnectionCountForTier among all castle cells; unlike the action
    /// path, no one is added.
    /// </summary>
    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int connectedTownCount = 0;

        foreach(GridCell castle in realmState.CastleCells)
        {
            // Keeps a running maximum, so with castles at 1, 3 and 2 the result is 3; with no
            // castles it stays 0.
            if(castle.CastleConnectionCountForTier > connectedTownCount)
            {
                connectedTownCount = castle.CastleConnectionCountForTier;
            }
        }
        
        state.Counter = Math.Min(TargetCount, connectedTownCount);
        if(state.Counter >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts connected, finished, non-ruined non-base town buildings at or above a tier.
/// </summary>
public class QuestObjectiveHaveTownBuildingsOfRank : QuestObjective
{
    public QuestObjectiveHaveTownBuildingsOfRank(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetRank = (int)data[0];
            // With only a rank given, TargetCount becomes 0, so Min(0, count) stores 0 and count
            // >= 0 completes on the first evaluation.
            TargetCount = data.Length > 1 ? (int)data[1] : 0;
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Any of these five building changes triggers a full recount; other actions leave progress
        // as it was.
        if(action is GameActionBuildingDestroyed 
            || action is GameActionBuildingDemolished 
            || action is GameActionBuildingUpgraded 
            || action is GameActionConstructionComplete 
            || action is GameActionBuildingRuined)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int townBuildingsOfRankCount = 0;

        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];
                // A cell counts only if it is unlocked, a non-base town, not ruined, not under
                // construction, connected, and of tier TargetRank or higher.
                if(cell.LockType == GridCellLockingType.Unlocked && cell.IsNonBaseTown && !cell.IsRuined && !cell.IsBeingConstructed && cell.IsConnectedTown && cell.Tier >= TargetRank)
                {
                    townBuildingsOfRankCount++;
                }
            }
        }
        
        // Recounted on every evaluation with no completion check, so the counter can drop after a
        // building is lost while Complete stays true.
        state.Counter = Math.Min(TargetCount, townBuildingsOfRankCount);
        if(townBuildingsOfRankCount >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Compares the player's current stock of one resource with TargetCount.
/// </summary>
public class QuestObjectiveHaveResources : QuestObjective
{
    public QuestObjectiveHaveResources(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            ResourceType = (ResourceType)(int)data[0];
            // A single value makes data[1] throw; both the type and the amount must be given.
            TargetCount = (int)data[1];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Re-read on pickups and on resource changes; spending lowers the counter but never clears
        // Complete.
        if(action is GameActionPickupsTaken || action is GameActionPlayerResourcesChanged)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        // Reads the live quantity instead of summing gains: holding 40 with a target of 50 shows
        // 40, and spending 10 shows 30.
        state.Counter = Math.Min(TargetCount, realmState.ResourceQuantity(ResourceType));
        if(state.Counter >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Checks whether at least one finished building of a given type and tier exists on the unlocked
/// grid.
/// </summary>
public class QuestObjectiveHaveBuildingsOfRank : QuestObjective
{
    public QuestObjectiveHaveBuildingsOfRank(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            CellType = (GridCellType)(int)data[0];
            TargetRank = (int)data[1];
            // The count is optional and defaults to 0 when only type and rank are given.
            TargetCount = data.Length > 2 ? (int)data[2] : 0;
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Any action that reports changed cells triggers a rescan.
        if(action.CellsChanged)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int buildingsOfRankCount = 0;

        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];
                // Ruin state is not tested here; only lock state, cell type, construction and tier
                // decide.
                if(cell.LockType == GridCellLockingType.Unlocked && cell.CellType == CellType && !cell.IsBeingConstructed && cell.Tier >= TargetRank)
                {
                    buildingsOfRankCount++;
                    // The scan stops at the first match, so the count is only ever 0 or 1.
                    break;
                }
            }

            if(buildingsOfRankCount > 0)
            {
                break;
            }
        }

        state.Counter = Math.Min(TargetCount, buildingsOfRankCount);
        // Any match completes, whatever TargetCount is: with a target of 3 and one building found,
        // the counter stores 1 and Complete becomes true.
        if((TargetCount > 0 && state.Counter >= TargetCount) || buildingsOfRankCount > 0)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Uses the realm's precomputed count of town buildings that have neighbour bonuses, capped at
/// TargetCount.
/// </summary>
public class QuestObjectiveHaveBuildingsWithNeighboursBonus : QuestObjective
{
    public QuestObjectiveHaveBuildingsWithNeighboursBonus(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            // Only null data is skipped; the target must be the first value.
            TargetCount = (int)data[0];
        }
    }
    
    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action.CellsChanged)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        // No grid scan is needed because RealmState already holds this total; it is reread
        // whenever cells change.
        int buildingsInAllianceCount = realmState.TownBuildingsWithNeighbourBonusesCount;

        state.Counter = Math.Min(TargetCount, buildingsInAllianceCount);
        if(state.Counter >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Tracks the longest finished bridge on the unlocked grid and completes when it reaches
/// TargetCount.
/// </summary>
public class QuestObjectiveHaveBridgeOfLength : QuestObjective
{
    public QuestObjectiveHaveBridgeOfLength(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action.CellsChanged)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int biggestBridgeLengthFound = 0;

        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];
                // Keeps the maximum BridgeLength among unlocked, finished bridge cells; with
                // bridges of 2, 5 and 3 the result is 5.
                if(cell.LockType == GridCellLockingType.Unlocked && cell.IsBridge && !cell.IsBeingConstructed && cell.BridgeLength >= biggestBridgeLengthFound)
                {
                    biggestBridgeLengthFound = cell.BridgeLength;
                }
            }
        }

        // With no bridges the length is 0, so the counter is 0 unless TargetCount is 0 or less.
        state.Counter = Math.Min(TargetCount, biggestBridgeLengthFound);
        if(state.Counter >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes once any available unit has a RankIndex at or above TargetRank; no counter is kept.
/// </summary>
public class QuestObjectiveHaveUnitOfRank : QuestObjective
{
    public QuestObjectiveHaveUnitOfRank(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetRank = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionUnitRankUpgrade unitUpgraded = action as GameActionUnitRankUpgrade;
        if(unitUpgraded != null)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        // Stops at the first qualifying unit; an empty unit list leaves Complete unchanged.
        foreach(MilitaryConfig.Unit unit in realmState.MilitaryConfig.GetAvailableUnits())
        {
            if(unit.RankIndex >= TargetRank)
            {
                state.Complete = true;
                break;
            }
        }

        return state.Complete;
    }
}


/// <summary>
/// Compares the number of units assigned to the army with TargetCount.
/// </summary>
public class QuestObjectiveHaveUnitsInArmy : QuestObjective
{
    public QuestObjectiveHaveUnitsInArmy(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action is GameActionUnitAssignedFrom)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        // Uses the live assigned-unit count, so unassigning lowers the counter but never clears
        // Complete.
        state.Counter = Math.Min(TargetCount, realmState.MilitaryConfig.GetAssignedUnits().Count);

        if(state.Counter >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Counts finished buildings of one cell type, or total town wall pieces when the type is TownWall.
/// </summary>
public class QuestObjectiveHaveBuildings : QuestObjective
{
    public QuestObjectiveHaveBuildings(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            CellType = (GridCellType)(int)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action.CellsChanged)
        {
            EvaluateState(realmState, state, action);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state, GameAction action = null)
    {
        int buildingCount = 0;
        // Only set for GameActionBuildingDestroyed; when EvaluateState is called from
        // OnBecameActive the action is null and nothing is skipped.
        bool gameActionBuildingDestroyed = action is GameActionBuildingDestroyed;
        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];

                if(gameActionBuildingDestroyed && cell == ((GameActionBuildingDestroyed)action).Cell)
                {
                    // action is evaluated before the target cell is changed, so make sure we ignores differences in the info available in the cell before and after a building is destroyed.
                    continue;
                }
                
                if(cell.LockType == GridCellLockingType.Unlocked)
                {
                    // For TownWall every unlocked cell passes and adds its TownWallCount. For
                    // other types the cell must match, be finished and not ruined, and a non-base
                    // town must also be connected.
                    if(CellType == GridCellType.TownWall || (cell.CellType == CellType && !cell.IsBeingConstructed && !cell.IsRuined && (!cell.IsNonBaseTown || cell.IsConnectedTown)))
                    {
                        
                        if(CellType == GridCellType.TownWall)
                        {
                            buildingCount += cell.TownWallCount;
                        }
                        else
                        {
                            buildingCount++;
                        }
                    }
                }
            }
        }
        
        if(CellType == GridCellType.TownWall)
        {
            // The wall total is halved with a right shift, which rounds down: a sum of 7 gives 3.
            buildingCount >>= 1;
        }
        
        // The counter is capped while completion uses the raw count, so 12 buildings against a
        // target of 10 store 10 and complete.
        state.Counter = Math.Min(TargetCount, buildingCount);
        if(buildingCount >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}
/// <summary>
/// Counts unlocked, finished, active buildings, and also requires full staffing where the building
/// needs population.
/// </summary>
public class QuestObjectiveHaveActiveBuildings : QuestObjective
{
    public QuestObjectiveHaveActiveBuildings(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null && data.Length > 0)
        {
            CellType = (GridCellType)(int)data[0];
            TargetCount = (int)data[1];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action.CellsChanged)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        int buildingCount = 0;
        
        GridCell cell;
        GridCell[,] cells = realmState.HexGrid.Cells;
        int length_0 = cells.GetLength(0);
        int length_1 = cells.GetLength(1);
        for(int cellX = 0; cellX < length_0; cellX++)
        {
            for(int cellY = 0; cellY < length_1; cellY++)
            {
                cell = cells[cellX, cellY];
                if(cell.LockType == GridCellLockingType.Unlocked)
                {
                    // A CellType of None matches every cell type, so the objective counts active
                    // buildings of any kind.
                    if(CellType == GridCellType.None || CellType == cell.CellType)
                    {
                        if(!cell.IsBeingConstructed && cell.Active)
                        {
                            // Buildings that need no population count as soon as they are active;
                            // others count only when fully staffed.
                            if(!cell.RequiresPopulating || cell.IsFullyStaffed)
                            {
                                buildingCount++;
                            }
                        }
                    }
                }
            }
        }
        
        state.Counter = Math.Min(TargetCount, buildingCount);
        if(buildingCount >= TargetCount)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes once the region grid's progress index reaches the configured region index.
/// </summary>
public class QuestObjectiveHaveOpenedRegion : QuestObjective
{
    public QuestObjectiveHaveOpenedRegion(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            RegionIndex = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if(action is GameActionRegionOpened)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        // The comparison is inclusive, so a progress index of 2 satisfies a region index of 2 or
        // lower.
        if(realmState.RegionGrid.ProgressIndex >= RegionIndex)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}


/// <summary>
/// Completes once the lord level is at least TargetLevel, checked on activation and after each
/// honor level gain.
/// </summary>
public class QuestObjectiveHaveReachedLevel : QuestObjective
{
    public QuestObjectiveHaveReachedLevel(string instructionLabel, params object[] data) : base(instructionLabel)
    {
        if(data != null)
        {
            TargetLevel = (int)data[0];
        }
    }

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return EvaluateState(realmState, state);
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        // Only honor-level actions trigger a check, so a level reached another way is noticed only
        // on activation or at the next honor level gain.
        if(action is GameActionGainedHonorLevel)
        {
            EvaluateState(realmState, state);
        }

        return state.Complete;
    }

    private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
    {
        if(realmState.LordLevel >= TargetLevel)
        {
            state.Complete = true;
        }

        return state.Complete;
    }
}
