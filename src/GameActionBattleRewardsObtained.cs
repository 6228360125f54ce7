/*
 * Captures a battle reward and, for each of its two reward slots that is in use, the running total
 * of that resource read from the stats tracker at construction. A slot whose type is
 * ResourceType.Count is treated as empty, and its slot in the totals is left as a new BattleReward
 * holds it.
 */
using System;
using System.Linq;
using KingdomsRealm;

public class GameActionBattleRewardsObtained : GameAction
{
    private readonly BattleReward m_rewards;
    private readonly BattleReward m_totalObtained;

    public GameActionBattleRewardsObtained(BattleStatsTracker statsTracker, BattleReward rewards)
    {
        m_rewards = rewards;
        m_totalObtained = new BattleReward();
        // A resource the tracker has never recorded gives a total of 0 rather than a failed
        // lookup.
        if (m_rewards.Type1 != ResourceType.Count)
        {
            m_totalObtained.Type1 = m_rewards.Type1;
            m_totalObtained.Amount1 = statsTracker.TotalRewardsObtained.ContainsKey(m_rewards.Type1)
                ?  statsTracker.TotalRewardsObtained[m_rewards.Type1] : 0;
            
        }
        if (m_rewards.Type2 != ResourceType.Count)
        {
            m_totalObtained.Type2 = m_rewards.Type2;
            m_totalObtained.Amount2 = statsTracker.TotalRewardsObtained.ContainsKey(m_rewards.Type2)
                ? statsTracker.TotalRewardsObtained[m_rewards.Type2] : 0;
        }
        
    }

    public BattleReward BattleRewards {get { return m_rewards; } }

    public BattleReward TotalBattleRewards {get { return m_totalObtained;}}

}
