namespace KingdomsBattle
{
	/// <summary>
	/// An arrow, bolt, javelin or artillery shot in flight. A shot at a soldier kills it on arrival
	/// unless it was rolled a miss at launch; an artillery shot kills every enemy soldier within
	/// its damage radius of the target position.
	/// </summary>
	public class ProjectileModel
	{
		public class StateInfo
		{
			public ProjectileType Type;
			public SideType Side;
			public Vector2D FromPosition;
			public Vector2D ToPosition;
			public SoldierModel ToSoldier;
			public Fixed32 FlightTime;
			public Fixed32 TimeLeft;
			public bool Miss;
			public bool ScoutBonus;
			public int ArtilleryID;
			public Fixed32 DamageRadius;

			public StateInfo Clone() { return (StateInfo)MemberwiseClone(); }
		}

		public ProjectileModel(int id, BattlefieldModel battlefield, StateInfo state)
		{
			ID = id;
			Battlefield = battlefield;
			CurrentState = state;
		}

		public int ID { get; private set; }
		public BattlefieldModel Battlefield { get; private set; }
		public StateInfo CurrentState { get; private set; }

		/// <summary>
		/// True once the projectile has landed (and done its damage).
		/// </summary>
		public bool Update(Fixed32 dt)
		{
			StateInfo s = CurrentState;
			s.TimeLeft -= dt;
			if (s.TimeLeft > Fixed32.Zero) return false;
			if (s.ArtilleryID >= 0)
			{
				ArmyModel enemy = s.Side == SideType.Left ? Battlefield.RightArmy : Battlefield.LeftArmy;
				Fixed32 radiusSquared = s.DamageRadius * s.DamageRadius;
				foreach (UnitModel unit in enemy.Units)
					foreach (SoldierModel soldier in unit.Soldiers)
						if (soldier.IsFighting && (soldier.CurrentState.Position - s.ToPosition).MagnitudeSquared <= radiusSquared)
							soldier.Kill();
			}
			else if (!s.Miss && s.ToSoldier != null && s.ToSoldier.IsAlive)
			{
				s.ToSoldier.Kill();
			}
			return true;
		}
	}
}
