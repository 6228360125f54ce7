using System.Collections.Generic;

namespace KingdomsBattle
{
	/// <summary>
	/// A ballista, mangonel or trebuchet, worked by the soldiers of its crew unit. It fires at a
	/// position when ordered and reloaded; the shot kills within its damage radius, wider when it
	/// lands near the target of the army's scout power.
	/// </summary>
	public class ArtilleryModel
	{
		public class StateInfo
		{
			public List<int> ActiveProjectileIDs = new List<int>();
			public Vector2D TargetPosition;
			public Fixed32 ReloadTimeLeft;

			public StateInfo Clone()
			{
				StateInfo copy = (StateInfo)MemberwiseClone();
				copy.ActiveProjectileIDs = new List<int>(ActiveProjectileIDs);
				return copy;
			}
		}

		public ArtilleryModel(ArmyModel army, UnitModel crew)
		{
			Army = army;
			Unit = crew;
			CurrentState = new StateInfo();
		}

		public ArmyModel Army { get; private set; }
		/// <summary>
		/// The crew; the artillery shares its unique ID.
		/// </summary>
		public UnitModel Unit { get; private set; }
		public StateInfo CurrentState { get; set; }
		public int ID { get { return Unit.UniqueID; } }
		public UnitType Type { get { return Unit.Type; } }
		public SideType Side { get { return Army.Side; } }
		public Vector2D Position { get { return Unit.CurrentState.FrontPosition; } }

		public bool CanFireNow { get { return Unit.IsAlive && CurrentState.ReloadTimeLeft <= Fixed32.Zero && !Army.Finished && !Army.EnemyArmy.Finished && !Army.Battlefield.IsWaiting; } }

		public ProjectileType ProjectileType
		{
			get
			{
				switch (Type)
				{
				case UnitType.Ballista: return ProjectileType.BallistaBolt;
				case UnitType.Mangonel: return ProjectileType.MangonelJar;
				}
				return ProjectileType.TrebuchetRock;
			}
		}

		/// <summary>
		/// The kill radius in meters; the scout bonus widens it by the scout power's percent.
		/// </summary>
		public Fixed32 DamageRadius(bool scoutBonus)
		{
			BattleSimulation simulation = Army.Battlefield.Simulation;
			Fixed32 radius = Type == UnitType.Ballista ? simulation.RangeSettings.BallistaArrowKillRadius : (Fixed32)Unit.Setup.DamageRadiusCm / Fixed32.OneHundred;
			Power scout = Army.GetPower(PowerType.Scout);
			return scoutBonus && scout != null ? radius * (100 + scout.Value) / 100 : radius;
		}

		public bool TryFire(Vector2D target)
		{
			if (!CanFireNow) return false;
			BattleSimulation simulation = Army.Battlefield.Simulation;
			bool scoutBonus = Army.ScoutPowerActive
				&& (Army.CurrentState.ScoutPowerTargetUnit.AliveCentrePosition - target).MagnitudeSquared <= simulation.RangeSettings.ScoutRadius * simulation.RangeSettings.ScoutRadius;
			Fixed32 flight = (target - Position).Magnitude / simulation.RangeSettings.GetProjectileSpeed(ProjectileType);
			CurrentState.TargetPosition = target;
			CurrentState.ReloadTimeLeft = (Fixed32)Unit.Setup.ReloadTimeMsec / Fixed32.OneThousand;
			int id = Army.Battlefield.AddProjectile(new ProjectileModel.StateInfo
			{
				Type = ProjectileType, Side = Side, FromPosition = Position, ToPosition = target, FlightTime = flight, TimeLeft = flight,
				ScoutBonus = scoutBonus, ArtilleryID = ID, DamageRadius = DamageRadius(scoutBonus)
			});
			CurrentState.ActiveProjectileIDs.Add(id);
			Army.StartUnitAction(UnitActionType.Fire);
			return true;
		}

		public void Update(Fixed32 dt)
		{
			if (CurrentState.ReloadTimeLeft > Fixed32.Zero) CurrentState.ReloadTimeLeft -= dt;
		}
	}
}
