using System.Collections.Generic;
using System.IO;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// The battle itself: the simulation runs in real time, the player's taps on troops and
	/// buttons become orders (through ClientBattle's Issue* methods), and the server's BattleOrder
	/// records are applied (PvP only: in PvE the orders already ran when issued). The phase ends
	/// when an army is finished or the player surrenders (PvE, decided here), or on the server's
	/// StartVictory (PvP); its outcome is then handed to the victory phase.
	/// </summary>
	public class ClientBattleBattlePhase : ClientBattlePhase
	{
		/// <summary>
		/// The ClickableTroopID that lets every troop be clicked (the tutorial narrows it down to
		/// one troop, or to none with -1).
		/// </summary>
		private const int AnyTroopClickable = 9999;

		public delegate void TroopClickedCallback(TroopView troop);
		public delegate void ButtonClickedCallback(int buttonID);

		/// <summary>
		/// Raised after each clicked troop (that could be clicked) has been handled.
		/// </summary>
		public event TroopClickedCallback TroopClickedEvent;
		/// <summary>
		/// Raised after each click on a power, artillery or unit option button, with the button's
		/// id: the power type for powers, PowerType.Swap / PowerType.Taunt and UnitView.Button for
		/// the unit options.
		/// </summary>
		public event ButtonClickedCallback ButtonClickedEvent;

		private readonly OutcomeBattlePanel m_outcomePanel;
		private readonly ServerOrderTimeline m_serverOrders;
		private readonly GameObject m_unitOptions;
		private readonly BattleButton[] m_unitOptionButtons;

		private ClientBattlePhaseInteractionType m_interaction = ClientBattlePhaseInteractionType.None;
		private UnitView m_selectedUnit;
		private PowerType m_selectedPower;
		private ArtilleryView m_selectedArtillery;
		private bool m_ended;
		private bool m_surrenderSent;

		public ClientBattleBattlePhase(ClientBattle clientBattle, BattlePanelManager panelManager, OutcomeBattlePanel outcomePanel, float duration) : base(clientBattle, panelManager, duration)
		{
			m_outcomePanel = outcomePanel;
			ClickableTroopID = AnyTroopClickable;
			WinningClientID = -1;
			SurrenderClientID = -1;

			GameObject buttonsPanel = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ButtonsPanel").gameObject;
			ButtonsPanel = new ButtonsBattlePanel(buttonsPanel, m_clientBattle.ClientArmyView);
			ButtonsPanel.OnButtonClicked += OnButtonsPanelButtonClicked;
			m_panelManager.AddPanel(ButtonsPanel);
			ButtonsPanel.Show();

			// The unit options show while one of the player's units is selected.
			m_unitOptions = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "UnitOptionsPanel").gameObject;
			m_unitOptionButtons = new[]
			{
				InitialiseUnitOption("SwapButton", (int)PowerType.Swap),
				InitialiseUnitOption("ShootButton", (int)UnitView.Button.ShootMode),
				InitialiseUnitOption("TauntButton", (int)PowerType.Taunt),
				InitialiseUnitOption("SkillButton", (int)UnitView.Button.ActiveSkill)
			};
			NGUITools.SetActive(m_unitOptions, false);

			m_clientBattle.ShowSurrenderButton(!m_clientBattle.IsTutorial);

			if (m_clientBattle.IsPvP)
			{
				m_serverOrders = new ServerOrderTimeline(m_clientBattle.Simulation, ClientBattle.BattleSettings.PvpSaveStateTimesteps);
			}
			m_clientBattle.Simulation.Paused = false;
		}

		#region Properties

		public ButtonsBattlePanel ButtonsPanel { get; private set; }

		/// <summary>
		/// The unique id of the one troop that may be clicked, -1 for none, 9999 for all.
		/// </summary>
		public int ClickableTroopID { get; set; }

		public int WinningClientID { get; private set; }
		/// <summary>
		/// -1 when nobody surrendered.
		/// </summary>
		public int SurrenderClientID { get; private set; }
		/// <summary>
		/// The timestep the battle ended at, reported to the server in PvE.
		/// </summary>
		public int PvEVictoryTimestep { get; private set; }
		/// <summary>
		/// True once a PvE battle has ended here, so the victory phase reports it.
		/// </summary>
		public bool SendPvEOutcomeMessage { get; private set; }
		public ArmyExperience Experience { get; private set; }

		#endregion

		public override void Update(float deltaRealtime, float deltaGameTime)
		{
			BattleSimulation simulation = m_clientBattle.Simulation;
			bool timeLineJumpOccurred = false;
			if (m_serverOrders != null)
			{
				timeLineJumpOccurred = m_serverOrders.ApplyReceivedOrders();
				simulation.Update(m_serverOrders.OnTimestep, false);
			}
			else
			{
				simulation.Update(null, false);
			}

			m_clientBattle.BattlefieldView.FramestepUpdate(timeLineJumpOccurred, m_clientBattle.CameraManager.Zoom);
			UpdateRechargeProgress();
			if (m_selectedUnit != null && !m_selectedUnit.IsAlive)
			{
				ClearSelection();
			}

			// In PvE this client decides the outcome; in PvP the server's StartVictory does.
			if (!m_ended && !m_clientBattle.IsPvP)
			{
				ArmyModel clientArmy = m_clientBattle.ClientArmyModel;
				if (clientArmy.IsFinished || clientArmy.EnemyArmy.IsFinished)
				{
					EndPvEBattle(!clientArmy.IsFinished, false);
				}
			}

			base.Update(deltaRealtime, deltaGameTime);
		}

		public override void Destroy()
		{
			ClearSelection();
			ButtonsPanel.OnButtonClicked -= OnButtonsPanelButtonClicked;
			ButtonsPanel.Hide();
		}

		public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
		{
			switch (messageType)
			{
				case BattleServerMessageType.BattleOrder:
					BattleOrder order = ServerOrderTimeline.ReadOrder(reader);
					// PvE orders ran on this client when they were issued.
					if (m_serverOrders != null)
					{
						m_serverOrders.Receive(order);
					}
					break;
				case BattleServerMessageType.StartVictory:
					WinningClientID = int.Parse(string.Empty + reader.ReadLine());
					SurrenderClientID = int.Parse(string.Empty + reader.ReadLine());
					Experience = ArmyExperience.Deserialize(reader.ReadLine());
					PvEVictoryTimestep = m_clientBattle.Simulation.TimestepIndex;
					SendPvEOutcomeMessage = false;
					ShowOutcome(WinningClientID == m_clientBattle.LocalClientID);
					OnPhaseDurationEnded();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// A PvE battle is lost at once; in PvP the server is told and answers with StartVictory.
		/// </summary>
		public override void TrySurrender()
		{
			if (m_ended)
			{
				return;
			}
			if (m_clientBattle.IsPvP)
			{
				if (!m_surrenderSent)
				{
					m_clientBattle.SendClientMessageASAP(BattleClientMessageType.Surrender.ToString());
					m_surrenderSent = true;
				}
			}
			else
			{
				EndPvEBattle(false, true);
			}
		}

		#region Input

		/// <summary>
		/// A tap picks the player's unit, an enemy unit or an artillery under it (within the unit
		/// selection margin), else the ground.
		/// </summary>
		public override void OnFingerUp(Vector2 v)
		{
			if (m_ended)
			{
				return;
			}

			Vector3 point;
			if (!GetGroundPoint(v, out point))
			{
				return;
			}
			float padding = ClientBattle.BattleSettings.UnitSelectionBoundingBoxGrow;
			TroopView troop = m_clientBattle.ClientArmyView.GetBestAliveContainingUnit(point, padding);
			if (troop == null)
			{
				troop = m_clientBattle.EnemyArmyView.GetBestAliveContainingUnit(point, padding);
			}
			if (troop == null && m_interaction != ClientBattlePhaseInteractionType.SelectingArtilleryTarget)
			{
				troop = m_clientBattle.ClientArmyView.GetBestContainingArtillery(point);
			}

			if (troop == null)
			{
				OnGroundClicked(point);
			}
			else if (ClickableTroopID == AnyTroopClickable || troop.ID == ClickableTroopID)
			{
				OnTroopClicked(troop);
				if (TroopClickedEvent != null)
				{
					TroopClickedEvent(troop);
				}
			}
		}

		/// <summary>
		/// Only the unit option buttons are handled here; the power and artillery buttons come
		/// through the buttons panel.
		/// </summary>
		public void OnButtonClicked(UIButton button)
		{
			BattleButton battleButton = (button != null ? button.GetComponent<BattleButton>() : null);
			if (m_ended || battleButton == null || System.Array.IndexOf(m_unitOptionButtons, battleButton) < 0 || m_selectedUnit == null)
			{
				return;
			}

			UnitModel unit = m_selectedUnit.Model;
			switch (battleButton.ID)
			{
				case (int)PowerType.Swap:
					if (unit.CurrentState.InSlotChange)
					{
						m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_SwapNotReady);
					}
					else
					{
						SetInteraction(ClientBattlePhaseInteractionType.SelectingSwapSlot);
					}
					break;
				case (int)UnitView.Button.ShootMode:
					if (!unit.CanRangeAttackNow)
					{
						m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_CannotFireDuringCombat);
					}
					else if (unit.CurrentState.RangeEnemyOrdered)
					{
						// A second press stops the ordered target: the unit chooses its own again.
						SetInteraction(ClientBattlePhaseInteractionType.StopRangeAttack);
						m_clientBattle.IssueRangeAttackOrder(m_selectedUnit, null);
						ClearSelection();
					}
					else
					{
						SetInteraction(ClientBattlePhaseInteractionType.SelectingRangeEnemy);
					}
					break;
				case (int)PowerType.Taunt:
					if (unit.CurrentState.InSlotChange)
					{
						m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_CantTauntDuringSwap);
					}
					else
					{
						SetInteraction(ClientBattlePhaseInteractionType.SelectingTauntEnemy);
					}
					break;
				case (int)UnitView.Button.ActiveSkill:
					SetInteraction(ClientBattlePhaseInteractionType.StartActiveSkill);
					m_clientBattle.IssueStartActiveSkillOrder(unit.UniqueID);
					ClearSelection();
					break;
			}

			if (ButtonClickedEvent != null)
			{
				ButtonClickedEvent(battleButton.ID);
			}
		}

		/// <summary>
		/// Drops the selected unit, the chosen power or artillery and any target choice.
		/// </summary>
		public void ClearSelection()
		{
			if (m_selectedUnit != null)
			{
				m_selectedUnit.Highlight = false;
				m_selectedUnit = null;
			}
			m_selectedArtillery = null;
			m_selectedPower = PowerType.None;
			m_interaction = ClientBattlePhaseInteractionType.None;
			ButtonsPanel.Deselect();
			ShowUnitOptions();
		}

		private void OnButtonsPanelButtonClicked(ButtonsBattlePanelButton button)
		{
			if (m_ended)
			{
				return;
			}

			if (m_selectedUnit != null)
			{
				m_selectedUnit.Highlight = false;
				m_selectedUnit = null;
				ShowUnitOptions();
			}
			m_interaction = ClientBattlePhaseInteractionType.None;
			m_selectedArtillery = null;
			m_selectedPower = PowerType.None;

			if (button.Selected)
			{
				if (button.Artillery != null)
				{
					m_selectedArtillery = button.Artillery;
					SetInteraction(ClientBattlePhaseInteractionType.SelectingArtilleryTarget);
				}
				else
				{
					Power power = m_clientBattle.ClientArmyModel.GetPower(button.PowerType);
					if (power.TargetsOwnUnit || power.TargetsEnemy)
					{
						m_selectedPower = button.PowerType;
						SetInteraction(ClientBattlePhaseInteractionType.SelectingPowerTarget);
					}
					else
					{
						m_clientBattle.IssueApplyPowerOrder(button.PowerType);
						ButtonsPanel.Deselect();
					}
				}
			}

			if (ButtonClickedEvent != null)
			{
				ButtonClickedEvent(button.Artillery != null ? button.ID : (int)button.PowerType);
			}
		}

		private void OnTroopClicked(TroopView troop)
		{
			UnitView unit = troop as UnitView;
			bool friendly = m_clientBattle.IsFriendlyTroop(troop);
			switch (m_interaction)
			{
				case ClientBattlePhaseInteractionType.SelectingSwapSlot:
					if (unit != null && friendly && unit != m_selectedUnit)
					{
						int row = unit.Model.CurrentState.X;
						int column = unit.Model.CurrentState.Y;
						if (m_selectedUnit.Model.CanChangeSlotTo(row, column, false))
						{
							m_clientBattle.IssueChangeSlotOrder(m_selectedUnit.Model.UniqueID, row, column);
						}
						else
						{
							m_clientBattle.ShowMessage(unit.Model.IsArtillery ? LocalizedStringID.Battle_Message_CannotSwapWithArtillery : LocalizedStringID.Battle_Message_CannotSwapTooLate);
						}
					}
					ClearSelection();
					break;
				case ClientBattlePhaseInteractionType.SelectingRangeEnemy:
					if (unit != null && !friendly)
					{
						TryRangeAttack(unit);
					}
					ClearSelection();
					break;
				case ClientBattlePhaseInteractionType.SelectingTauntEnemy:
					if (unit != null && !friendly)
					{
						if (m_selectedUnit.Model.CanTaunt(unit.Model))
						{
							m_clientBattle.IssueTauntOrder(m_selectedUnit, unit);
						}
						else
						{
							m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_Taunt_InCombat);
						}
					}
					ClearSelection();
					break;
				case ClientBattlePhaseInteractionType.SelectingPowerTarget:
					if (unit != null)
					{
						Power power = m_clientBattle.ClientArmyModel.GetPower(m_selectedPower);
						if ((power.TargetsOwnUnit && friendly) || (power.TargetsEnemy && !friendly))
						{
							m_clientBattle.IssueApplyPowerOrder(m_selectedPower, unit.Model.UniqueID);
						}
						else
						{
							m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_CannotApplyPowerWrongSide);
						}
					}
					ClearSelection();
					break;
				case ClientBattlePhaseInteractionType.SelectingArtilleryTarget:
					FireArtillery(troop.CentrePosition);
					break;
				default:
					if (unit == null)
					{
						break;
					}
					if (friendly)
					{
						if (unit.Model.CanChargeBoost)
						{
							// A tap during the charge run boosts it; the closer to impact the better.
							m_clientBattle.IssueChargeBoostOrder(unit.Model.UniqueID);
						}
						else if (unit == m_selectedUnit)
						{
							ClearSelection();
						}
						else
						{
							SelectUnit(unit);
						}
					}
					else if (m_selectedUnit != null && m_selectedUnit.Model.HasRangeAttack)
					{
						TryRangeAttack(unit);
					}
					break;
			}
		}

		private void OnGroundClicked(Vector3 point)
		{
			if (m_interaction == ClientBattlePhaseInteractionType.SelectingArtilleryTarget)
			{
				FireArtillery(point);
			}
			else
			{
				ClearSelection();
			}
		}

		private void TryRangeAttack(UnitView enemy)
		{
			if (m_selectedUnit.Model.CanRangeTarget(enemy.Model))
			{
				m_clientBattle.IssueRangeAttackOrder(m_selectedUnit, enemy);
			}
			else
			{
				m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_CannotRangeTargetNoLineOfSight);
			}
		}

		/// <summary>
		/// Artillery fires forward only, beyond its own army's front line.
		/// </summary>
		private void FireArtillery(Vector3 point)
		{
			ArtilleryModel artillery = m_selectedArtillery.Model;
			Vector2D target = new Vector2D((Fixed32)point.x, (Fixed32)point.z);
			if (!artillery.CanFireNow)
			{
				m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_CantApplyOrder);
			}
			else if (artillery.Army.ForwardX * target.x <= artillery.Army.ForwardX * artillery.Army.CurrentState.FrontLinePositionX)
			{
				m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_ArtilleryTargetOutOfRange);
			}
			else
			{
				m_clientBattle.IssueFireArtilleryOrder(artillery.ID, target);
			}
			ClearSelection();
		}

		private void SelectUnit(UnitView unit)
		{
			ClearSelection();
			m_selectedUnit = unit;
			unit.Highlight = true;
			ShowUnitOptions();
		}

		private void SetInteraction(ClientBattlePhaseInteractionType interaction)
		{
			m_interaction = interaction;
			ShowUnitOptions();
		}

		/// <summary>
		/// The options fit for the selected unit, while no target is being chosen.
		/// </summary>
		private void ShowUnitOptions()
		{
			UnitModel unit = (m_selectedUnit != null ? m_selectedUnit.Model : null);
			bool show = unit != null && m_interaction == ClientBattlePhaseInteractionType.None;
			NGUITools.SetActive(m_unitOptions, show);
			if (show)
			{
				m_unitOptionButtons[0].SetActive(!unit.IsArtillery && !unit.IsReserve);
				m_unitOptionButtons[1].SetActive(unit.HasRangeAttack);
				m_unitOptionButtons[2].SetActive(!unit.IsArtillery);
				m_unitOptionButtons[3].SetActive(unit.ActiveSkillType != SkillType.None && !unit.CurrentState.SkillUsed);
			}
		}

		private BattleButton InitialiseUnitOption(string name, int buttonID)
		{
			BattleButton button = TransformHelpers.FindIncludingInactive(m_unitOptions.transform, name).GetComponent<BattleButton>();
			button.ID = buttonID;
			m_clientBattle.AddButton(button);
			return button;
		}

		/// <summary>
		/// The tapped point on the terrain (or on the ground plane off the terrain), in battlefield
		/// coordinates.
		/// </summary>
		private bool GetGroundPoint(Vector2 screenPosition, out Vector3 point)
		{
			BattlefieldView battlefield = m_clientBattle.BattlefieldView;
			Ray ray = NGUIHelpers.ScreenPointToRay(screenPosition);
			RaycastHit hit;
			float distance;
			if (battlefield.RayCast(ray.origin, ray.direction, m_clientBattle.CameraManager.Camera.farClipPlane, out hit, false))
			{
				point = battlefield.LocalPosition(hit.point);
				return true;
			}
			if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance))
			{
				point = battlefield.LocalPosition(ray.GetPoint(distance));
				return true;
			}
			point = Vector3.zero;
			return false;
		}

		#endregion

		private void UpdateRechargeProgress()
		{
			foreach (Power power in m_clientBattle.ClientArmyModel.Powers)
			{
				ButtonsPanel.SetPowerRechargeProgress(power.Type, (float)power.RechargeFraction);
			}
			foreach (ArtilleryView artillery in m_clientBattle.ClientArmyView.Artilleries)
			{
				ArtilleryModel model = artillery.Model;
				float reloadTime = model.Unit.Setup.ReloadTimeMsec / 1000.0f;
				float progress = (reloadTime > 0.0f) ? 1.0f - Mathf.Max(0.0f, (float)model.CurrentState.ReloadTimeLeft) / reloadTime : 1.0f;
				ButtonsPanel.SetArtilleryRechargeProgress(artillery, model.Unit.IsAlive ? progress : 0.0f);
			}
		}

		/// <summary>
		/// Ends a PvE battle here: the outcome, with the experience worked out from both armies'
		/// ranks and losses, goes to the victory phase, which reports it to the server.
		/// </summary>
		private void EndPvEBattle(bool won, bool surrendered)
		{
			ArmyModel clientArmy = m_clientBattle.ClientArmyModel;
			BattleSimulation simulation = m_clientBattle.Simulation;
			BattleSystemSetup settings = simulation.BattleSystemSettings;
			bool leftSide = m_clientBattle.LocalClientID == 0;
			MilitaryConfig clientConfig = simulation.GetMilitaryConfig(leftSide);
			MilitaryConfig enemyConfig = simulation.GetMilitaryConfig(!leftSide);
			DifficultyType difficulty = settings.GetMissionDifficulty(clientConfig.GetArmyRank(settings), enemyConfig.GetArmyRank(settings));

			WinningClientID = won ? m_clientBattle.LocalClientID : 1 - m_clientBattle.LocalClientID;
			SurrenderClientID = surrendered ? m_clientBattle.LocalClientID : -1;
			PvEVictoryTimestep = simulation.TimestepIndex;
			SendPvEOutcomeMessage = true;
			Experience = BattleStats.CalculateExperience(won, surrendered, false, difficulty, clientConfig, clientArmy,
				DeadUnitCount(clientArmy), DeadUnitCount(clientArmy.EnemyArmy), false, m_clientBattle.IsTutorial, false, 1, settings);

			ShowOutcome(won);
			m_timeLeft = 0.0f;
		}

		private void ShowOutcome(bool won)
		{
			m_ended = true;
			ClearSelection();
			NGUITools.SetActive(m_unitOptions, false);
			ButtonsPanel.Hide();
			m_outcomePanel.Show(won);
			m_clientBattle.CameraManager.Finish();
		}

		private static int DeadUnitCount(ArmyModel army)
		{
			int count = 0;
			foreach (UnitModel unit in army.Units)
			{
				if (!unit.IsAlive && !unit.IsArtillery)
				{
					++count;
				}
			}
			return count;
		}

		/// <summary>
		/// The PvP orders as the server relays them, applied in timestep order: an order for a
		/// step not yet simulated waits for it (OnTimestep runs before each step); an order for a
		/// step already simulated rewinds the simulation to a snapshot, replays with the order and
		/// comes back (BattleSimulation.ProcessPastOrder). Snapshots are taken every
		/// saveStateTimesteps steps, from step 0; applying an order drops the older ones.
		/// </summary>
		public class ServerOrderTimeline
		{
			private readonly BattleSimulation m_simulation;
			private readonly int m_saveStateTimesteps;
			private readonly List<BattleOrder> m_received = new List<BattleOrder>();
			private readonly List<BattleOrder> m_pending = new List<BattleOrder>();

			public ServerOrderTimeline(BattleSimulation simulation, int saveStateTimesteps)
			{
				m_simulation = simulation;
				m_saveStateTimesteps = saveStateTimesteps;
				m_simulation.SaveState();
			}

			/// <summary>
			/// A BattleOrder record's payload: the timestep, the side (True for left) and the
			/// order, one line each.
			/// </summary>
			public static BattleOrder ReadOrder(TextReader reader)
			{
				return new BattleOrder
				{
					TimeStamp = int.Parse(reader.ReadLine()),
					LeftSide = bool.Parse(reader.ReadLine()),
					Description = reader.ReadLine()
				};
			}

			public void Receive(BattleOrder order)
			{
				m_received.Add(order);
			}

			/// <summary>
			/// Applies what arrived since the last call, in timestep order (records of one message
			/// need not be). True when the simulation was rewound.
			/// </summary>
			public bool ApplyReceivedOrders()
			{
				bool rewound = false;
				// Insertion keeps orders of the same step in the order they came.
				var ordered = new List<BattleOrder>();
				foreach (BattleOrder order in m_received)
				{
					int index = ordered.FindLastIndex(o => o.TimeStamp <= order.TimeStamp);
					ordered.Insert(index + 1, order);
				}
				m_received.Clear();

				foreach (BattleOrder order in ordered)
				{
					if (order.TimeStamp < m_simulation.TimestepIndex)
					{
						m_simulation.ProcessPastOrder(order);
						rewound = true;
					}
					else
					{
						m_pending.Add(order);
					}
				}
				return rewound;
			}

			/// <summary>
			/// The simulation's callback before each step.
			/// </summary>
			public void OnTimestep()
			{
				int step = m_simulation.TimestepIndex;
				if (step % m_saveStateTimesteps == 0)
				{
					m_simulation.SaveState();
				}
				for (int i = 0; i < m_pending.Count; ++i)
				{
					if (m_pending[i].TimeStamp == step)
					{
						m_simulation.ExecuteOrder(m_pending[i].Description, m_pending[i].LeftSide, true);
						m_pending.RemoveAt(i--);
					}
				}
			}
		}
	}
}
