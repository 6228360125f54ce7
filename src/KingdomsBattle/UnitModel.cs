/*
 * Runs one unit's battle behaviour step by step. Update counts down the power and skill timers,
 * then marks the unit dead, slides it to a new slot, or hands it to UpdateAction, which picks
 * charge, melee, volley or advance logic from StateType; PlaceSoldiers then puts every soldier
 * relative to the front centre. Every roll draws from the simulation's shared RandomSequence, so
 * the order in which units and soldiers are visited shapes the result. Changing values live in
 * StateInfo for snapshots, while the base stats are fixed at construction. Engage and Impact also
 * write into the enemy unit's state, which ties two units together in a melee.
 */
using System;

namespace KingdomsBattle
{
	/// <summary>
	/// A unit on the battlefield: its soldiers stand in a formation behind the unit's front centre.
	/// It marches toward the enemy, charges and fights in melee, or holds and shoots volleys if it
	/// has a range weapon; a frightened unit's soldiers may flee. Its changing values live in
	/// CurrentState so that a snapshot can rewind it.
	/// </summary>
	public class UnitModel
	{
		/// <summary>
		/// States from March (2) up are the ones in which the unit moves or fights.
		/// </summary>
		public enum StateType { Idle = 0, Wait, March, Charge, Melee, MeleeWait, Dead }

		/// <summary>
		/// Run while running at the enemy, End at the impact, Finish once the melee that follows
		/// has begun.
		/// </summary>
		public enum ChargePhase { None = 0, Run, End, Finish }

		/// <summary>
		/// Clone copies the fields shallowly, so Enemy and RangeEnemy in a copy still point to the
		/// live UnitModel objects.
		/// </summary>
		public class StateInfo
		{
			/// <summary>
			/// Set by UpdateAdvance, UpdateRanged, Engage and TauntEnemy; StartVictoryState puts it
			/// back to Idle, or to Dead when no soldier is fighting.
			/// </summary>
			public StateType State;
			/// <summary>
			/// Slot row (0 is the front line; 3 holds the reserve, 4 the artillery) and column.
			/// </summary>
			public int X;
			public int Y;
			/// <summary>
			/// Reserve units start disabled. A disabled unit still counts down its power and skill
			/// timers in Update, but it neither acts nor places its soldiers.
			/// </summary>
			public bool Enabled = true;
			public bool IsReserve;
			/// <summary>
			/// Set by ChangeSlot. While it is true, Update only slides the front centre to the new
			/// slot, and MoveTo does not add that movement to MarchedDistance.
			/// </summary>
			public bool InSlotChange;
			/// <summary>
			/// Melee target. A ranged unit with an Enemy set (for example after a taunt) is sent to
			/// UpdateAdvance instead of UpdateRanged.
			/// </summary>
			public UnitModel Enemy;
			public UnitModel RangeEnemy;
			/// <summary>
			/// True while RangeEnemy comes from SetRangeAttackEnemy; UpdateRanged clears it once
			/// that target dies and then chooses the nearest enemy itself.
			/// </summary>
			public bool RangeEnemyOrdered;
			public ChargePhase ChargePhase;
			public Fixed32 ChargeAttackValue;
			/// <summary>
			/// A whole percent from GetBoostPercent, kept as Fixed32; Impact casts it back to int.
			/// </summary>
			public Fixed32 ChargeBoost;
			/// <summary>
			/// Distance to the enemy when the run began; StartChargeBoost divides the current
			/// distance by it to get the share of the run still ahead.
			/// </summary>
			public Fixed32 ChargeDistance;
			public bool ChargeBoostUsed;
			/// <summary>
			/// Update sets it to None once ActivePowerTimeLeft drops to zero or below; until then
			/// ActivePowerValue feeds the bonus properties or UpdateSwarm.
			/// </summary>
			public PowerType ActivePowerType;
			public int ActivePowerValue;
			public Fixed32 ActivePowerTimeLeft;
			public int UsedPowerCount;
			public Fixed32 SkillTimeLeft;
			public bool SkillUsed;
			public bool Frightened;
			/// <summary>
			/// Adds the roll time of each roll in which the unit is frightened; once the sum
			/// reaches SoldierFightenedFleeCheckDelayTime, every frightened roll gives the soldiers
			/// a chance to flee.
			/// </summary>
			public Fixed32 FrightenedTime;
			/// <summary>
			/// Keeps the remainder between rolls: with a roll time of 0.5 and dt of 0.2, the third
			/// step reaches 0.6, rolls once and keeps 0.1.
			/// </summary>
			public Fixed32 MeleeRollTime;
			public Fixed32 PowerRollTime;
			/// <summary>
			/// Starts at zero, so a holding ranged unit fires its first volley as soon as a target
			/// is in range.
			/// </summary>
			public Fixed32 VolleyTimeLeft;
			/// <summary>
			/// Forward progress, measured as ForwardX times the x movement, so it grows for both
			/// sides; a slot change adds it to the new slot's position, so the unit keeps its
			/// advance.
			/// </summary>
			public Fixed32 MarchedDistance;
			public Vector2D FrontPosition;
			/// <summary>
			/// PlaceSoldiers rebuilds both boxes every step. The full box also covers dead and
			/// fleeing soldiers; the alive box keeps its last values when no soldier is fighting.
			/// </summary>
			public Vector2D BoundingBoxMin;
			public Vector2D BoundingBoxMax;
			public Vector2D AliveBoundingBoxMin;
			public Vector2D AliveBoundingBoxMax;

