/*
 * Records the outcome of a battle against invaders. The battle type and whether the player won are
 * always reported; the cell's coordinates are reported only when a cell is given. No cell change
 * is flagged, so the base value of false applies.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionInvaderBattleResult : GameAction
{
	private readonly KingdomsRealm.GridCell m_cell;
	private readonly BattleType m_battleType;
	private readonly bool m_playerWon;

    public GameActionInvaderBattleResult(bool playerWon, BattleType battleType, KingdomsRealm.GridCell cell)
	{
		m_cell = cell;
		m_battleType = battleType;
		m_playerWon = playerWon;
	}

	public override string MetricsID
	{
		get { return "Invader_Battle_Result"; }
	}

	public override Dictionary<string, object> MetricsValues
	{
		get
		{
			Dictionary<string, object> values = new Dictionary<string, object>
			{
				{ "Type", m_battleType },
				{ "PlayerWon", m_playerWon }
			};

			if (m_cell != null)
			{
                values.Add("X", m_cell.X);
                values.Add("Y", m_cell.Y);
			}
			return values;
		}
	}
}
