/*
 * Records the discovery of a deposit of a given cell type and flags changed cells. The same type
 * serves as the action's CellType and as its only metric, Deposit_Type.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionDepositFound : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Deposit_Found"; }
    }
    
    private readonly GridCellType m_depositType;

    public GameActionDepositFound(GridCellType depositType)
    {
        m_depositType = depositType;
    }

    public override GridCellType CellType
    {
        get { return m_depositType; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Deposit_Type", m_depositType);

            return valuesList;
        }
    }
    
}
