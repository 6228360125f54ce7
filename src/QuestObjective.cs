/*
 * Create turns a QuestObjectiveType and its raw data into the matching subclass, then records the
 * type on it. Callers pass game actions and activation to HandleGameAction and OnBecameActive,
 * which subclasses override; the base versions only report the stored Complete. ParamatersCheckSum
 * folds the parameter fields into one 64-bit value for comparing objectives.
 */
using KingdomsRealm;

/// <summary>
/// One goal of a quest. The objective holds the goal's parameters; its progress lives in an
/// ActiveQuestObjective, which HandleGameAction and OnBecameActive update and whose Complete they
/// return.
/// </summary>
public abstract class QuestObjective
{
    /// <summary>
    /// The parameter fields are public and start at zero or the enum's zero value. Every one but
    /// TargetCount feeds the hash in ParamatersCheckSum, so a new parameter field must join that
    /// list too, or objectives differing only in it give the same checksum.
    /// </summary>
    public int          TargetCount;
    public int          X;
    public int          Y;
    public GridCellType CellType;
    public ResourceType ResourceType;
    public MobileType   MobileType;
    public int          TargetLevel;
    public int          TargetRank;
    public int          RegionIndex;
    public int          TrackAttemptsLimit;

    /// <summary>
    /// Type is not set here; an objective built by a direct subclass constructor call, rather than
    /// through Create, keeps Type at the enum's default value.
    /// </summary>
    protected QuestObjective(string instructionLabel)
    {
        Instruction = instructionLabel;
    }

    public QuestObjectiveType Type { get; private set; }

    /// <summary>
    /// Localisation label of the objective's text.
    /// </summary>
    public string Instruction { get; private set; }

    /// <summary>
    /// The mission a battle objective names; null for other objectives.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Identifies the objective's parameters: TargetCount in the low 16 bits and a hash of the other
    /// parameters above, so that two objectives differing only in their target compare equal under
    /// a 0xFFFFFFFFFFFF0000 mask.
    /// </summary>
    public ulong ParamatersCheckSum
    {
        get
        {
            // Multiply-by-31 hash seeded with 17. With every parameter zero the result is 17 ×
            // 31^9 = 449473576731407, which exceeds 48 bits, so only its low 48 bits survive the
            // mask below.
            ulong hash = 17;
            // The array fixes the order, and order matters: X 1, Y 2 hashes to 16370 while X 2, Y
            // 1 hashes to 16400.
            foreach (int value in new[] { X, Y, (int)CellType, (int)ResourceType, (int)MobileType, TargetLevel, TargetRank, RegionIndex, TrackAttemptsLimit })
            {
                // Casting to uint stops a negative value such as -1 from sign-extending; it adds
                // 4294967295 instead. Unless the build enables overflow checking, the ulong
                // product wraps silently.
                hash = hash * 31 + (uint)value;
            }
            // The hash keeps its low 48 bits, shifted past the 16-bit count. The ushort cast
            // truncates TargetCount: 70000 becomes 4464 and -1 becomes 65535, so counts differing
            // by a multiple of 65536 give the same checksum.
            return ((hash & 0xFFFFFFFFFFFF) << 16) | (ushort)TargetCount;
        }
    }

