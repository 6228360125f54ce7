using System.Collections.Generic;

namespace KingdomsBattle
{
	/// <summary>
	/// The two armies and the projectiles in flight. The armies stand idle for the wait time, then
	/// every step moves the left army, the right army and the projectiles, in that order, so that
	/// the same orders and seed give the same battle everywhere.
	/// </summary>
	public class BattlefieldModel
	{
		/// <summary>
		/// A snapshot of every changing value, to rewind the battle.
		/// </summary>
		public class TimelineInfo
		{
			public Fixed32 WaitTimeLeft;
			public int NextProjectileID;
			public List<object> ArmyStates = new List<object>();
			public List<KeyValuePair<int, ProjectileModel.StateInfo>> Projectiles = new List<KeyValuePair<int, ProjectileModel.StateInfo>>();
		}

		private readonly List<ProjectileModel> m_projectiles = new List<ProjectileModel>();
		private Fixed32 m_waitTimeLeft;
		private int m_nextProjectileID;

		public BattlefieldModel(BattleSimulation simulation, MilitaryConfig leftConfig, MilitaryConfig rightConfig, int idleTime, bool isPVP)
		{
			Simulation = simulation;
			IsPVP = isPVP;
			m_waitTimeLeft = idleTime;
			LeftArmy = new ArmyModel(this, SideType.Left, leftConfig);
			RightArmy = new ArmyModel(this, SideType.Right, rightConfig);
			LeftArmy.EnemyArmy = RightArmy;
			RightArmy.EnemyArmy = LeftArmy;
		}

		public BattleSimulation Simulation { get; private set; }
		public ArmyModel LeftArmy { get; private set; }
		public ArmyModel RightArmy { get; private set; }
		public bool IsPVP { get; private set; }
		/// <summary>
		/// True while the armies still stand idle before the battle.
		/// </summary>
		public bool IsWaiting { get { return m_waitTimeLeft > Fixed32.Zero; } }
		public IEnumerable<ProjectileModel> Projectiles { get { return m_projectiles; } }

		/// <summary>
		/// Sets how long the armies keep standing idle from now.
		/// </summary>
		public void SetArmyWaitTime(Fixed32 time)
		{
			m_waitTimeLeft = time;
		}

		public void Update(Fixed32 dt, int timestepIndex)
		{
			bool waiting = IsWaiting;
			if (waiting) m_waitTimeLeft -= dt;
			LeftArmy.Update(dt, waiting);
			RightArmy.Update(dt, waiting);
			for (int i = 0; i < m_projectiles.Count; i++)
			{
				ProjectileModel projectile = m_projectiles[i];
				if (!projectile.Update(dt)) continue;
				m_projectiles.RemoveAt(i--);
				ArtilleryModel artillery = GetArtillery(projectile.CurrentState.ArtilleryID);
				if (artillery != null) artillery.CurrentState.ActiveProjectileIDs.Remove(projectile.ID);
			}
			LeftArmy.CheckFinished();
			RightArmy.CheckFinished();
		}

		public int AddProjectile(ProjectileModel.StateInfo state)
		{
			int id = m_nextProjectileID++;
			m_projectiles.Add(new ProjectileModel(id, this, state));
			return id;
		}

		public UnitModel GetUnit(int uniqueID)
		{
			return LeftArmy.GetUnit(uniqueID) ?? RightArmy.GetUnit(uniqueID);
		}

		public ArtilleryModel GetArtillery(int id)
		{
			return LeftArmy.GetArtillery(id) ?? RightArmy.GetArtillery(id);
		}

		/// <summary>
		/// A projectile still in flight, or null.
		/// </summary>
		public ProjectileModel GetProjectile(int id)
		{
			foreach (ProjectileModel projectile in m_projectiles)
				if (projectile.ID == id) return projectile;
			return null;
		}

		public TimelineInfo GetTimelineInfo()
		{
			var info = new TimelineInfo { WaitTimeLeft = m_waitTimeLeft, NextProjectileID = m_nextProjectileID };
			LeftArmy.SaveState(info.ArmyStates);
			RightArmy.SaveState(info.ArmyStates);
			foreach (ProjectileModel projectile in m_projectiles)
				info.Projectiles.Add(new KeyValuePair<int, ProjectileModel.StateInfo>(projectile.ID, projectile.CurrentState.Clone()));
			return info;
		}

		public void SetTimelineInfo(TimelineInfo info)
		{
			m_waitTimeLeft = info.WaitTimeLeft;
			m_nextProjectileID = info.NextProjectileID;
			int i = 0;
			LeftArmy.LoadState(info.ArmyStates, ref i);
			RightArmy.LoadState(info.ArmyStates, ref i);
			m_projectiles.Clear();
			foreach (KeyValuePair<int, ProjectileModel.StateInfo> projectile in info.Projectiles)
				m_projectiles.Add(new ProjectileModel(projectile.Key, this, projectile.Value.Clone()));
		}
	}
}
