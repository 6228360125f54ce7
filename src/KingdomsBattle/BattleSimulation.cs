/*
 * Runs the battle in fixed timesteps: each step runs the AI players when enabled, then the
 * battlefield, and then advances the step index. Real-time Update derives the target step from the
 * wall-clock time since m_startTime, which pausing and resuming shift so paused time is not
 * counted. Orders pass through BattleOrderProcessor. Saved snapshots of step, random sequence
 * position and battlefield let ProcessPastOrder rewind to before a late order, replay to its time
 * stamp, apply it, and replay forward to the step it had reached.
 */
using System;
using System.Collections.Generic;
using KingdomsBattle;

namespace KingdomsBattle
{
	public class BattleSimulation
	{
		/// <summary>
		/// Because this is a struct, each snapshot copies it, and later step increments leave saved
		/// states untouched.
		/// </summary>
		private struct SimulationState
		{
			public int TimestepIndex;
			public bool EnableAIPlayers;
		}
		
		private class TimelineInfo
		{
			public SimulationState SimulationState;
			public int RandomNextIndex;
			public BattlefieldModel.TimelineInfo BattlefieldInfo;
		};
		
		public delegate void TimestepCallback();
		
		private readonly MilitaryConfig m_leftMilitaryConfig;
		private readonly MilitaryConfig m_rightMilitaryConfig;
		private readonly BattleOrderProcessor m_orderProcessor;
		
		private DateTime m_startTime;
		private DateTime m_pauseStartTime;
		private bool m_paused;
		private SimulationState m_currentState = new SimulationState() { TimestepIndex = 0, EnableAIPlayers = true};
		
		private readonly Dictionary<UnitType, BattleAnimGroup> m_soldierAnimations = new Dictionary<UnitType, BattleAnimGroup>();
		/// <summary>
		/// Snapshots are kept newest on top, and ProcessPastOrder pops back through them.
		/// </summary>
		private readonly Stack<TimelineInfo> m_savedStates = new Stack<TimelineInfo>();
		private readonly List<AIPlayer> m_aiPlayers = new List<AIPlayer>();
		
		public int TimestepIndex { get {return m_currentState.TimestepIndex;} }
		public bool EnableAIPlayers { set {m_currentState.EnableAIPlayers = value;} }
		
		public BattleSimulationGlobalSetup GlobalSettings { get;  private set; }
		public BattleSimulationAISetup AISettings { get;  private set; }
		public BattleSimulationChargeSetup ChargeSettings { get;  private set; }
		public BattleSimulationRangeSetup RangeSettings { get;  private set; }
		public BattleAnimSetup AnimationSettings { get;  private set; }
		public BattleSystemSetup BattleSystemSettings { get;  private set; }
		
		public BattlefieldModel Battlefield { get; private set; }
		
		public int RandomSeed { get; private set; }
		public RandomSequence Random { get; private set; }
		
		public BattleTriggerSender MetricsTriggerSender { get; private set; }
		
		public bool IsTutorial { get; private set; }
		public string UniqueId { get; private set; }
		
		public BattleSimulation(bool debug, int randomSeed,
		                          BattleSimulationGlobalSetup globalSettings,
		                          BattleSimulationChargeSetup chargeSettings,
		                          BattleSimulationRangeSetup rangeSettings,
		                          BattleSimulationAISetup aiSettings,
		                          BattleSystemSetup battleSystemSettings,
		                          BattleAnimSetup animationSettings,
		                          string leftMilitaryConfigSerialized,
		                          string rightMilitaryConfigSerialized,
		                          BattleTriggerSender battleTriggerSender,
		                          bool isTutorial,
		                          int playerID,
		                          string playerName,
		                          bool isPVP = false)
		{
			UniqueId = CreateUniqueId(playerID);
			
			// Creates all the static rotational vectors.
			// May take seconds, but better to take seconds in init time rather than stutter for like 0.5s for a few frames during battles
			Vector2D.CreateRotations();
			
			Random = new RandomSequence(randomSeed);
			
			int armyIdleTime = globalSettings.ArmyIdleTime;

			IsTutorial = isTutorial;
			MetricsTriggerSender = battleTriggerSender;
			
			// The simulation starts paused, so real-time Update runs nothing until Paused is set
			// false.
			Paused = true;
			
			// Assign arguments to local variables
			RandomSeed = randomSeed;
			GlobalSettings = globalSettings;
			ChargeSettings = chargeSettings;
			RangeSettings = rangeSettings;
			AISettings = aiSettings;
			BattleSystemSettings = battleSystemSettings;
			AnimationSettings = animationSettings;
			
			m_leftMilitaryConfig = MilitaryConfig.Deserialize(leftMilitaryConfigSerialized);
			m_rightMilitaryConfig = MilitaryConfig.Deserialize(rightMilitaryConfigSerialized);
			
			// Instantiate the battlefield with the two armies
			Battlefield = new BattlefieldModel(this,
			                                   m_leftMilitaryConfig,
			                                   m_rightMilitaryConfig,
			                                   armyIdleTime,
			                                   isPVP);

			// instatiate processor that can execute all possible battle orders
			m_orderProcessor = new BattleOrderProcessor(Battlefield, isTutorial);

			// Outside PvP, the right side is AI-controlled.
			if (!isPVP)
				CreateAIPlayer(SideType.Right);
						
			m_startTime = DateTime.Now;
		}

