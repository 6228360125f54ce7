namespace KingdomsBattle
{
	/// <summary>
	/// A battle power of an army, at the rank of its PowerConfig, with its cooldown.
	/// </summary>
	public class Power
	{
		public class StateInfo
		{
			public Fixed32 CooldownLeft;
			public int UsedCount;

			public StateInfo Clone() { return (StateInfo)MemberwiseClone(); }
		}

		public Power(PowerType type, int rank, BattleSystemSetup.PowerSetup setup, int cooldownReductionPercent)
		{
			Type = type;
			Rank = rank;
			int index = System.Math.Max(0, System.Math.Min(rank, setup.Values.Length - 1));
			Value = setup.Values[index];
			Duration = (Fixed32)setup.DurationsMsec[index] / Fixed32.OneThousand;
			Cooldown = (Fixed32)(setup.CooldownsMsec[index] * (100 - cooldownReductionPercent) / 100) / Fixed32.OneThousand;
			CurrentState = new StateInfo();
		}

		public PowerType Type { get; private set; }
		public int Rank { get; private set; }
		/// <summary>
		/// The effect, a percent (a bonus to a stat, a chance, or a share of soldiers).
		/// </summary>
		public int Value { get; private set; }
		public Fixed32 Duration { get; private set; }
		public Fixed32 Cooldown { get; private set; }
		public StateInfo CurrentState { get; set; }

		public bool IsReady { get { return CurrentState.CooldownLeft <= Fixed32.Zero; } }

		/// <summary>
		/// 0 right after use, 1 when ready again.
		/// </summary>
		public Fixed32 RechargeFraction { get { return Cooldown <= Fixed32.Zero ? Fixed32.One : Fixed32.One - CurrentState.CooldownLeft / Cooldown; } }

		/// <summary>
		/// Powers used on a unit of the own army; TargetsEnemy ones on an enemy unit; the others on
		/// the whole army, without a target.
		/// </summary>
		public bool TargetsOwnUnit { get { return Type == PowerType.LastStand || Type == PowerType.Overwhelm || Type == PowerType.Reinforce || Type == PowerType.ShieldWall || Type == PowerType.TakeAim; } }
		public bool TargetsEnemy { get { return Type == PowerType.Scout || Type == PowerType.Swarm; } }
	}
}