			public StateInfo Clone() { return (StateInfo)MemberwiseClone(); }
		}

		/// <summary>
		/// Fixed stats: final values from BattleSystemSetup for a configured unit, raw setup values
		/// for a mercenary (no config). Bonuses are applied only when the *Value properties read
		/// them.
		/// </summary>
		private readonly BattleSystemSetup.UnitSetup m_setup;
		private readonly int m_attack;
		private readonly int m_defence;
		private readonly int m_charge;
		private readonly int m_rangeAttack;
		private readonly MilitaryConfig.Unit m_config;

		public UnitModel(ArmyModel army, int uniqueID, UnitType type, BattleSystemSetup.UnitSetup setup, MilitaryConfig.Unit config, int row, int column, bool isReserve)
		{
			Army = army;
			UniqueID = uniqueID;
			Type = type;
			m_setup = setup;
			m_config = config;
			IsReserve = isReserve;
			MilitaryConfigID = config != null ? config.ID : -1;
			BattleSystemSetup system = army.Battlefield.Simulation.BattleSystemSettings;
			m_attack = config != null ? system.GetFinalAttackValue(config) : setup.Attack;
			m_defence = config != null ? system.GetFinalDefenceValue(config) : setup.Defence;
			m_charge = config != null ? system.GetFinalChargeValue(config) : setup.Charge;
			m_rangeAttack = config != null ? system.GetFinalRangeAttackValue(config) : setup.RangeAttack;
			ActiveSkillType = config != null ? config.GetActiveSkillType(system) : SkillType.None;

			BattleSimulationGlobalSetup global = army.Battlefield.Simulation.GlobalSettings;
			// The soldier count is capped at the grid size: a FigurineCount of 30 with a 4 by 5
			// grid gives 20 soldiers.
			int count = Math.Min(setup.FigurineCount, global.UnitSizeX * global.UnitSizeY);
			Fixed32 spacing = global.SoldierRadius * Fixed32.Two;
			Soldiers = new SoldierModel[count];
			for (int i = 0; i < count; i++)
			{
				// Soldiers fill a rank of UnitSizeY side by side, then the next rank one spacing
				// further back. With UnitSizeY of 5, across 0 to 4 gives lateral offsets of -2,
				// -1, 0, 1 and 2 spacings, centred on the front.
				int depth = i / global.UnitSizeY;
				int across = i % global.UnitSizeY;
				Vector2D offset = new Vector2D(-depth * spacing, (Fixed32)(2 * across - (global.UnitSizeY - 1)) * spacing / Fixed32.Two);
				// Soldier IDs stay distinct across units while a unit has fewer than 100 soldiers.
				Soldiers[i] = new SoldierModel(uniqueID * 100 + i, this, offset);
			}

			CurrentState = new StateInfo { X = row, Y = column, IsReserve = isReserve, Enabled = !isReserve, FrontPosition = army.GetSlotFrontPosition(row, column) };
			// Zero dt places the soldiers and fills the bounding boxes before the first step,
			// without moving any fleeing soldier.
			PlaceSoldiers(Fixed32.Zero);
		}

		#region Properties

		public ArmyModel Army { get; private set; }
		public int UniqueID { get; private set; }
		public UnitType Type { get; private set; }
		public SideType Side { get { return Army.Side; } }
		/// <summary>
		/// The ID of the unit in its MilitaryConfig; -1 for mercenaries.
		/// </summary>
		public int MilitaryConfigID { get; private set; }
		public bool IsReserve { get; private set; }
		public SoldierModel[] Soldiers { get; private set; }
		public StateInfo CurrentState { get; set; }
		public SkillType ActiveSkillType { get; private set; }

		public bool IsArtillery { get { return UnitTypeInfo.IsArtillery(Type); } }
		public bool IsCavalry { get { return UnitTypeInfo.IsCavalry(Type); } }
		/// <summary>
		/// Artillery is excluded even if its setup has a range weapon, so it never runs
		/// UpdateRanged.
		/// </summary>
		public bool HasRangeAttack { get { return m_setup.RangeWeapon != RangeWeaponType.None && !IsArtillery; } }
		public ContactWeaponType ContactWeapon { get { return m_setup.ContactWeapon; } }
		public RangeWeaponType RangeWeapon { get { return m_setup.RangeWeapon; } }
		public MeleeType MeleeType { get { return m_setup.MeleeType; } }
		public BattleSystemSetup.UnitSetup Setup { get { return m_setup; } }

		/// <summary>
		/// Fleeing soldiers do not count, so a unit whose last soldiers all flee counts as dead.
		/// </summary>
		public bool IsAlive
		{
			get
			{
				foreach (SoldierModel soldier in Soldiers)
					if (soldier.IsFighting) return true;
				return false;
			}
		}

		public int FightingCount
		{
			get
			{
				int count = 0;
				foreach (SoldierModel soldier in Soldiers)
					if (soldier.IsFighting) count++;
				return count;
			}
		}

		/// <summary>
		/// Fighting soldiers over all soldiers, dead and fleeing included: 12 of 20 gives 0.6.
		/// </summary>
		public Fixed32 AliveFraction { get { return Soldiers.Length == 0 ? Fixed32.Zero : (Fixed32)FightingCount / Soldiers.Length; } }

