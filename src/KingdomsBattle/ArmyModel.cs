using System.Collections.Generic;

namespace KingdomsBattle
{
	/// <summary>
	/// One side of the battle, built from its MilitaryConfig: a unit per assigned slot of the 3x3
	/// formation (unique IDs side offset + row * 3 + column), a reserve unit of mercenaries (offset
	/// + 9) that joins when its consumable is chosen, the artillery behind the lines (offset + 50
	/// on) and the assigned powers. The left army faces +x, the right one -x. The army is finished
	/// when none of its units is left.
	/// </summary>
	public class ArmyModel
	{
		public class StateInfo
		{
			public Fixed32 ScoutPowerTimeLeft;
			public UnitModel ScoutPowerTargetUnit;
			public Fixed32 FrontLinePositionX;
			public bool Finished;

			public StateInfo Clone() { return (StateInfo)MemberwiseClone(); }
		}

		public const int ReserveRow = 3;
		public const int ArtilleryRow = 4;
		private ConsumableType m_consumable;

		public ArmyModel(BattlefieldModel battlefield, SideType side, MilitaryConfig config)
		{
			Battlefield = battlefield;
			Side = side;
			AITier = config.AITier;
			BattleSystemSetup system = battlefield.Simulation.BattleSystemSettings;
			CurrentState = new StateInfo();
			int offset = side == SideType.Left ? 0 : 100;

			MercenariesType = UnitType.SaxonMercenaries;
			foreach (BattleSystemSetup.MasterDetails master in system.MasterTypeDetails)
				if (master.EffectType == MasterEffectType.SaxonMercsToPictWarriors && config.HasMastery(master.MasterType))
					MercenariesType = UnitType.PictMercenaries;

			var units = new List<UnitModel>();
			var artilleries = new List<ArtilleryModel>();
			foreach (MilitaryConfig.ArmyUnitConfig slot in config.GetAssignedUnits())
			{
				MilitaryConfig.Unit unitConfig = config.GetUnit(slot.ID);
				if (unitConfig == null) continue;
				BattleSystemSetup.UnitSetup setup = system.GetUnitSetup(unitConfig.Type, unitConfig.TierIndex);
				if (UnitTypeInfo.IsArtillery(unitConfig.Type))
				{
					var crew = new UnitModel(this, offset + 50 + artilleries.Count, unitConfig.Type, setup, unitConfig, ArtilleryRow, artilleries.Count, false);
					units.Add(crew);
					artilleries.Add(new ArtilleryModel(this, crew));
				}
				else
				{
					units.Add(new UnitModel(this, offset + slot.SlotX * 3 + slot.SlotY, unitConfig.Type, setup, unitConfig, slot.SlotX, slot.SlotY, false));
				}
			}
			BattleSystemSetup.UnitSetup mercenaries = system.GetUnitSetup(MercenariesType, 0);
			if (mercenaries != null)
				units.Add(new UnitModel(this, offset + 9, MercenariesType, mercenaries, null, ReserveRow, 1, true));
			Units = units.ToArray();
			Artilleries = artilleries.ToArray();

			var powers = new List<Power>();
			foreach (MilitaryConfig.PowerConfig powerConfig in config.GetAssignedPowers())
			{
				BattleSystemSetup.PowerSetup setup = powerConfig == null ? null : system.GetPowerSetup(powerConfig.Type);
				if (setup != null && powerConfig.Type != PowerType.None)
					powers.Add(new Power(powerConfig.Type, powerConfig.Rank, setup, config.PowerCooldownReductionPercent));
			}
			Powers = powers.ToArray();
			UpdateFrontLine();
		}

		#region Properties

		public BattlefieldModel Battlefield { get; private set; }
		public SideType Side { get; private set; }
		public ArmyModel EnemyArmy { get; set; }
		public UnitModel[] Units { get; private set; }
		public ArtilleryModel[] Artilleries { get; private set; }
		public Power[] Powers { get; private set; }
		public StateInfo CurrentState { get; set; }
		public int AITier { get; private set; }
		public UnitType MercenariesType { get; private set; }

