/*
 * Records tribute paid to invaders on a cell and flags a cell change. It reports the cell's
 * position and type together with every nonzero tribute amount.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionInvaderTributePaid : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;
	private readonly KingdomsRealm.ConstructionCost m_tribute;

    public GameActionInvaderTributePaid(KingdomsRealm.GridCell cell, KingdomsRealm.ConstructionCost tribute)
	{
		m_cell = cell;
		m_tribute = tribute;
	}

	public override bool CellsChanged
	{
		get { return true; }
	}


	public override string MetricsID
	{
		get { return "Invaders_Tribute_Paid"; }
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
            
            if (m_tribute != null)
            {
                // Walks each integer from 0 up to, but not including, ResourceType.Count and casts
                // it to a type, skipping zero amounts. A tribute of 50 of one type becomes a
                // "Cost_" key with that type's name and the value 50.
                for (int i = 0; i < (int)ResourceType.Count; ++i)
                {
                    ResourceType type = (ResourceType)i;
                    if (m_tribute.Amount(type) == 0) continue;

                    values.Add("Cost_" + type, m_tribute.Amount(type));
                }
            }

			return values;
		}
	}
}