		/// <summary>
		/// The mean position of the fighting soldiers; the front centre when none is left.
		/// </summary>
		public Vector2D AliveCentrePosition
		{
			get
			{
				Vector2D sum = Vector2D.Zero;
				int count = 0;
				foreach (SoldierModel soldier in Soldiers)
				{
					if (!soldier.IsFighting) continue;
					sum += soldier.CurrentState.Position;
					count++;
				}
				// The sum is divided by the fighting count, giving the centroid used for range
				// checks and for choosing the nearest enemy.
				return count == 0 ? CurrentState.FrontPosition : sum / count;
			}
		}

		/// <summary>
		/// Facing in degrees: 0 for the left army (toward +x), 180 for the right.
		/// </summary>
		public int ForwardAngle { get { return Army.ForwardAngle; } }
		public bool IsCharging { get { return CurrentState.State == StateType.Charge; } }
		/// <summary>
		/// True for a ranged unit holding its position to shoot.
		/// </summary>
		public bool InRangeMode { get { return HasRangeAttack && CurrentState.State == StateType.Wait; } }
		public bool Frightened { get { return CurrentState.Frightened; } }
		public Fixed32 ChargeBoost { get { return CurrentState.ChargeBoost; } }
		public bool HasActiveActiveSkill { get { return CurrentState.SkillTimeLeft > Fixed32.Zero; } }
		/// <summary>
		/// Allowed once per charge; UpdateAdvance clears ChargeBoostUsed when a new run starts.
		/// </summary>
		public bool CanChargeBoost { get { return IsCharging && CurrentState.ChargePhase == ChargePhase.Run && !CurrentState.ChargeBoostUsed && IsAlive; } }
		public bool CanRangeAttackNow { get { return HasRangeAttack && CurrentState.Enabled && !CurrentState.InSlotChange && CurrentState.State != StateType.Melee && CurrentState.State != StateType.Charge && IsAlive; } }

		public BattleAnimGroupType AttackGroupType { get { return GetWeaponGroup(0); } }
		public BattleAnimGroupType DefendGroupType { get { return GetWeaponGroup(1); } }
		public BattleAnimGroupType MeleeLocomoGroupType { get { return GetWeaponGroup(2); } }
		/// <summary>
		/// Cavalry and bow or crossbow units override the weapon's locomotion group; javelin units
		/// fall back to their contact weapon's.
		/// </summary>
		public BattleAnimGroupType LocomoGroupType
		{
			get
			{
				if (IsCavalry) return BattleAnimGroupType.CavalryLocomo;
				if (RangeWeapon == RangeWeaponType.Crossbow) return BattleAnimGroupType.CrossbowLocomo;
				if (RangeWeapon == RangeWeaponType.LongBow || RangeWeapon == RangeWeaponType.CompositeBow) return BattleAnimGroupType.BowLocomo;
				return GetWeaponGroup(3);
			}
		}
		public BattleAnimGroupType RangedGroupType
		{
			get
			{
				switch (RangeWeapon)
				{
				case RangeWeaponType.LongBow:
				case RangeWeaponType.CompositeBow: return BattleAnimGroupType.BowRanged;
				case RangeWeaponType.Crossbow: return BattleAnimGroupType.CrossbowRanged;
				case RangeWeaponType.Javelin: return BattleAnimGroupType.SpearRanged;
				}
				return BattleAnimGroupType.None;
			}
		}
		public BattleAnimGroupType FleeGroupType { get { return IsCavalry ? BattleAnimGroupType.CavalryFlee : BattleAnimGroupType.InfantryFlee; } }

		/// <summary>
		/// Stats with the bonuses of the active power, skill and consumable, in percent.
		/// </summary>
		public int AttackValue { get { return m_attack * (100 + AttackBonusPercent) / 100; } }
		public int DefenceValue { get { return m_defence * (100 + DefenceBonusPercent) / 100; } }
		/// <summary>
		/// The flaming arrows bonus raises only the range attack, on top of the shared attack
		/// bonus.
		/// </summary>
		public int RangeAttackValue { get { return m_rangeAttack * (100 + AttackBonusPercent + (Army.Consumable == ConsumableType.FlamingArrows ? Rules.FlamingArrowsBonusPercent : 0)) / 100; } }

		private BattleSimulationGlobalSetup Global { get { return Army.Battlefield.Simulation.GlobalSettings; } }
		private BattleSystemSetup Rules { get { return Army.Battlefield.Simulation.BattleSystemSettings; } }
		private RandomSequence Random { get { return Army.Battlefield.Simulation.Random; } }

		/// <summary>
		/// Sums the field blacksmith bonus, the active skill's value while its timer runs, and the
		/// active power's value for the four attack-raising powers.
		/// </summary>
		private int AttackBonusPercent
		{
			get
			{
				int bonus = Army.Consumable == ConsumableType.FieldBlacksmith ? Rules.FieldBlacksmithBonusPercent : 0;
				if (HasActiveActiveSkill) bonus += Rules.GetSkillValue(ActiveSkillType, m_config.GetActiveSkillRank(Rules));
				PowerType power = CurrentState.ActivePowerType;
				if (power == PowerType.Overwhelm || power == PowerType.SlayThemAll || power == PowerType.WarCry || power == PowerType.TakeAim) bonus += CurrentState.ActivePowerValue;
				return bonus;
			}
		}

