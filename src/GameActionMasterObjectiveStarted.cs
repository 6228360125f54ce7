/*
 * Records the start of a master objective for a master type, which is exposed through a read-only
 * property and reported as the Master_Type metric.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionMasterObjectiveStarted : GameAction
{
    public override string MetricsID { get { return "Master_Objective_Started"; } }
    
    private readonly MasterType m_masterType;
    
    public GameActionMasterObjectiveStarted(MasterType materType)
    {
        m_masterType = materType;
    }

    public MasterType MasterType
    {
        get { return m_masterType; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Master_Type", m_masterType);
            return valuesList;
        }
    }
}