    /// <summary>
    /// The base ignores the action, the realm and the active set and leaves state untouched, so a
    /// type without an override completes only if its state was already marked complete.
    /// </summary>
    public virtual bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        return state.Complete;
    }

    /// <summary>
    /// Likewise on activation, the base checks nothing in the realm and returns the stored flag.
    /// </summary>
    public virtual bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        return state.Complete;
    }

    /// <summary>
    /// Builds the objective class of the type from the data the objective sets give it (data may be
    /// null, as when a save is read). Types with no objective class of their own get a
    /// QuestObjectiveDummy, which keeps the type and never changes its state.
    /// </summary>
    public static QuestObjective Create(string instructionLabel, QuestObjectiveType type, params object[] data)
    {
        QuestObjective objective;
        switch (type)
        {
            // WinBattle takes only the first data item, unboxed straight to int: null or empty
            // data gives 0, while a boxed value of another type, even a long or short, throws
            // InvalidCastException. Create with no data arguments passes an empty array; a lone
            // null passes a null array.
            case QuestObjectiveType.WinBattle: objective = new QuestObjectiveWinBattle(instructionLabel, data != null && data.Length > 0 ? (int)data[0] : 0); break;
            // Each other type hands the whole data array, possibly null or empty, to its subclass
            // constructor.
            case QuestObjectiveType.Construct: objective = new QuestObjectiveConstruct(instructionLabel, data); break;
            case QuestObjectiveType.CraftItems: objective = new QuestObjectiveCraftItems(instructionLabel, data); break;
            case QuestObjectiveType.CatchFish: objective = new QuestObjectiveCatchFish(instructionLabel, data); break;
            case QuestObjectiveType.TrawlFish: objective = new QuestObjectiveTrawlFish(instructionLabel, data); break;
            case QuestObjectiveType.Clear: objective = new QuestObjectiveClear(instructionLabel, data); break;
            case QuestObjectiveType.PlayMissions: objective = new QuestObjectivePlayMissions(instructionLabel, data); break;
            case QuestObjectiveType.WinBattleQuest: objective = new QuestObjectiveWinBattleQuest(instructionLabel, data); break;
            case QuestObjectiveType.PlayDuel: objective = new QuestObjectivePlayDuel(instructionLabel, data); break;
            case QuestObjectiveType.FillArmy: objective = new QuestObjectiveFillArmy(instructionLabel, data); break;
            case QuestObjectiveType.PayRaiderInvaderTributes: objective = new QuestObjectivePayRaiderInvaderTributes(instructionLabel, data); break;
            case QuestObjectiveType.BuyBattleConsumable: objective = new QuestObjectiveBuyBattleConsumable(instructionLabel, data); break;
            case QuestObjectiveType.TrackHuntingPrey: objective = new QuestObjectiveTrackHuntingPrey(instructionLabel, data); break;
            case QuestObjectiveType.TrackHuntingPreyLimitedAttempts: objective = new QuestObjectiveTrackHuntingPreyLimitedAttempts(instructionLabel, data); break;
            case QuestObjectiveType.ObtainBattleRewards: objective = new QuestObjectiveObtainBattleRewards(instructionLabel, data); break;
            case QuestObjectiveType.HaveUnitWithSkillRank: objective = new QuestObjectiveHaveUnitWithSkillRank(instructionLabel, data); break;
            case QuestObjectiveType.CompleteMasterDemands: objective = new QuestObjectiveCompleteMasterDemands(instructionLabel, data); break;
            case QuestObjectiveType.DiscoverTomb: objective = new QuestObjectiveDiscoverTomb(instructionLabel, data); break;
            case QuestObjectiveType.FillDam: objective = new QuestObjectiveFillDam(instructionLabel, data); break;
            case QuestObjectiveType.HaveBuildings: objective = new QuestObjectiveHaveBuildings(instructionLabel, data); break;
            case QuestObjectiveType.HaveActiveBuildings: objective = new QuestObjectiveHaveActiveBuildings(instructionLabel, data); break;
            case QuestObjectiveType.HaveUnitsInArmy: objective = new QuestObjectiveHaveUnitsInArmy(instructionLabel, data); break;
            case QuestObjectiveType.HaveUnitOfRank: objective = new QuestObjectiveHaveUnitOfRank(instructionLabel, data); break;
            case QuestObjectiveType.HaveBridgeOfLength: objective = new QuestObjectiveHaveBridgeOfLength(instructionLabel, data); break;
            case QuestObjectiveType.HaveBuildingsOfRank: objective = new QuestObjectiveHaveBuildingsOfRank(instructionLabel, data); break;
            case QuestObjectiveType.HaveResources: objective = new QuestObjectiveHaveResources(instructionLabel, data); break;
            case QuestObjectiveType.HaveTownBuildingsOfRank: objective = new QuestObjectiveHaveTownBuildingsOfRank(instructionLabel, data); break;
            case QuestObjectiveType.HaveConnectedTowns: objective = new QuestObjectiveHaveConnectedTowns(instructionLabel, data); break;
            case QuestObjectiveType.HaveFullHerds: objective = new QuestObjectiveHaveFullHerds(instructionLabel, data); break;
            case QuestObjectiveType.HaveOpenedRegion: objective = new QuestObjectiveHaveOpenedRegion(instructionLabel, data); break;
            case QuestObjectiveType.HaveReachedLevel: objective = new QuestObjectiveHaveReachedLevel(instructionLabel, data); break;
            case QuestObjectiveType.HaveCompletedBattleQuests: objective = new QuestObjectiveHaveCompletedBattleQuests(instructionLabel, data); break;
            case QuestObjectiveType.HaveCompletedAllMasterDemands: objective = new QuestObjectiveHaveCompletedAllMasterDemands(instructionLabel, data); break;
            case QuestObjectiveType.HaveReachedPVPRank: objective = new QuestObjectiveHaveReachedPVPRank(instructionLabel, data); break;
            case QuestObjectiveType.HaveWalls: objective = new QuestObjectiveHaveWalls(instructionLabel, data); break;
            case QuestObjectiveType.FindDeposits: objective = new QuestObjectiveFindDeposits(instructionLabel, data); break;
            case QuestObjectiveType.PerformProspects: objective = new QuestObjectivePerformProspects(instructionLabel, data); break;
            case QuestObjectiveType.HaveBuildingsWithNeighboursBonus: objective = new QuestObjectiveHaveBuildingsWithNeighboursBonus(instructionLabel, data); break;
            case QuestObjectiveType.HaveIrrigatedCells: objective = new QuestObjectiveHaveIrrigatedCells(instructionLabel, data); break;
            // A type with no case here, including any newly added one, falls through to the dummy,
            // so a new objective class must also be added to this switch.
            default: objective = new QuestObjectiveDummy(instructionLabel); break;
        }

        // Set after construction, so subclass constructors still see Type at its default value.
        objective.Type = type;
        return objective;
    }
}
