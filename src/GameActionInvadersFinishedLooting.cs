/*
 * Records invaders finishing their looting of a cell and flags a cell change. It reports the
 * cell's coordinates and cell type, and leaves the metrics dictionary empty when the cell is null.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionInvadersFinishedLooting : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;

    public GameActionInvadersFinishedLooting(KingdomsRealm.GridCell cell)
	{
		m_cell = cell;
	}

	public override bool CellsChanged
	{
		get { return true; }
	}


	public override string MetricsID
	{
		get { return "Invaders_Finished_Looting"; }
	}

	public override Dictionary<string, object> MetricsValues
	{
		get
		{
			Dictionary<string, object> values = new Dictionary<string, object>();

			if (m_cell != null)
            {
                values.Add("X", m_cell.X);
                values.Add("Y", m_cell.Y);
                values.Add("Type", m_cell.CellType);
			}

			return values;
		}
	}
}
