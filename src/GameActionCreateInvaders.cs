/*
 * Records invaders being created on a cell for a mission. It flags a cell change and produces a
 * "Create_Invaders" metrics record.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionCreateInvaders : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;
	private readonly string m_missionName;
	private string m_type;

    public GameActionCreateInvaders(KingdomsRealm.GridCell cell, string type, string missionName)
	{
		m_cell = cell;
		m_missionName = missionName;
		m_type = type;
	}

	public override bool CellsChanged
	{
		get { return true; }
	}


	public override string MetricsID
	{
		get { return "Create_Invaders"; }
	}

	public override Dictionary<string, object> MetricsValues
	{
		get
		{
			Dictionary<string, object> values = new Dictionary<string, object>
			{
				{ "Mission", m_missionName }
			};

			// Mission is always present. X, Y and the caller's Type string are added only with a
			// cell, so a null cell also drops Type.
			if (m_cell != null)
			{
                values.Add("X", m_cell.X);
                values.Add("Y", m_cell.Y);
                values.Add("Type", m_type);
			}

			return values;
		}
	}
}
