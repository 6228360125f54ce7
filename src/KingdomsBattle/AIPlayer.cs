namespace KingdomsBattle
{
	/// <summary>
	/// The computer's side. At every think interval it gives its ranged units their nearest
	/// target, boosts charges in their perfect window, fires ready artillery at the nearest enemy
	/// and uses ready powers, each with the chance of the AI settings. It draws from the battle's
	/// random sequence, so it plays the same on every client.
	/// </summary>
	public class AIPlayer
	{
		private readonly ArmyModel m_army;
		private readonly BattleSimulation m_simulation;
		private Fixed32 m_timeToThink;

		private AIPlayer(ArmyModel army, BattleSimulation simulation)
		{
			m_army = army;
			m_simulation = simulation;
			m_timeToThink = simulation.AISettings.ThinkInterval;
		}

		public static AIPlayer CreateAIPlayer(ArmyModel army, BattleSimulation simulation)
		{
			return new AIPlayer(army, simulation);
		}

		public SideType Side { get { return m_army.Side; } }

		public void TimestepUpdate(Fixed32 timestep)
		{
			m_timeToThink -= timestep;
			if (m_timeToThink > Fixed32.Zero || m_army.Finished || m_army.EnemyArmy.Finished || m_army.Battlefield.IsWaiting) return;
			m_timeToThink += m_simulation.AISettings.ThinkInterval;
			BattleSimulationAISetup settings = m_simulation.AISettings;
			RandomSequence random = m_simulation.Random;
			ArmyModel enemy = m_army.EnemyArmy;

			foreach (UnitModel unit in m_army.AliveUnits)
			{
				if (unit.CanRangeAttackNow && !unit.CanRangeTarget(unit.CurrentState.RangeEnemy))
				{
					UnitModel target = enemy.GetNearestUnit(unit.AliveCentrePosition);
					if (unit.CanRangeTarget(target)) unit.SetRangeAttackEnemy(target);
				}
				if (unit.CanChargeBoost && random.Next(100) < settings.ChargeBoostChancePercent)
					unit.StartChargeBoost();
			}

			foreach (ArtilleryModel artillery in m_army.Artilleries)
			{
				if (!artillery.CanFireNow || random.Next(100) >= settings.ArtilleryFireChancePercent) continue;
				UnitModel target = enemy.GetNearestUnit(artillery.Position);
				if (target != null) artillery.TryFire(target.AliveCentrePosition);
			}

			foreach (Power power in m_army.Powers)
			{
				if (!power.IsReady || random.Next(100) >= settings.PowerUseChancePercent) continue;
				UnitModel target = null;
				if (power.TargetsOwnUnit) target = RandomUnit(m_army, random);
				else if (power.TargetsEnemy) target = RandomUnit(enemy, random);
				if (target != null || !(power.TargetsOwnUnit || power.TargetsEnemy)) m_army.TryApplyPower(power.Type, target);
			}
		}

		private static UnitModel RandomUnit(ArmyModel army, RandomSequence random)
		{
			var alive = army.AliveUnits;
			return alive.Count == 0 ? null : alive[random.Next(alive.Count)];
		}
	}
}
