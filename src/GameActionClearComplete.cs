/*
 * Two actions report a cleared grid cell, both flagging changed cells and building a fresh metrics
 * dictionary on each read. The plain clear keeps the cell's type, ruin and tree flags and
 * coordinates as read at construction; the deposit clear keeps only the cell type.
 */
using System.Collections.Generic;
using KingdomsRealm;

public  class GameActionClearComplete : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Clear"; }
    }

    private readonly GridCellType m_cellType;

    /// <summary>
    /// The flags and coordinates are read once here, so later changes to the cell do not alter what
    /// this action reports.
    /// </summary>
    public GameActionClearComplete(GridCell cell)
    {
        m_cellType = cell.CellType;
        IsRuins = cell.IsRuined;
        IsTrees = cell.IsTreeType;
        X = cell.X;
        Y = cell.Y;
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }

    public bool IsRuins { get; private set; }
    public bool IsTrees { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("CellType", CellType);
            // Ruins win over trees: a cell that is both ruined and tree type reports "Ruins", and
            // one that is neither reports "None".
            valuesList.Add("SubType", IsRuins ? "Ruins" : (IsTrees ? "Trees" : "None"));

            return valuesList;
        }
    }
}

public class GameActionClearDepositComplete : GameAction
{
    public override bool CellsChanged { get { return true; } }
    
    public override string MetricsID
    {
        get { return "Clear_Deposit"; }
    }
    
    private readonly GridCellType m_cellType;

    public GameActionClearDepositComplete(GridCell cell)
    {
        m_cellType = cell.CellType;
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }
    
    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("CellType", CellType);

            return valuesList;
        }
    }
}
