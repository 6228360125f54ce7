/*
 * Records a season change bought with gold. It reports the old and new seasons, the cost, and Gold
 * as the fixed resource under "Player_Set_Season". CellsChanged stays at the base value of false,
 * and the record is rebuilt on each read.
 */
using KingdomsRealm;
using System.Collections.Generic;

public class GameActionPlayerSetSeason : GameAction
{
    private readonly SeasonType m_oldSeason;
    private readonly SeasonType m_newSeason;
    private readonly int m_goldCost;

    public GameActionPlayerSetSeason(SeasonType oldSeason, SeasonType newSeason, int goldCost)
    {
        m_oldSeason = oldSeason;
        m_newSeason = newSeason;
        m_goldCost = goldCost;
    }

    public override string MetricsID
    {
        get
        {
            return "Player_Set_Season";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Old_Season", m_oldSeason },
                { "New_Season", m_newSeason },
                { "Cost", m_goldCost },
                { "Resource", ResourceType.Gold }
        };

            return values;
        }
    }
}