		public void Destroy()
		{
		}

		public MilitaryConfig GetMilitaryConfig(bool leftSide)
		{
			return leftSide ? m_leftMilitaryConfig : m_rightMilitaryConfig;
		}

		public void CreateAIPlayer(SideType side)
		{
			AIPlayer player = AIPlayer.CreateAIPlayer(side == SideType.Left ? Battlefield.LeftArmy : Battlefield.RightArmy, this);
			m_aiPlayers.Add(player);
		}

		public void DestroyAllAIPlayers()
		{
			m_aiPlayers.Clear();
		}

		public bool Paused {
			get {
				return m_paused;
			}
			set {
				if (m_paused != value)
				{
					// Resuming after steps have run resets the start so elapsed wall time equals
					// simulated time: at step 40 with a 0.05 s timestep the start becomes now
					// minus 2 s, and the next Update targets step 40. Resuming at step 0 shifts
					// the start by the pause length instead.
					if (value) m_pauseStartTime = DateTime.Now;
					else if (m_currentState.TimestepIndex != 0) m_startTime = DateTime.Now - new TimeSpan((long)((m_currentState.TimestepIndex) * GlobalSettings.TimestepAsDouble * TimeSpan.TicksPerSecond));
					else m_startTime += (DateTime.Now - m_pauseStartTime);
					m_paused = value;
				}
			}
		}

		public bool IsSideAIControlled(SideType side)
		{
			foreach(AIPlayer cur in m_aiPlayers)
				if (cur.Side == side) return true;
			return false;
		}

		public void Update(int tostartOfTimeStep, TimestepCallback callback = null)
		{
			// Runs whole steps from the current index up to, but not including, the target; a
			// target at or behind the current step does nothing.
			for (int i = m_currentState.TimestepIndex; i < tostartOfTimeStep; i++)
			{
				TimestepUpdateOne(callback);
			}
		}

		public void Update(TimestepCallback callback = null, bool strictRealtime = false)
		{
			if (Paused)
				return;
			
			TimeSpan timeSinceBattleStart = DateTime.Now - m_startTime;
			double secondsSinceBattleStart = timeSinceBattleStart.Ticks / ((double)TimeSpan.TicksPerSecond);
			// Counts the steps owed so far, rounded up: 1.23 s at 0.05 s per step gives ceil(24.6)
			// = 25.
			int targetTimeStep = (int)Math.Ceiling(secondsSinceBattleStart / GlobalSettings.TimestepAsDouble);
			if (!strictRealtime)
			{
				double elapsedSimulationTime = (targetTimeStep - m_currentState.TimestepIndex) * GlobalSettings.TimestepAsDouble;
				// When more than one simulated second behind, the backlog is dropped instead of
				// caught up: the start moves forward and no steps run this call. For example, step
				// 100 against target 130 at 0.05 s is 1.5 s behind. With strictRealtime, every
				// missing step runs.
				if (elapsedSimulationTime > 1.0)
				{
					long newStartTimeOffset = (long)(elapsedSimulationTime * TimeSpan.TicksPerSecond);
					m_startTime += new TimeSpan(newStartTimeOffset);
					targetTimeStep = m_currentState.TimestepIndex;
				}
			}
			Update(targetTimeStep, callback);
		}

		public delegate void ExecuteOrderCallback(string orderDescription, bool leftSide);
		public event ExecuteOrderCallback ExecuteOrderEvent;

		public void ExecuteOrder(string orderDescription, bool leftSide, bool clearAndSaveState = false)
		{	
			// Listeners see the raw order text before it is applied.
			if (ExecuteOrderEvent != null)
				ExecuteOrderEvent(orderDescription,leftSide);
			m_orderProcessor.ExecuteOrder(orderDescription, leftSide);
			if (clearAndSaveState)
			{
				// Afterwards the stack holds only the state right after this order, which later
				// past orders rewind to.
				m_savedStates.Clear();
				SaveState();
			}
		}