		/// <summary>
		/// Only LastStand and ShieldWall add to defence, besides the blacksmith.
		/// </summary>
		private int DefenceBonusPercent
		{
			get
			{
				int bonus = Army.Consumable == ConsumableType.FieldBlacksmith ? Rules.FieldBlacksmithBonusPercent : 0;
				PowerType power = CurrentState.ActivePowerType;
				if (power == PowerType.LastStand || power == PowerType.ShieldWall) bonus += CurrentState.ActivePowerValue;
				return bonus;
			}
		}

		#endregion

		#region Orders

		/// <summary>
		/// The unit value of an item the unit holds (0 when it does not hold it).
		/// </summary>
		public int GetEquipmentValue(EquipmentItemType itemType)
		{
			return m_config != null && m_config.HasEquipmentItem(itemType) ? Rules.GetEquipmentValue(itemType) : 0;
		}

		/// <summary>
		/// A unit that is not fighting may move to another slot of the formation; a unit in that
		/// slot swaps places with it if it is free to move too. ignoreState skips the check of the
		/// unit's own state.
		/// </summary>
		public bool CanChangeSlotTo(int row, int column, bool ignoreState)
		{
			// Rows and columns 0 to 2 are the movable grid; the reserve row 3 and artillery row 4
			// are excluded, as are reserve, artillery and dead units.
			if (row < 0 || row > 2 || column < 0 || column > 2 || IsArtillery || IsReserve || !IsAlive) return false;
			if (row == CurrentState.X && column == CurrentState.Y) return false;
			if (!ignoreState && !IsFreeToMove) return false;
			UnitModel other = Army.GetUnit(row, column);
			// An empty slot, a dead unit or a unit that is free to move can be swapped with.
			return other == null || !other.IsAlive || other.IsFreeToMove;
		}

		/// <summary>
		/// Moves to the slot; the unit standing there (if any) moves to this unit's old slot.
		/// swappingWith is the unit that started the swap, so it is not moved back.
		/// </summary>
		public void ChangeSlot(int row, int column, UnitModel swappingWith)
		{
			// The occupant is read before X and Y change, so other is the unit standing in the
			// target slot. No check is made here; callers use CanChangeSlotTo first.
			UnitModel other = Army.GetUnit(row, column);
			int oldRow = CurrentState.X, oldColumn = CurrentState.Y;
			CurrentState.X = row;
			CurrentState.Y = column;
			CurrentState.InSlotChange = true;
			// The occupant moves to the old slot and passes this unit as swappingWith, which stops
			// its own call from moving this unit back.
			if (other != null && other != this && other != swappingWith)
				other.ChangeSlot(oldRow, oldColumn, this);
		}

		public bool CanRangeTarget(UnitModel enemy)
		{
			// Distance is measured between the alive centres and compared squared, which avoids a
			// square root.
			return enemy != null && enemy.Side != Side && enemy.CurrentState.Enabled && enemy.IsAlive
				&& (enemy.AliveCentrePosition - AliveCentrePosition).MagnitudeSquared <= RangeSquared;
		}

		/// <summary>
		/// An ordered target; null goes back to choosing targets itself.
		/// </summary>
		public void SetRangeAttackEnemy(UnitModel enemy)
		{
			CurrentState.RangeEnemy = enemy;
			CurrentState.RangeEnemyOrdered = enemy != null;
		}

		public bool CanTaunt(UnitModel enemy)
		{
			// The enemy must not be null; neither unit may already be in melee, nor be artillery
			// or disabled.
			return IsAlive && !IsArtillery && CurrentState.Enabled && enemy.IsAlive && !enemy.IsArtillery && enemy.CurrentState.Enabled
				&& CurrentState.State != StateType.Melee && enemy.CurrentState.State != StateType.Melee;
		}

		/// <summary>
		/// The taunted enemy turns on this unit, and this unit on it.
		/// </summary>
		public void TauntEnemy(UnitModel enemy)
		{
			CurrentState.Enemy = enemy;
			enemy.CurrentState.Enemy = this;
			// With Enemy now set, UpdateAction sends the ranged enemy to UpdateAdvance, so it
			// marches into melee instead of shooting.
			if (enemy.HasRangeAttack) enemy.CurrentState.State = StateType.March;
		}

		/// <summary>
		/// Boosts the running charge; the closer to the impact, the better the boost.
		/// </summary>
		public void StartChargeBoost()
		{
			BattleSimulationChargeSetup charge = Army.Battlefield.Simulation.ChargeSettings;
			// Example: a run begun 12 away with 2 left gives 2 / 12, about 0.167, which is 16.7
			// percent, within the default 20 percent perfect window, so the boost is 50.
			// DistanceToEnemy needs Enemy set, which CanChargeBoost ensures via IsCharging.
			Fixed32 remaining = CurrentState.ChargeDistance <= Fixed32.Zero ? Fixed32.Zero : DistanceToEnemy / CurrentState.ChargeDistance;
			CurrentState.ChargeBoost = charge.GetBoostPercent(charge.GetBoostQuality(remaining));
			CurrentState.ChargeBoostUsed = true;
		}

		public bool TryStartActiveSkill()
		{
			// A skill can be used once per battle; SkillUsed stays set.
			if (ActiveSkillType == SkillType.None || CurrentState.SkillUsed || !IsAlive) return false;
			CurrentState.SkillUsed = true;
			// The duration is in msec, so it is divided by 1000 to get seconds.
			CurrentState.SkillTimeLeft = (Fixed32)Rules.GetSkillDuration(ActiveSkillType, m_config.GetActiveSkillRank(Rules)) / Fixed32.OneThousand;
			return true;
		}

