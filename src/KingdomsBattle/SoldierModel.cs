namespace KingdomsBattle
{
	/// <summary>
	/// One figurine of a unit. A killed soldier is no longer alive; a fleeing one is still alive
	/// but out of the fight and runs off the battlefield.
	/// </summary>
	public class SoldierModel
	{
		public class StateInfo
		{
			public Vector2D Position;
			/// <summary>
			/// Facing in whole degrees, counter-clockwise from +x (the convention of Vector2D.GetAngle).
			/// </summary>
			public int Rotation;
			public bool IsAlive = true;
			public bool IsFleeing;

			public StateInfo Clone() { return (StateInfo)MemberwiseClone(); }
		}

		public SoldierModel(int id, UnitModel unit, Vector2D formationOffset)
		{
			ID = id;
			Unit = unit;
			FormationOffset = formationOffset;
			CurrentState = new StateInfo();
		}

		public int ID { get; private set; }
		public UnitModel Unit { get; private set; }
		/// <summary>
		/// Place in the unit's formation, relative to the unit's front centre, for a left army.
		/// </summary>
		public Vector2D FormationOffset { get; private set; }
		public StateInfo CurrentState { get; set; }

		public Vector2D Position { get { return CurrentState.Position; } }
		public bool IsAlive { get { return CurrentState.IsAlive; } }
		public bool IsFleeing { get { return CurrentState.IsFleeing; } }
		/// <summary>
		/// Alive and not fleeing.
		/// </summary>
		public bool IsFighting { get { return CurrentState.IsAlive && !CurrentState.IsFleeing; } }

		public void Kill()
		{
			CurrentState.IsAlive = false;
		}
	}
}
