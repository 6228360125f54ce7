/*
 * Records an invader raid, pairing the invaders' cell with the targeted cell and noting whether
 * only walls were destroyed. Each cell adds its position and type when present. The target's keys
 * carry a "Target_" prefix, so the two cells never share a key.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionInvadersRaidedCityCell : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;
	private readonly KingdomsRealm.GridCell m_targetCell;
	private readonly bool m_onlyWallsWereDestroyed;

    public GameActionInvadersRaidedCityCell(KingdomsRealm.GridCell cell, KingdomsRealm.GridCell targetCell, bool onlyWallsWereDestroyed)
	{
		m_cell = cell;
		m_targetCell = targetCell;
		m_onlyWallsWereDestroyed = onlyWallsWereDestroyed;
	}

	public override bool CellsChanged
	{
		get { return true; }
	}


	public override string MetricsID
	{
		get { return "Invaders_Raided_City_Cell"; }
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

			if (m_targetCell != null)
            {
                values.Add("Target_X", m_targetCell.X);
                values.Add("Target_Y", m_targetCell.Y);
                values.Add("Target_Type", m_targetCell.CellType);
            }
            // Destroyed is always added, even when both cells are null. It reads "Wall" when only
            // walls fell and "Structure" otherwise.
            values.Add("Destroyed", m_onlyWallsWereDestroyed ? "Wall" : "Structure");

			return values;
		}
	}
}
