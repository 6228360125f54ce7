/*
 * Keeps a player's battle statistics and hero-duel bests, updating them after each battle and
 * saving them as one line of space-separated integers. UpdateCompletedBattleDetails is the
 * per-battle entry point: it updates the heroes bests first, then the challenge counters, then the
 * won, lost and kill totals. Serialize and the TextReader constructor must list the twelve values
 * in the same order. The reward totals live only in memory and are not part of the saved text.
 * ResetCurrentHeroesStats clears the current bests while the all-time bests are kept.
 */
using KingdomsRealm;
using System.Collections.Generic;
using System.IO;

public class BattleStatsTracker
{
    /// <summary>
    /// A new tracker starts with current rank 20 and score 0, and copies rank 20 as the all-time
    /// best; AllTimeBestHeroesScore and every counter start at 0.
    /// </summary>
    public BattleStatsTracker()
    {
        ResetCurrentHeroesStats();
        AllTimeBestHeroesRank = CurrentBestHeroesRank;
    }

    /// <summary>
    /// Restores all saved counters from the reader; the reward dictionary starts empty because
    /// Serialize never writes it.
    /// </summary>
    public BattleStatsTracker( TextReader reader )
    {
        Deserialize( reader );
    }

    /// <summary>
    /// A lower rank number counts as better here: UpdateHeroesStats replaces a best only when a won
    /// duel has a smaller rank, so 20 is the weakest start value and the score counts wins at that
    /// best rank.
    /// </summary>
    public int CurrentBestHeroesRank { get; protected set; }
    public int CurrentBestHeroesScore { get; protected set; }
    public int AllTimeBestHeroesRank { get; protected set; }
    public int AllTimeBestHeroesScore { get; protected set; }

    public Dictionary<ResourceType, int> TotalRewardsObtained { get { return m_rewardsObtained; } }

    /// <summary>
    /// Clears only the current bests, so a new period can begin while the all-time values keep
    /// their record.
    /// </summary>
    public void ResetCurrentHeroesStats()
    {
        CurrentBestHeroesRank = 20;
        CurrentBestHeroesScore = 0;
    }

    /// <summary>
    /// Adds up to two rewards in one call; ResourceType.Count means "no reward" and amounts of zero
    /// or less are skipped. Example: (A, 5, Count, 10) adds 5 to A and ignores the second pair.
    /// </summary>
    public void OnRewardsObtained( ResourceType type1, int amount1, ResourceType type2, int amount2 )
    {
        if( type1 != ResourceType.Count && amount1 > 0 )
        {
            // Missing keys are created at 0 first, because the indexer's += would throw on an
            // absent key.
            if( !m_rewardsObtained.ContainsKey( type1 ) )
            {
                m_rewardsObtained.Add( type1, 0 );
            }
            m_rewardsObtained[ type1 ] += amount1;
        }

        // If both types are the same, both amounts land in the same entry, e.g. (A, 5, A, 3) adds
        // 8.
        if( type2 != ResourceType.Count && amount2 > 0 )
        {
            if( !m_rewardsObtained.ContainsKey( type2 ) )
            {
                m_rewardsObtained.Add( type2, 0 );
            }
            m_rewardsObtained[ type2 ] += amount2;
        }
    }

    /// <summary>
    /// Heroes bests are updated first and depend only on the battle info and pvpRank, not on the
    /// counters changed below.
    /// </summary>
    public virtual void UpdateCompletedBattleDetails( RealmState realmState, CompletedBattleInfo completedBattleInfo, PVPRank pvpRank, MilitaryConfig militaryConfig )
    {
        UpdateHeroesStats( completedBattleInfo, pvpRank );

        // A duel counts here at pvp rank 15 or above, whether won or lost.
        bool wasMVPDuelBattle = completedBattleInfo.WasDuelBattle
                             && ( pvpRank.Rank >= 15 );

        // Difficulty is compared by its integer value, so any difficulty declared with a value at
        // or above Challenging qualifies.
        bool wasMissonBattleAtLeastChallenging = completedBattleInfo.WasMissionBattle
                                              && ( (int)completedBattleInfo.Difficulty >= (int)DifficultyType.Challenging );

        // Every counter below grows by this single step per battle.
        int countIncrement = 1;

        if( completedBattleInfo.PlayerWon )
        {
            // This is an if/else-if, so a won battle that is both a Challenging-or-harder mission
            // and a rank-15 duel only raises the mission counter.
            if( wasMissonBattleAtLeastChallenging )
            {
                MissionsChallengingOrHarderWonCount += countIncrement;
            }

            ////////////////////////////////////////////////////////////////////////////
            // Chivalry challenge: note that if we want it to stop counting cases where
            //                     they deliberately lose (e.g. to get a new opponent),
            //                     then we need the ability to remove things from the
            //                     statistics.
            else if( wasMVPDuelBattle )
            {
                ConsecutiveRank15DuelsWonCount += countIncrement;
            }
        }
        else if( wasMVPDuelBattle )
        {
            // Losing a rank-15 duel ends the streak; losses below rank 15 and other battle kinds
            // leave it unchanged.
            ConsecutiveRank15DuelsWonCount = 0;
        }

        if( completedBattleInfo.PlayerWon )
        {
            BattlesWonCount += countIncrement;

            if( completedBattleInfo.WasMissionBattle )
            {
                MissionsWonCount += countIncrement;

                // Brutal-or-harder mission wins also check the assigned army's makeup.
                if( (int)completedBattleInfo.Difficulty >= (int)DifficultyType.Brutal )
                {
                    int numTier3UnitsInArmy = 0;

                    foreach( MilitaryConfig.ArmyUnitConfig config in militaryConfig.GetAssignedUnits() )
                    {
                        MilitaryConfig.Unit unit = militaryConfig.GetUnit( config.ID );

                        // Counts assigned units whose RankIndex is 2 or more; an army with six
                        // such units qualifies, five do not.
                        if( unit.RankIndex >= 2 )
                        {
                            ++numTier3UnitsInArmy;
                        }
                    }

                    if( numTier3UnitsInArmy >= 6 )
                    {
                        BrutalMissionsWith6Tier3UnitsWonCount += countIncrement;
                    }
                }
            }
        }
        else
        {
            BattlesLostCount += countIncrement;
        }

        // Kill totals grow on wins and losses alike.
        KilledUnitsCount += completedBattleInfo.KilledEnemyUnitCount * countIncrement;
        PictUnitsDefeatedCount += completedBattleInfo.KilledEnemyPictsCount * countIncrement;
    }