		public void StartVictoryState()
		{
			CurrentState.State = IsAlive ? StateType.Idle : StateType.Dead;
			CurrentState.Enemy = null;
			CurrentState.RangeEnemy = null;
		}

		/// <summary>
		/// Sets a power's effect on this unit.
		/// </summary>
		public void ApplyPower(Power power)
		{
			// A new power replaces whatever power was active and restarts the timer.
			CurrentState.ActivePowerType = power.Type;
			CurrentState.ActivePowerValue = power.Value;
			CurrentState.ActivePowerTimeLeft = power.Duration;
			CurrentState.UsedPowerCount++;
			if (power.Type == PowerType.Reinforce)
			{
				// Brings back killed soldiers, up to Value percent of the unit.
				int toRevive = Soldiers.Length * power.Value / 100;
				foreach (SoldierModel soldier in Soldiers)
				{
					if (toRevive == 0) break;
					if (soldier.IsAlive) continue;
					soldier.CurrentState.IsAlive = true;
					soldier.CurrentState.IsFleeing = false;
					toRevive--;
				}
			}
		}

		/// <summary>
		/// Kills one of the fighting soldiers, chosen at random.
		/// </summary>
		public void KillRandomSoldier()
		{
			int count = FightingCount;
			if (count == 0) return;
			// Picks the index-th fighting soldier: with fighting soldiers at array positions 1, 4
			// and 7 and an index of 2, soldier 7 dies.
			int index = Random.Next(count);
			foreach (SoldierModel soldier in Soldiers)
			{
				if (!soldier.IsFighting) continue;
				if (index-- == 0)
				{
					soldier.Kill();
					return;
				}
			}
		}

		public SoldierModel GetRandomFightingSoldier()
		{
			// UpdateRanged calls this only on a unit that passed CanRangeTarget, so at least one
			// soldier is fighting.
			int index = Random.Next(FightingCount);
			foreach (SoldierModel soldier in Soldiers)
				if (soldier.IsFighting && index-- == 0) return soldier;
			return null;
		}

		#endregion

		#region Update

		public void Update(Fixed32 dt, bool waiting)
		{
			StateInfo s = CurrentState;
			// Timers run before the Enabled check, so powers and skills on a reserve unit still
			// expire.
			if (s.ActivePowerTimeLeft > Fixed32.Zero)
			{
				s.ActivePowerTimeLeft -= dt;
				if (s.ActivePowerTimeLeft <= Fixed32.Zero) s.ActivePowerType = PowerType.None;
			}
			if (s.SkillTimeLeft > Fixed32.Zero) s.SkillTimeLeft -= dt;
			if (!s.Enabled) return;

			// Swarm runs before the IsAlive check, so soldiers it kills this step already count.
			if (s.ActivePowerType == PowerType.Swarm) UpdateSwarm(dt);

			if (!IsAlive)
			{
				s.State = StateType.Dead;
				s.Enemy = null;
			}
			else if (s.InSlotChange)
			{
				// The target adds the unit's MarchedDistance, so it arrives at the same depth of
				// advance in its new slot.
				Vector2D target = Army.GetSlotFrontPosition(s.X, s.Y) + new Vector2D(Army.ForwardX * s.MarchedDistance, Fixed32.Zero);
				if (MoveTo(target, (Fixed32)Global.UnitChangeSlotMoveSpeed, dt, Fixed32.Zero)) s.InSlotChange = false;
			}
			else if ((!IsArtillery || s.State == StateType.Melee) && !waiting && !Army.EnemyArmy.IsFinished && s.State != StateType.Dead)
			{
				UpdateAction(dt);
			}
			PlaceSoldiers(dt);
		}

		private void UpdateAction(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			// When the enemy dies, a fighting or charging unit drops to MeleeWait, and the default
			// branch then finds it a new target.
			if (s.Enemy != null && !s.Enemy.IsAlive)
			{
				s.Enemy = null;
				if (s.State == StateType.Melee || s.State == StateType.Charge) s.State = StateType.MeleeWait;
			}
			switch (s.State)
			{
			case StateType.Charge:
				// The charge ends in Impact once the front is within FightDistance of the enemy's
				// front.
				if (MoveTo(s.Enemy.CurrentState.FrontPosition, Global.UnitChargeSpeed, dt, FightDistance)) Impact();
				break;
			case StateType.Melee:
				MoveTo(s.Enemy.CurrentState.FrontPosition, Global.SoldierJogSpeed, dt, FightDistance);
				UpdateMelee(dt);
				break;
			default:
				// MeleeWait, March, Wait and Idle all land here: a ranged unit with no melee enemy
				// shoots, every other unit advances.
				if (HasRangeAttack && s.Enemy == null) UpdateRanged(dt);
				else UpdateAdvance(dt);
				break;
			}
		}

