/*
 * Records a PvP rank increase. It reports the new rank's Rank and MedalIndex, as Rank and Medals,
 * under the "PVP_Level_Up" event.
 */
using KingdomsRealm;
using System.Collections.Generic;

public class GameActionPVPLevelUp : GameAction
{
    private readonly PVPRank m_rank;

    public GameActionPVPLevelUp(PVPRank newRank)
    {
        m_rank = newRank;
    }

    public override string MetricsID
    {
        get
        {
            return "PVP_Level_Up";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Rank", m_rank.Rank },
                { "Medals", m_rank.MedalIndex }
        };

            return values;
        }
    }
}
