/*
 * Records invaders on a cell being destroyed by water and flags a cell change. It reports the
 * cell's X, Y and cell type; with a null cell the metrics record is empty.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionInvadersDestroyedByWater : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;

    public GameActionInvadersDestroyedByWater(KingdomsRealm.GridCell cell)
	{
		m_cell = cell;
	}

	public override bool CellsChanged
	{
		get { return true; }
	}


	public override string MetricsID
	{
		get { return "Invaders_Destroyed_By_Water"; }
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