		/// <summary>
		/// +1 for the left army, -1 for the right.
		/// </summary>
		public int ForwardX { get { return Side == SideType.Left ? 1 : -1; } }
		public int ForwardAngle { get { return Side == SideType.Left ? 0 : 180; } }
		public bool ScoutPowerActive { get { return CurrentState.ScoutPowerTimeLeft > Fixed32.Zero && CurrentState.ScoutPowerTargetUnit != null; } }
		public bool Finished { get { return CurrentState.Finished; } }
		public bool IsFinished { get { return CurrentState.Finished; } }

		/// <summary>
		/// The chosen consumable; choosing the army's mercenaries brings its reserve unit in.
		/// </summary>
		public ConsumableType Consumable
		{
			get { return m_consumable; }
			set
			{
				m_consumable = value;
				if (value != ConsumableType.None && value == UnitTypeInfo.MercenariesConsumableType(MercenariesType))
					foreach (UnitModel unit in Units)
						if (unit.IsReserve) unit.CurrentState.Enabled = true;
			}
		}

		public List<UnitModel> AliveUnits
		{
			get
			{
				var alive = new List<UnitModel>();
				foreach (UnitModel unit in Units)
					if (unit.CurrentState.Enabled && unit.IsAlive) alive.Add(unit);
				return alive;
			}
		}

		#endregion

		#region Lookups

		public UnitModel GetUnit(int uniqueID)
		{
			foreach (UnitModel unit in Units)
				if (unit.UniqueID == uniqueID) return unit;
			return null;
		}

		/// <summary>
		/// The unit now in the formation slot (row 0 is the front line), or null.
		/// </summary>
		public UnitModel GetUnit(int row, int column)
		{
			foreach (UnitModel unit in Units)
				if (!unit.IsArtillery && !unit.IsReserve && unit.CurrentState.X == row && unit.CurrentState.Y == column) return unit;
			return null;
		}

		public ArtilleryModel GetArtillery(int id)
		{
			foreach (ArtilleryModel artillery in Artilleries)
				if (artillery.ID == id) return artillery;
			return null;
		}

		public Power GetPower(PowerType type)
		{
			foreach (Power power in Powers)
				if (power.Type == type) return power;
			return null;
		}

		/// <summary>
		/// The enabled, fighting unit whose centre is nearest to the position (first in order on a
		/// tie), or null.
		/// </summary>
		public UnitModel GetNearestUnit(Vector2D position)
		{
			UnitModel best = null;
			Fixed32 bestDistance = Fixed32.MaxValue;
			foreach (UnitModel unit in Units)
			{
				if (!unit.CurrentState.Enabled || !unit.IsAlive) continue;
				Fixed32 distance = (unit.AliveCentrePosition - position).MagnitudeSquared;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = unit;
				}
			}
			return best;
		}

		/// <summary>
		/// The front centre of a slot at the start of the battle: the front line stands half the
		/// army distance from the middle, each row one unit distance further back.
		/// </summary>
		public Vector2D GetSlotFrontPosition(int row, int column)
		{
			BattleSimulationGlobalSetup global = Battlefield.Simulation.GlobalSettings;
			Fixed32 x = -ForwardX * ((Fixed32)global.ArmyDistance / Fixed32.Two + row * global.UnitDistanceX);
			return new Vector2D(x, (column - 1) * global.UnitDistanceY);
		}

		#endregion

		#region Actions

