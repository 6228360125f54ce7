/*
 * Records a worker, skilled or not, being assigned to a grid cell. The constructor copies the
 * cell's X, Y and cell type, so the action keeps no reference to the cell. It flags a cell change
 * and picks its metrics event name from the skilled flag.
 */
using KingdomsRealm;
using System.Collections.Generic;

/// <summary>
/// Called when a worker is assigned to a construction pad
/// </summary>
///
public class GameActionAssignWorker : GameAction
{
    private readonly bool m_skilled;
    private readonly GridCellType m_cellType;
	/// <summary>
	/// The worker to assign.
	/// </summary>
    public GameActionAssignWorker(KingdomsRealm.GridCell cell, bool skilled)
    {
        // The cell is read at once, so a null cell throws here rather than later.
        X = cell.X;
        Y = cell.Y;
        m_cellType = cell.CellType;
        m_skilled = skilled;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get { return m_skilled ? "SkilledWorker_Assign" : "Worker_Assign"; }
    }

    public int X { get; private set; }
    public int Y { get; private set; }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Cell_Type", m_cellType },
            };
            return values;
        }
    }
}
