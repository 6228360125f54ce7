/*
 * Turns space-separated order text into changes on the battlefield model. The first word names a
 * BattleOrderType, and the remaining words, from index 1, go to the matching handler together with
 * the issuing side. Side-specific handlers parse IDs, look up units or artillery, and act only
 * when the acting piece belongs to the issuing side and the action is allowed now. Any exception
 * from parsing or lookup is swallowed, so a malformed order ends without an error reaching the
 * caller.
 */
using System;
using KingdomsBattle;

namespace KingdomsBattle
{
	public class BattleOrderProcessor
	{
		private readonly BattlefieldModel m_battlefield;
		private readonly bool m_isTutorialBattle;

		public BattleOrderProcessor(BattlefieldModel battlefield, bool isTutorialBattle)
		{
			m_battlefield = battlefield;
			m_isTutorialBattle = isTutorialBattle;
		}

		public void ExecuteOrder(string orderDescription, bool leftSide)
		{
			SideType issuedSide = leftSide ? SideType.Left : SideType.Right;
			string[] words = orderDescription.Split(' ');
			// Every handler reads at least one argument after the type word, so a bare type is
			// dropped.
			if (words.Length == 1)
				return;
			try
			{
				// An unknown type name throws and is caught below; a parsed value with no case
				// here is ignored.
				BattleOrderType type = (BattleOrderType)Enum.Parse(typeof(BattleOrderType), words[0]);
				switch(type)
				{
				case BattleOrderType.Power:
					ExecutePowerOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.RangeAttack:
					ExecuteRangeAttackOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.Taunt:
					ExecuteTauntOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.ChangeSlot:
					ExecuteChangeSlotOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.ChargeBoost:
					ExecuteChargeBoostOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.FireArtillery:
					ExecuteFireArtilleryOrder(words, 1, issuedSide);
					break;
				case BattleOrderType.ArmiesWaitTime:
					ExecuteArmiesWaitTimeOrder(words, 1);
					break;
				case BattleOrderType.EnableAIPlayers:
					ExecuteEnableAIPlayersOrder(words, 1);
					break;
				case BattleOrderType.StartActiveSkill:
					ExecuteStartActiveSkillOrder(words, 1, issuedSide);
					break;
				}
			}
			catch(Exception)
			{}// invalid orders may happen on live games - fail silently
		}
		
		private void ExecuteArmiesWaitTimeOrder(string[] words, int startIndex)
		{
			// Only tutorial battles accept this order; elsewhere it is ignored.
			if (m_isTutorialBattle)
			{
				Fixed32 time = Fixed32.Deserialize(words[startIndex]);
				m_battlefield.SetArmyWaitTime(time);
			}
		}
		
		private void ExecuteEnableAIPlayersOrder(string[] words, int startIndex)
		{
			if (m_isTutorialBattle)
			{
				bool enabled = Boolean.Parse(words[startIndex]);
				m_battlefield.Simulation.EnableAIPlayers = enabled;
			}
		}
		
		private void ExecuteStartActiveSkillOrder(string[] words, int startIndex, SideType issuedSide)
		{
			// The unit is looked up in the issuing army only, so a side cannot start the other
			// side's skills.
			ArmyModel army = issuedSide == SideType.Left ? m_battlefield.LeftArmy : m_battlefield.RightArmy;
			int unitID = Int32.Parse(words[startIndex]);
			UnitModel unit = army.GetUnit(unitID);
			if (unit != null && unit.IsAlive)
			{
				unit.TryStartActiveSkill();
			}
		}