    /// <summary>
    /// Writes twelve values, each followed by a space, including one after the last; Deserialize
    /// reads them back in this exact order.
    /// </summary>
    public void Serialize( TextWriter writer )
    {
        writer.Write( MissionsWonCount + " "
                    + ConsecutiveRank15DuelsWonCount + " "
                    + MissionsChallengingOrHarderWonCount + " "
                    + PictUnitsDefeatedCount + " "
                    + BrutalMissionsWith6Tier3UnitsWonCount + " "
                    + BattlesWonCount + " "
                    + BattlesLostCount + " "
                    + KilledUnitsCount + " "
                    + CurrentBestHeroesRank + " "
                    + CurrentBestHeroesScore + " "
                    + AllTimeBestHeroesRank + " "
                    + AllTimeBestHeroesScore + " " );
    }

    /// <summary>
    /// Derived on each read, so it is never saved.
    /// </summary>
    protected int BattlesPlayedCount { get { return BattlesWonCount + BattlesLostCount; } }

    protected int BattlesWonCount { get; private set; }

    protected int KilledUnitsCount { get; private set; }

    private int BattlesLostCount { get; set; }

    private int MissionsWonCount { get; set; }

    private int ConsecutiveRank15DuelsWonCount { get; set; }

    private int MissionsChallengingOrHarderWonCount { get; set; }

    private int PictUnitsDefeatedCount { get; set; }

    private int BrutalMissionsWith6Tier3UnitsWonCount { get; set; }

    private readonly Dictionary<ResourceType, int> m_rewardsObtained = new Dictionary<ResourceType, int>();

    /// <summary>
    /// Only won, non-friendly duels count. Example: current best 20 with score 0; a win at rank 12
    /// gives best 12 and score 1; another win at 12 gives score 2; a win at 14 changes nothing
    /// since 14 is above 12. The all-time pair follows the same rule on its own, so after a reset
    /// the current rank can be 20 while the all-time rank stays 12.
    /// </summary>
    private void UpdateHeroesStats( CompletedBattleInfo completedBattleInfo, PVPRank pvpRank )
    {
        if( completedBattleInfo.PlayerWon && completedBattleInfo.WasDuelBattle && !completedBattleInfo.Friendly )
        {
            if( pvpRank.Rank <= CurrentBestHeroesRank )
            {
                if( pvpRank.Rank < CurrentBestHeroesRank )
                {
                    CurrentBestHeroesRank = pvpRank.Rank;
                    CurrentBestHeroesScore = 1;
                }
                else
                {
                    CurrentBestHeroesScore = CurrentBestHeroesScore + 1;
                }
            }

            if( pvpRank.Rank <= AllTimeBestHeroesRank )
            {
                if( pvpRank.Rank < AllTimeBestHeroesRank )
                {
                    AllTimeBestHeroesRank = pvpRank.Rank;
                    AllTimeBestHeroesScore = 1;
                }
                else
                {
                    AllTimeBestHeroesScore = AllTimeBestHeroesScore + 1;
                }
            }
        }
    }

    /// <summary>
    /// Field order mirrors Serialize; int.Parse throws on any word that is not an integer.
    /// </summary>
    private void Deserialize( TextReader reader )
    {
        MissionsWonCount = int.Parse( reader.ReadWord() );
        ConsecutiveRank15DuelsWonCount = int.Parse( reader.ReadWord() );
        MissionsChallengingOrHarderWonCount = int.Parse( reader.ReadWord() );
        PictUnitsDefeatedCount = int.Parse( reader.ReadWord() );
        BrutalMissionsWith6Tier3UnitsWonCount = int.Parse( reader.ReadWord() );
        BattlesWonCount = int.Parse( reader.ReadWord() );
        BattlesLostCount = int.Parse( reader.ReadWord() );
        KilledUnitsCount = int.Parse( reader.ReadWord() );
        CurrentBestHeroesRank = int.Parse( reader.ReadWord() );
        CurrentBestHeroesScore = int.Parse( reader.ReadWord() );
        AllTimeBestHeroesRank = int.Parse( reader.ReadWord() );
        AllTimeBestHeroesScore = int.Parse( reader.ReadWord() );
    }
}