		/// <summary>
		/// A melee unit picks the nearest enemy, marches at it and charges once close enough.
		/// </summary>
		private void UpdateAdvance(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			if (s.Enemy == null) s.Enemy = Army.EnemyArmy.GetNearestUnit(AliveCentrePosition);
			if (s.Enemy == null)
			{
				s.State = StateType.Wait;
				return;
			}
			Fixed32 distance = DistanceToEnemy;
			// Already within fight distance: the unit engages without a charge roll, and its phase
			// is Finish at once.
			if (distance <= FightDistance)
			{
				Engage(s.Enemy);
				s.ChargePhase = ChargePhase.Finish;
			}
			else if (distance <= Army.Battlefield.Simulation.ChargeSettings.ChargeStartDistance && distance >= Global.UnitChargeMinDistance)
			{
				s.State = StateType.Charge;
				s.ChargePhase = ChargePhase.Run;
				s.ChargeDistance = distance;
				s.ChargeBoost = Fixed32.Zero;
				s.ChargeBoostUsed = false;
			}
			else
			{
				s.State = StateType.March;
				MoveTo(s.Enemy.CurrentState.FrontPosition, Global.ArmyMarchSpeed, dt, FightDistance);
			}
		}

		/// <summary>
		/// A ranged unit marches its line's distance, then holds and shoots volleys at its ordered
		/// target or the nearest enemy in range.
		/// </summary>
		private void UpdateRanged(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			// The front row marches its own distance; rows behind use the other line distance.
			int marchDistance = s.X == 0 ? Global.ArmyFrontlineMarchDistance : Global.ArmyOtherlineMarchDistance;
			if (s.RangeEnemy != null && !s.RangeEnemy.IsAlive) s.RangeEnemyOrdered = false;
			if (!s.RangeEnemyOrdered && !CanRangeTarget(s.RangeEnemy)) s.RangeEnemy = Army.EnemyArmy.GetNearestUnit(AliveCentrePosition);
			bool inRange = CanRangeTarget(s.RangeEnemy);
			// The unit marches only while no target is in range and it has not covered its line's
			// distance.
			if (!inRange && s.MarchedDistance < marchDistance)
			{
				s.State = StateType.March;
				// The point ahead is recomputed each step from the distance still to go.
				Vector2D ahead = s.FrontPosition + new Vector2D(Army.ForwardX * (marchDistance - s.MarchedDistance), Fixed32.Zero);
				MoveTo(ahead, Global.ArmyMarchSpeed, dt, Fixed32.Zero);
				return;
			}
			s.State = StateType.Wait;
			// The volley timer counts down even while out of range, so a holding unit fires as
			// soon as a target comes in.
			s.VolleyTimeLeft -= dt;
			if (!inRange || s.VolleyTimeLeft > Fixed32.Zero) return;

			BattleSimulationRangeSetup range = Army.Battlefield.Simulation.RangeSettings;
			BattleSimulationRangeSetup.RangeTypeSetup weapon = range.GetRangeSettings(RangeWeapon);
			// Random delay between volleys: a minimum of 2, a maximum of 4 and a fraction of 0.25
			// give 2.5 seconds.
			s.VolleyTimeLeft = weapon.VolleyDelayMin + (weapon.VolleyDelayMax - weapon.VolleyDelayMin) * RandomFraction();
			ProjectileType type = ProjectileFor(RangeWeapon);
			Fixed32 speed = range.GetProjectileSpeed(type);
			Fixed32 randomDelay = range.GetFireRandomDelay(RangeWeapon);
			// One hit chance for the whole volley; each arrow rolls against it when it is
			// launched.
			int hitChance = Rules.GetKillChance(RangeAttackValue, s.RangeEnemy.DefenceValue);
			foreach (SoldierModel soldier in Soldiers)
			{
				if (!soldier.IsFighting) continue;
				SoldierModel target = s.RangeEnemy.GetRandomFightingSoldier();
				// Flight time is the distance over the projectile's speed, plus a random part of
				// the fire delay.
				Fixed32 flight = (target.CurrentState.Position - soldier.CurrentState.Position).Magnitude / speed + randomDelay * RandomFraction();
				Army.Battlefield.AddProjectile(new ProjectileModel.StateInfo
				{
					Type = type, Side = Side, FromPosition = soldier.CurrentState.Position, ToPosition = target.CurrentState.Position,
					ToSoldier = target, TimeLeft = flight, FlightTime = flight, Miss = Random.Next(100) >= hitChance, ArtilleryID = -1
				});
			}
		}

		private void UpdateMelee(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			s.MeleeRollTime += dt;
			Fixed32 rollTime = Global.SoldierMeleeKillChanceRollTime;
			if (s.MeleeRollTime < rollTime) return;
			s.MeleeRollTime -= rollTime;
			// The first roll after a charge impact ends the charge's End phase.
			if (s.ChargePhase == ChargePhase.End) s.ChargePhase = ChargePhase.Finish;
			UnitModel enemy = s.Enemy;
			int killChance = Rules.GetKillChance(AttackValue, enemy.DefenceValue);
			// Attackers are counted before the kills, and each rolls once: with a kill chance of
			// 30 and 10 attackers, about 3 enemies die per roll.
			int attackers = FightingCount;
			for (int i = 0; i < attackers; i++)
				if (Random.Next(100) < killChance) enemy.KillRandomSoldier();

			// Frightened while the fighting share is below the threshold, unless LastStand is
			// active: 5 of 20 fighting is 25 percent.
			s.Frightened = AliveFraction * Fixed32.OneHundred < Rules.FrightenedAliveFractionPercent && s.ActivePowerType != PowerType.LastStand;
			if (!s.Frightened) return;
			s.FrightenedTime += rollTime;
			if (s.FrightenedTime < Global.SoldierFightenedFleeCheckDelayTime) return;
			foreach (SoldierModel soldier in Soldiers)
				if (soldier.IsFighting && Random.Next(100) < Rules.FleeChancePercent) soldier.CurrentState.IsFleeing = true;
		}

