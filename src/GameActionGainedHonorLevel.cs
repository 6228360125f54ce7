/*
 * Records the lord's honor level rising from an old level to a new one, and reports both under the
 * Lord_Level_Up ID.
 */
using System.Collections.Generic;

public class GameActionGainedHonorLevel : GameAction
{
    public override string MetricsID { get { return "Lord_Level_Up"; } }

    private readonly int m_oldLevel;
    private readonly int m_newLevel;
    
    /// <summary>
    /// Both levels are stored as given, with no check that the new level is higher than the old
    /// one.
    /// </summary>
    public GameActionGainedHonorLevel(int oldLevel, int newLevel)
    {
        m_oldLevel = oldLevel;
        m_newLevel = newLevel;
    }
    
    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Old_Level", m_oldLevel);
            valuesList.Add("New_Level", m_newLevel);
            return valuesList;
        }
    }
}