		private void ExecutePowerOrder(string[] words, int startIndex, SideType issuedSide)
		{
			ArmyModel army = issuedSide == SideType.Left ? m_battlefield.LeftArmy : m_battlefield.RightArmy;
			// The type arrives as its integer value, and an optional second word names a target
			// anywhere on the battlefield. For example, "Power 3" applies untargeted, while "Power
			// 3 17" targets unit 17 only if it is alive.
			PowerType type = (PowerType)Int32.Parse (words[startIndex++]);
			Power power = army.GetPower(type);
			if (power == null) return;
			if (startIndex == words.Length)
			{
				army.TryApplyPower(type, null);
			} else {
				int targetID = Int32.Parse(words[startIndex]);
				UnitModel target = m_battlefield.GetUnit(targetID);
				if (target != null && target.IsAlive)
				{
					army.TryApplyPower(type, target);
				} 
			}
		}

		private void ExecuteFireArtilleryOrder(string[] words, int startIndex, SideType issuedSide)
		{
			int artilleryID = Int32.Parse(words[startIndex++]);
			Vector2D targetPos = Vector2D.Deserialize(words[startIndex]);
			ArtilleryModel artillery = m_battlefield.GetArtillery(artilleryID);
			// Multiplying by ForwardX makes "beyond the front line" work for either facing: with
			// ForwardX -1 and the front line at 10, target x 4 passes (-4 > -10) while 12 fails.
			if (artillery != null && issuedSide == artillery.Side && artillery.CanFireNow && artillery.Army.ForwardX*targetPos.x > artillery.Army.ForwardX*artillery.Army.CurrentState.FrontLinePositionX)
			{
				artillery.TryFire(targetPos);
			}
		}

		private void ExecuteRangeAttackOrder(string[] words, int startIndex, SideType issuedSide)
		{
			int unitID = Int32.Parse(words[startIndex++]);
			int enemyUnitID = Int32.Parse(words[startIndex]);
			UnitModel unit = m_battlefield.GetUnit(unitID);
			UnitModel enemyUnit = m_battlefield.GetUnit(enemyUnitID);
			if (unit == null || issuedSide != unit.Side) return;
			// An enemy ID that resolves to no unit skips these checks and clears the target with
			// StopFire. A real enemy must be on the other side and targetable by a unit able to
			// fire now.
			if (enemyUnit != null && (issuedSide == enemyUnit.Side || !unit.CanRangeAttackNow || !unit.CanRangeTarget(enemyUnit))) return;
			unit.Army.StartUnitAction(enemyUnit != null ? UnitActionType.Fire : UnitActionType.StopFire);
			unit.SetRangeAttackEnemy(enemyUnit);
		}

		private void ExecuteTauntOrder(string[] words, int startIndex, SideType issuedSide)
		{
			int unitID = Int32.Parse(words[startIndex++]);
			int enemyUnitID = Int32.Parse(words[startIndex]);
			UnitModel unit = m_battlefield.GetUnit(unitID);
			UnitModel enemyUnit = m_battlefield.GetUnit(enemyUnitID);
			if(unit != null && enemyUnit != null && issuedSide == unit.Side && issuedSide != enemyUnit.Side && unit.CanTaunt(enemyUnit))
			{
				unit.Army.StartUnitAction(UnitActionType.Taunt);
				unit.TauntEnemy(enemyUnit);
			}
		}
		
		private void ExecuteChangeSlotOrder(string[] words, int startIndex, SideType issuedSide)
		{
			int unitID = Int32.Parse (words[startIndex++]);
			int row = Int32.Parse (words[startIndex++]);
			int col = Int32.Parse (words[startIndex]);
			UnitModel unit = m_battlefield.GetUnit(unitID);
			// In the order text, the row comes before the column.
			if(unit != null && issuedSide == unit.Side && unit.CanChangeSlotTo(row, col, false))
			{
				unit.Army.StartUnitAction(UnitActionType.Move);
				unit.ChangeSlot(row, col, null);
			}
		}
		
		private void ExecuteChargeBoostOrder(string[] words, int startIndex, SideType issuedSide)
		{
			int unitID = Int32.Parse (words[startIndex]);
			UnitModel unit = m_battlefield.GetUnit(unitID);
			if(unit != null && issuedSide == unit.Side && unit.CanChargeBoost)
			{
				unit.StartChargeBoost();
			}
		}
	}
}