		/// <summary>
		/// Swarm kills each fighting soldier with the power's chance at every roll.
		/// </summary>
		private void UpdateSwarm(Fixed32 dt)
		{
			// Uses its own timer with the melee roll time, so Swarm rolls keep their own
			// remainder, apart from MeleeRollTime.
			CurrentState.PowerRollTime += dt;
			if (CurrentState.PowerRollTime < Global.SoldierMeleeKillChanceRollTime) return;
			CurrentState.PowerRollTime -= Global.SoldierMeleeKillChanceRollTime;
			foreach (SoldierModel soldier in Soldiers)
				if (soldier.IsFighting && Random.Next(100) < CurrentState.ActivePowerValue) soldier.Kill();
		}

		/// <summary>
		/// The charge hits: each fighting soldier rolls to kill with the charge value (raised by the
		/// boost and, for cavalry, the cavalry bonus) against the enemy's defence.
		/// </summary>
		private void Impact()
		{
			StateInfo s = CurrentState;
			BattleSimulationChargeSetup charge = Army.Battlefield.Simulation.ChargeSettings;
			// A charge of 40 with a 50 percent boost and a 50 percent cavalry bonus gives 200
			// percent, so the charge attack value is 80.
			int percent = 100 + (int)s.ChargeBoost + (IsCavalry ? charge.CavalryChargeBonusPercent : 0);
			s.ChargeAttackValue = (Fixed32)(m_charge * percent) / Fixed32.OneHundred;
			UnitModel enemy = s.Enemy;
			// The charge value is truncated to int before the kill chance is looked up.
			int killChance = Rules.GetKillChance((int)s.ChargeAttackValue, enemy.DefenceValue);
			int attackers = FightingCount;
			for (int i = 0; i < attackers; i++)
				if (Random.Next(100) < killChance) enemy.KillRandomSoldier();
			// After Engage the phase is End; UpdateMelee moves it to Finish at its first roll.
			Engage(enemy);
			s.ChargePhase = ChargePhase.End;
		}

		private void Engage(UnitModel enemy)
		{
			// State and Enemy are set before the enemy is checked, so in a mutual charge the
			// enemy's Impact calls Engage back, finds this unit already in melee with it, and
			// stops there.
			CurrentState.State = StateType.Melee;
			CurrentState.Enemy = enemy;
			StateInfo e = enemy.CurrentState;
			// Two units charging at each other both hit.
			if (e.State == StateType.Charge && e.Enemy == this)
				enemy.Impact();
			else if (e.State != StateType.Melee || e.Enemy == null)
			{
				// An enemy that is not already in a melee is pulled into one against this unit; an
				// enemy in melee with another unit keeps its target.
				e.State = StateType.Melee;
				e.Enemy = this;
				if (e.ChargePhase == ChargePhase.Run) e.ChargePhase = ChargePhase.Finish;
			}
		}

		/// <summary>
		/// Moves the front centre toward the point, stopping stopDistance short of it; true once
		/// there.
		/// </summary>
		private bool MoveTo(Vector2D target, Fixed32 speed, Fixed32 dt, Fixed32 stopDistance)
		{
			StateInfo s = CurrentState;
			Vector2D delta = target - s.FrontPosition;
			Fixed32 distance = delta.Magnitude;
			// Distance 10, stop 2, speed 3 and dt 1 move 3. Later, at a distance of 3, the step is
			// cut to 1 and the unit has arrived.
			if (distance <= stopDistance) return true;
			Fixed32 step = speed * dt;
			bool arrived = step >= distance - stopDistance;
			if (arrived) step = distance - stopDistance;
			Vector2D move = delta * step / distance;
			s.FrontPosition += move;
			// Only the forward part of the movement counts, signed by ForwardX; sideways and
			// backward movement do not add to the advance.
			if (!s.InSlotChange) s.MarchedDistance += Army.ForwardX * move.x;
			return arrived;
		}

		/// <summary>
		/// Fighting soldiers stand in formation behind the front centre; fleeing ones run back
		/// until they leave the battlefield.
		/// </summary>
		private void PlaceSoldiers(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			Fixed32 halfLength = (Fixed32)Global.BattlefieldLength / Fixed32.Two;
			bool first = true, firstAlive = true;
			foreach (SoldierModel soldier in Soldiers)
			{
				SoldierModel.StateInfo ss = soldier.CurrentState;
				if (soldier.IsFighting)
				{
					// The x offset is multiplied by ForwardX, which mirrors the left-army
					// formation for the right army.
					ss.Position = s.FrontPosition + new Vector2D(Army.ForwardX * soldier.FormationOffset.x, soldier.FormationOffset.y);
					ss.Rotation = ForwardAngle;
				}
				else if (soldier.IsAlive)
				{
					// Fleeing soldiers run backward at SoldierRunSpeed and are killed once beyond
					// half the battlefield's length from the centre.
					ss.Position -= new Vector2D(Army.ForwardX * Global.SoldierRunSpeed * dt, Fixed32.Zero);
					ss.Rotation = ForwardAngle + 180;
					if (Fixed32.Abs(ss.Position.x) > halfLength) soldier.Kill();
				}
				// The full box includes dead soldiers at their last positions.
				Encapsulate(ref s.BoundingBoxMin, ref s.BoundingBoxMax, ss.Position, first);
				first = false;
				if (soldier.IsFighting)
				{
					Encapsulate(ref s.AliveBoundingBoxMin, ref s.AliveBoundingBoxMax, ss.Position, firstAlive);
					firstAlive = false;
				}
			}
		}