		public void SaveState()
		{
			m_savedStates.Push(GetTimelineInfo());
		}

		public void ProcessPastOrder(BattleOrder order)
		{
			TimelineInfo befInfo;
			do
			{
				// Discards snapshots newer than the order. Pop throws once the stack is empty, so
				// a snapshot at or before the stamp must exist. Example: at step 120 with
				// snapshots at 50 and 100, an order at 80 restores 50, runs to 80, applies the
				// order and runs back to 120.
				befInfo = m_savedStates.Pop();
			} while (befInfo.SimulationState.TimestepIndex > order.TimeStamp);

			int originalStep = m_currentState.TimestepIndex;

			SetState(befInfo);
			Update(order.TimeStamp, null);
			ExecuteOrder(order.Description, order.LeftSide, true);
			Update(originalStep, null);
		}

		public BattleAnimGroup GetSoldierAnimations(UnitModel unitModel)
		{
			// Animations are cached per unit type, so the first unit of a type decides the groups
			// used for every unit of that type.
			if (!m_soldierAnimations.ContainsKey(unitModel.Type))
			{
				BattleAnimGroup temp = CreateFullAnimationGroup(
					AnimationSettings.GetGroup(unitModel.AttackGroupType),
					AnimationSettings.GetGroup(unitModel.DefendGroupType),
					AnimationSettings.GetGroup(unitModel.LocomoGroupType),
					AnimationSettings.GetGroup(unitModel.MeleeLocomoGroupType),
					AnimationSettings.GetGroup(unitModel.RangedGroupType),
					AnimationSettings.GetGroup(unitModel.FleeGroupType)
				);
				m_soldierAnimations.Add(unitModel.Type, temp);
			}
			return m_soldierAnimations[unitModel.Type];
		}

		public override string ToString()
		{
			return m_currentState.TimestepIndex + " "+ m_currentState.EnableAIPlayers;
		}

		private string CreateUniqueId(int playerID)
		{
			// Combines the system tick count with the player ID, separated by an underscore.
			return Environment.TickCount + "_" + playerID;
		}
		
		private TimelineInfo GetTimelineInfo()
		{
			return new TimelineInfo
			{
				SimulationState = m_currentState,
				RandomNextIndex = Random.NextIndex,
				BattlefieldInfo = Battlefield.GetTimelineInfo()
			};
		}

		private void SetState(TimelineInfo timelineInfo)
		{
			m_currentState = timelineInfo.SimulationState;
			Random.NextIndex = timelineInfo.RandomNextIndex;
			Battlefield.SetTimelineInfo(timelineInfo.BattlefieldInfo);
		}
		
		private void TimestepUpdateOne(TimestepCallback callback = null)
		{
			// Within a step the order is callback, AI players, then battlefield. The index rises
			// afterwards, so Battlefield.Update sees the index of the step being run.
			if (callback != null) callback();

			Fixed32 timestep = GlobalSettings.TimestepAsFixed32;
			
			if (m_currentState.EnableAIPlayers)
			{
				foreach (AIPlayer cur in m_aiPlayers)
				{
					cur.TimestepUpdate(timestep);
				}
			}
			
			Battlefield.Update(timestep, m_currentState.TimestepIndex);
			
			m_currentState.TimestepIndex++;
		}
		private AIPlayer GetAIPlayer(SideType side)
		{
			foreach (AIPlayer cur in m_aiPlayers)
			{
				if (cur.Side == side)
					return cur;
			}
			return null;
		}

		/// <summary>
		/// Creates an object that is effectively a concatenated version of the passed in groups.
		/// </summary>
		/// <returns>The full animation group.</returns>
		/// <param name="sourceGroups">Source groups.</param>
		private static BattleAnimGroup CreateFullAnimationGroup(params BattleAnimGroup[] sourceGroups)
		{
			BattleAnimGroup temp = new BattleAnimGroup();

			// Later groups override earlier ones per category, and null groups or categories are
			// skipped, so the flee group wins any category it shares with the attack group.
			foreach (BattleAnimGroup group in sourceGroups)
			{
				if (group == null)
					continue;

				for(int i = 0; i < (int) BattleAnimCategoryType.Count; i++)
				{
					if (group.Categories[i] != null)
						temp.Categories[i] = group.Categories[i];
				}
			}

			return temp;
		}
	}
}
