/*
 * Records that a master's demands are complete. The master type is exposed as a public readonly
 * field and is also the only metric.
 */
using System.Collections.Generic;
using KingdomsRealm;

    public class GameActionMasterDemandsComplete : GameAction
    {
        public readonly MasterType MasterType;

        public GameActionMasterDemandsComplete(MasterType masterType)
        {
            MasterType = masterType;
        }
        
        
        public override string MetricsID { get { return "Master_Demands_complete"; } }

        public override Dictionary<string, object> MetricsValues
        {
            get
            {
                var valuesList = new Dictionary<string, object>();
                valuesList.Add("Master_Type", MasterType);
                return valuesList;
            }
        }
    }