		private static void Encapsulate(ref Vector2D min, ref Vector2D max, Vector2D p, bool reset)
		{
			if (reset) { min = p; max = p; return; }
			min = new Vector2D(Fixed32.Min(min.x, p.x), Fixed32.Min(min.y, p.y));
			max = new Vector2D(Fixed32.Max(max.x, p.x), Fixed32.Max(max.y, p.y));
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Only enabled units in Idle, Wait or March may change slots or be swapped with.
		/// </summary>
		private bool IsFreeToMove { get { StateType state = CurrentState.State; return CurrentState.Enabled && (state == StateType.Idle || state == StateType.Wait || state == StateType.March); } }

		private Fixed32 FightDistance { get { return IsCavalry ? Global.CavalryMeleeFightDistance : Global.SoldierMeleeFightDistance; } }

		/// <summary>
		/// Needs Enemy to be set; callers reach it only after choosing a target or while charging.
		/// </summary>
		private Fixed32 DistanceToEnemy { get { return (CurrentState.Enemy.CurrentState.FrontPosition - CurrentState.FrontPosition).Magnitude; } }

		private Fixed32 RangeSquared
		{
			get
			{
				// Units without a range attack get a range of zero.
				if (!HasRangeAttack) return Fixed32.Zero;
				Fixed32 range = Army.Battlefield.Simulation.RangeSettings.GetWeaponRange(RangeWeapon);
				return range * range;
			}
		}

		/// <summary>
		/// A random value from 0 to 1 in thousandths.
		/// </summary>
		private Fixed32 RandomFraction()
		{
			return (Fixed32)Random.Next(1001) / Fixed32.OneThousand;
		}

		private ProjectileType ProjectileFor(RangeWeaponType weapon)
		{
			switch (weapon)
			{
			case RangeWeaponType.Javelin: return ProjectileType.Javelin;
			case RangeWeaponType.Crossbow: return ProjectileType.CrossbowBolt;
			}
			// Every other range weapon (the bows) shoots arrows, which are flaming with the
			// FlamingArrows consumable.
			return Army.Consumable == ConsumableType.FlamingArrows ? ProjectileType.FlamingArrow : ProjectileType.Arrow;
		}

		/// <summary>
		/// Attack, defend, melee locomotion and locomotion groups (0 to 3) of the unit's weapon.
		/// </summary>
		private BattleAnimGroupType GetWeaponGroup(int kind)
		{
			// kind indexes the four groups in the order attack, defend, melee locomotion,
			// locomotion; cavalry picks heavy or light from MeleeType.
			if (IsCavalry)
			{
				bool heavy = MeleeType == MeleeType.HeavyMelee;
				BattleAnimGroupType[] cavalry = heavy
					? new[] { BattleAnimGroupType.CavalryHeavyAttack, BattleAnimGroupType.CavalryHeavyDefend, BattleAnimGroupType.CavalryHeavyMeleeLocomo, BattleAnimGroupType.CavalryLocomo }
					: new[] { BattleAnimGroupType.CavalryLightAttack, BattleAnimGroupType.CavalryLightDefend, BattleAnimGroupType.CavalryLightMeleeLocomo, BattleAnimGroupType.CavalryLocomo };
				return cavalry[kind];
			}
			switch (ContactWeapon)
			{
			case ContactWeaponType.Axe: return new[] { BattleAnimGroupType.AxeAttack, BattleAnimGroupType.AxeDefend, BattleAnimGroupType.SwordMeleeLocomo, BattleAnimGroupType.SwordLocomo }[kind];
			case ContactWeaponType.GreatAxe: return new[] { BattleAnimGroupType.AxedoubleAttack, BattleAnimGroupType.AxedoubleDefend, BattleAnimGroupType.AxedoubleMeleeLocomo, BattleAnimGroupType.AxedoubleLocomo }[kind];
			case ContactWeaponType.LongSword: return new[] { BattleAnimGroupType.LongswordAttack, BattleAnimGroupType.LongswordDefend, BattleAnimGroupType.LongswordMeleeLocomo, BattleAnimGroupType.LongswordLocomo }[kind];
			case ContactWeaponType.Spear: return new[] { BattleAnimGroupType.SpearAttack, BattleAnimGroupType.SpearDefend, BattleAnimGroupType.SpearMeleeLocomo, BattleAnimGroupType.SpearLocomo }[kind];
			case ContactWeaponType.GreatSword: return new[] { BattleAnimGroupType.SworddoubleAttack, BattleAnimGroupType.SworddoubleDefend, BattleAnimGroupType.SworddoubleMeleeLocomo, BattleAnimGroupType.SworddoubleLocomo }[kind];
			}
			// Sword groups cover any contact weapon not listed above.
			return new[] { BattleAnimGroupType.SwordAttack, BattleAnimGroupType.SwordDefend, BattleAnimGroupType.SwordMeleeLocomo, BattleAnimGroupType.SwordLocomo }[kind];
		}

		#endregion
	}
}