		/// <summary>
		/// Uses a ready power: on a unit of this army, on an enemy unit, or on the whole army,
		/// depending on the power. False when the power is missing, cooling down or the target
		/// does not fit.
		/// </summary>
		public bool TryApplyPower(PowerType type, UnitModel target)
		{
			Power power = GetPower(type);
			if (power == null || !power.IsReady || Finished) return false;
			if (power.TargetsOwnUnit && (target == null || target.Side != Side)) return false;
			if (power.TargetsEnemy && (target == null || target.Side == Side)) return false;

			if (type == PowerType.Scout)
			{
				CurrentState.ScoutPowerTargetUnit = target;
				CurrentState.ScoutPowerTimeLeft = power.Duration;
			}
			else if (power.TargetsOwnUnit || power.TargetsEnemy)
			{
				target.ApplyPower(power);
			}
			else
			{
				foreach (UnitModel unit in AliveUnits) unit.ApplyPower(power);
			}
			power.CurrentState.CooldownLeft = power.Cooldown;
			power.CurrentState.UsedCount++;
			RecordTrigger(BattleMetricsTriggerType.PowerUsed, "power", type);
			return true;
		}

		/// <summary>
		/// Reports a unit action ordered by the player to the metrics.
		/// </summary>
		public void StartUnitAction(UnitActionType action)
		{
			RecordTrigger(BattleMetricsTriggerType.UnitAction, "action", action);
		}

		public void Update(Fixed32 dt, bool waiting)
		{
			foreach (Power power in Powers)
				if (power.CurrentState.CooldownLeft > Fixed32.Zero) power.CurrentState.CooldownLeft -= dt;
			if (CurrentState.ScoutPowerTimeLeft > Fixed32.Zero) CurrentState.ScoutPowerTimeLeft -= dt;
			foreach (UnitModel unit in Units) unit.Update(dt, waiting);
			foreach (ArtilleryModel artillery in Artilleries) artillery.Update(dt);
			UpdateFrontLine();
		}

		/// <summary>
		/// Marks the army finished once none of its units is left.
		/// </summary>
		public void CheckFinished()
		{
			if (CurrentState.Finished || AliveUnits.Count > 0) return;
			CurrentState.Finished = true;
			RecordTrigger(BattleMetricsTriggerType.ArmyFinished, "side", Side);
		}

		#endregion

		#region Timeline

		public void SaveState(List<object> states)
		{
			states.Add(CurrentState.Clone());
			foreach (Power power in Powers) states.Add(power.CurrentState.Clone());
			foreach (UnitModel unit in Units)
			{
				states.Add(unit.CurrentState.Clone());
				foreach (SoldierModel soldier in unit.Soldiers) states.Add(soldier.CurrentState.Clone());
			}
			foreach (ArtilleryModel artillery in Artilleries) states.Add(artillery.CurrentState.Clone());
		}

		/// <summary>
		/// Reads back, in the same order, what SaveState wrote; copies, so the snapshot stays
		/// usable.
		/// </summary>
		public void LoadState(List<object> states, ref int i)
		{
			CurrentState = ((StateInfo)states[i++]).Clone();
			foreach (Power power in Powers) power.CurrentState = ((Power.StateInfo)states[i++]).Clone();
			foreach (UnitModel unit in Units)
			{
				unit.CurrentState = ((UnitModel.StateInfo)states[i++]).Clone();
				foreach (SoldierModel soldier in unit.Soldiers) soldier.CurrentState = ((SoldierModel.StateInfo)states[i++]).Clone();
			}
			foreach (ArtilleryModel artillery in Artilleries) artillery.CurrentState = ((ArtilleryModel.StateInfo)states[i++]).Clone();
		}

		#endregion

		private void UpdateFrontLine()
		{
			Fixed32 front = Fixed32.Zero;
			bool first = true;
			foreach (UnitModel unit in AliveUnits)
			{
				if (unit.IsArtillery) continue;
				Fixed32 x = unit.CurrentState.FrontPosition.x;
				if (first || ForwardX * x > ForwardX * front) front = x;
				first = false;
			}
			if (!first) CurrentState.FrontLinePositionX = front;
		}

		private void RecordTrigger(BattleMetricsTriggerType trigger, string key, object value)
		{
			BattleTriggerSender sender = Battlefield.Simulation.MetricsTriggerSender;
			if (sender != null) sender.RecordMetricsTrigger(Side, trigger, new Dictionary<string, object> { { key, value } });
		}
	}
}
