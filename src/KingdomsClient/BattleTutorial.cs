/*
 * Runs the scripted battle tutorial as a linear state machine over Step. StartNextStep advances
 * one step and sets up its prompt and wait condition. The tutorial then moves on in one of three
 * ways: the advisor's continue button, a click on the expected troop or power button reported by
 * battle phase events, or reaching the simulation timestep set by Sleep, which Update checks.
 * CurrentPhase must be given a ClientBattleBattlePhase before the first Update, because the first
 * step uses m_battlePhase directly. Update also keeps the 3D and 2D indicator icons over the
 * indicated unit.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle tutorial. Mainly done with <see cref="BattleAdvisor"/> UI messages and issuing orders to the simulation.
	/// </summary>
	public class BattleTutorial
	{
		#region Fields

		/// <summary>
		/// Seconds before a big advisor panel appears; small panels are shown with no delay.
		/// </summary>
		private const float DefaultAdvisorShowDelay = 0.5f;

		/// <summary>
		/// Steps run strictly in declaration order because StartNextStep increments m_currentStep,
		/// so inserting or reordering members changes the sequence.
		/// </summary>
		private enum Step
		{
			Start,

			Advisor1,
			Advisor3, IndicatePlunderers, Advisor5,  // Swap
			SelectSwordsmen, ClickSwapButton, TargetLevies, WaitForSwap,
			Advisor9, Advisor19, // Charge
			StartMarch, Advisor20, ChargeLevies1, WaitForLevies2, ChargeLevies2, WatchChargeEffect, Advisor24,
			IndicateHunters, IndicateMarauders, // Range
			SelectHunters, ClickStartRangeButton, RangeTargetMarauders, Advisor15,
			ClickTakeAimButton, TargetHunters, WaitForHuntersEffect, Advisor18,

			IndicateSwordsmen, IndicatePoachers, // Taunt
			SelectSwordsmen2, ClickTauntButton, SelectPoachers, WaitForTaunt, AdvisorTaunt6,

			Advisor25,
			End
		}

		private readonly ClientBattle m_clientBattle;
		private readonly BattleAdvisor m_advisor;

		private readonly BattlefieldView m_battlefield;
		private readonly BattleCameraManager m_cameraManager;
		private readonly Vector3 m_viewDirection;

		// Unit indication
		private readonly GameObject m_indicateUnit3DIcon;
		private readonly UISprite m_indicateUnit2DIcon;

		// Battle orders
		private readonly int m_plunderersUnitID;
		private readonly int m_swordsmenUnitID;
		private readonly int m_levies1UnitID;
		private readonly int m_levies2UnitID;
		private readonly int m_hunters1UnitID;
		private readonly int m_maraudersUnitID;
		private readonly int m_poachersUnitID;

		private Step m_currentStep;
		/// <summary>
		/// -1 means no power button is awaited; OnButtonClicked advances only when an incoming ID
		/// equals this.
		/// </summary>
		private int m_waitForClickedButtonID;
		private ClientBattleBattlePhase m_battlePhase;
		/// <summary>
		/// Simulation timestep index to wait for; -1 means no wait is pending.
		/// </summary>
		private float m_waitSimulationStep;

		#endregion

		public BattleTutorial(ClientBattle clientBattle, BattlefieldView battlefield, BattleCameraManager cameraManager)
		{
			m_clientBattle = clientBattle;

			m_advisor = new BattleAdvisor(OnAdvisorButtonClicked);

			m_battlefield = battlefield;
			m_cameraManager = cameraManager;
			m_indicateUnit3DIcon = InitialiseUnitIcon(ClientBattle.BattleSettings.TutorialIndicateUnitIconPrefab);
			m_indicateUnit2DIcon = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialIndicatorArrow").GetComponent<UISprite>();
			m_waitForClickedButtonID = -1;
			m_waitSimulationStep = -1;

			// Get camera facing direction
			m_viewDirection = m_cameraManager.Camera.transform.forward;
			m_viewDirection.y = 0;
			m_viewDirection = m_viewDirection.normalized;

			// Get IDs of relevant units
			m_levies1UnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 2).UniqueID;
			m_levies2UnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 0).UniqueID;
			m_swordsmenUnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 1).UniqueID;
			m_hunters1UnitID = m_battlefield.LeftArmy.Model.GetUnit(1, 2).UniqueID;

			m_plunderersUnitID = m_battlefield.RightArmy.Model.GetUnit(0, 1).UniqueID;
			m_maraudersUnitID = m_battlefield.RightArmy.Model.GetUnit(1, 1).UniqueID;
			m_poachersUnitID = m_battlefield.RightArmy.Model.GetUnit(2, 1).UniqueID;
		}

		//----------------------------------------------------------------------

		public UnitView IndicatedUnit { get; private set; }

		public ClientBattlePhase CurrentPhase
		{
			set
			{
				// A non-battle phase clears the reference, and OnTroopClicked then ignores clicks.
				// Each battle phase assigned gets both handlers subscribed.
				m_battlePhase = null;
				if (value is ClientBattleBattlePhase)
				{
					m_battlePhase = value as ClientBattleBattlePhase;
					m_battlePhase.TroopClickedEvent += OnTroopClicked;
					m_battlePhase.ButtonClickedEvent += OnButtonClicked;
				}
			}
		}

		//----------------------------------------------------------------------

		public void Update(float deltaRealtime)
		{
			if (m_currentStep == Step.End)
			{
				return;
			}

			// Auto start
			if (m_currentStep == Step.Start)
			{
				// Start is only a placeholder, so the first Update moves straight to Advisor1.
				StartNextStep();
			}

			m_advisor.Update(deltaRealtime);

			// Waiting for simulation
			if (m_waitSimulationStep > 0)
			{
				// While the target timestep is still ahead, Update returns early, so the indicator
				// icons are not moved on that frame.
				if (m_waitSimulationStep > m_battlefield.Model.Simulation.TimestepIndex)
				{
					return;
				}

				// Reset before advancing so the next step can set a fresh wait with Sleep.
				m_waitSimulationStep = -1;
				StartNextStep();
			}

			// Update indicated unit positions
			if (IndicatedUnit != null)
			{
				Vector3 indicatedUnitPosition = IndicatedUnit.Army.GetLocalTerrainPosition(IndicatedUnit.CentrePosition);

				m_indicateUnit3DIcon.transform.localPosition = indicatedUnitPosition + ClientBattle.ProjectorOffset;

				// The 2D arrow bobs above the unit's screen position. The sine argument sweeps 0
				// to π each real second, so the lift goes from 10 up to 70 pixels and back.
				m_indicateUnit2DIcon.transform.localPosition = NGUIHelpers.WorldToScreenPosition(indicatedUnitPosition, false) +
					new Vector3(0, 10 + Mathf.Sin(Time.realtimeSinceStartup % 1.0f * Mathf.PI) * 60, 0);
				Transform gameUI = TransformHelpers.FindIncludingInactive(GameObject.Find("UIRoot").transform, "GameUI");
				// Dividing by GameUI's x scale converts into its local units. At scale 0.784, an
				// offset of 100 becomes about 127.6.
				m_indicateUnit2DIcon.transform.localPosition /= gameUI.localScale.x;
			}
		}

		//----------------------------------------------------------------------

		private void OnAdvisorButtonClicked(BattleAdvisor.ShowType showtype)
		{
			StartNextStep();
		}

		private void StartNextStep()
		{
			// Stops advice audio and hides the advisor, which also cancels any pending delayed
			// show, before the new step sets up its own prompt.
			SoundEngine.StopAdvice();

			m_currentStep++;
			m_advisor.Hide();

			switch (m_currentStep)
			{
				// Freezes the armies with an infinite wait time and disables AI. It also blocks
				// troop clicks, enables highlighting with no button highlighted, and disables
				// zoom; End reverses these. ShowPower(None) matches no power button, so all power
				// buttons are hidden.
				case Step.Advisor1:
					m_clientBattle.IssueSetArmiesWaitTimeOrder(TimePeriod.InfiniteFixed32);
					m_clientBattle.IssueEnableAIPlayersOrder(false);
					m_battlePhase.ClickableTroopID = -1;
					m_battlePhase.ButtonsPanel.ShowPower(PowerType.None);
					m_clientBattle.TutorialStartHighlighting();
					m_clientBattle.TutorialHighlightButton(-1);
					m_clientBattle.PlayerZoomEnabled = false;
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor1);
					break;
				case Step.Advisor3:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor3);
					break;
				case Step.IndicatePlunderers:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor4);
					IndicateUnit(m_plunderersUnitID);
					break;
				case Step.Advisor5:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor5);
					IndicateUnit(m_swordsmenUnitID);
					break;
				case Step.SelectSwordsmen:
					ShowSmallAdvisor(LocalizedStringID.Battle_Advisor6);
					WaitForClickedUnit(m_swordsmenUnitID);
					break;
				case Step.ClickSwapButton:
					ShowSmallAdvisor(LocalizedStringID.Battle_Advisor7);
					WaitForClickedButton((int) PowerType.Swap);
					break;
				case Step.TargetLevies:
					ShowSmallAdvisor(LocalizedStringID.Battle_Advisor8);
					WaitForClickedUnit(m_levies2UnitID);
					break;
				case Step.WaitForSwap:
					Sleep(5.0f);
					break;
				case Step.Advisor9:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor9);
					m_battlePhase.ClearSelection();
					IndicateUnit(-1);
					break;
				case Step.Advisor19:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor19);
					break;
				case Step.StartMarch:
					// A zero wait time releases the armies, and Sleep lets them march for 17.5 s
					// of simulation before the next prompt.
					m_clientBattle.IssueSetArmiesWaitTimeOrder(Fixed32.Zero);

					Sleep(17.5f);
					break;
				case Step.Advisor20:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor20);
					// Prompts pause the battle. The step after the player's action unpauses and
					// sleeps so the results play out in simulation time.
					m_clientBattle.Pause(true);
					break;
				case Step.ChargeLevies1:
					ShowSmallAdvisor(LocalizedStringID.Battle_Advisor21);
					WaitForClickedUnit(m_levies1UnitID);
					break;
				case Step.WaitForLevies2:
					// Runs unpaused for a quarter second between the two charges; ChargeLevies2
					// pauses again while waiting for the second click.
					m_clientBattle.Pause(false);
					Sleep(0.25f);
					break;
				case Step.ChargeLevies2:
					ShowSmallAdvisor(LocalizedStringID.Battle_Advisor22);
					IndicateUnit(m_levies2UnitID);
					WaitForClickedUnit(m_levies2UnitID);
					m_clientBattle.Pause(true);
					break;
				case Step.WatchChargeEffect:
					m_clientBattle.Pause(false);

					// Just wait for the battle effects to finish playing.
					Sleep(4.0f);
					break;
				case Step.Advisor24:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor24);
					m_clientBattle.Pause(true);
					break;
				case Step.IndicateHunters:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor10);
					IndicateUnit(m_hunters1UnitID);
					break;
				case Step.IndicateMarauders:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor11);
					IndicateUnit(m_maraudersUnitID);
					break;
				case Step.SelectHunters:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor12);
					WaitForClickedUnit(m_hunters1UnitID);
					break;
				case Step.ClickStartRangeButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor13);
					WaitForClickedButton((int) UnitView.Button.ShootMode);
					break;
				case Step.RangeTargetMarauders:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor14);
					IndicateUnit(m_maraudersUnitID);
					WaitForClickedUnit(m_maraudersUnitID);
					break;
				case Step.Advisor15:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor15);
					m_battlePhase.ClearSelection();
					// Only the TakeAim power button is visible for the next step.
					m_battlePhase.ButtonsPanel.ShowPower(PowerType.TakeAim);
					break;
				case Step.ClickTakeAimButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor16);
					WaitForClickedButton((int) PowerType.TakeAim);
					break;
				case Step.TargetHunters:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor17);
					WaitForClickedUnit(m_hunters1UnitID);
					break;
				case Step.WaitForHuntersEffect:
					m_clientBattle.Pause(false);
					// Just wait for the battle effects to finish playing.
					Sleep(8.0f);
					break;
				case Step.Advisor18:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor18);
					m_clientBattle.Pause(true);
					break;
				case Step.IndicateSwordsmen:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_1);
					IndicateUnit(m_swordsmenUnitID);
					break;
				case Step.IndicatePoachers:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_2);
					IndicateUnit(m_poachersUnitID);
					break;
				case Step.SelectSwordsmen2:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_3);
					WaitForClickedUnit(m_swordsmenUnitID);
					break;
				case Step.ClickTauntButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_4);
					WaitForClickedButton((int) PowerType.Taunt);
					break;
				case Step.SelectPoachers:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_5);
					WaitForClickedUnit(m_poachersUnitID);
					break;
				case Step.WaitForTaunt:
					m_clientBattle.Pause(false);
					// Just wait for the battle effects to finish playing.
					Sleep(8.0f);
					break;
				case Step.AdvisorTaunt6:
					m_clientBattle.Pause(true);
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_6);
					break;
				case Step.Advisor25:
					ShowBigAdvisor(LocalizedStringID.Battle_Advisor25);
					// Count shows every power button again.
					m_battlePhase.ButtonsPanel.ShowPower(PowerType.Count);
					break;
				case Step.End:
					m_clientBattle.Pause(false);
					m_battlePhase.ClickableTroopID = 9999;   // Allow clicking anywhere on the map
					m_clientBattle.IssueEnableAIPlayersOrder(true);
					m_clientBattle.TutorialFinishHighlighting();
					m_clientBattle.PlayerZoomEnabled = true;
					// Might not necessarily be in this state, but make sure it's not paused on this last message.
					m_clientBattle.Pause(false);
					break;
			}
		}

		private void Sleep(float seconds)
		{
			// The wait is counted in simulation timesteps, not real time. Example: at 30 timesteps
			// per second, Sleep(17.5) at index 100 targets 625, and Sleep(0.25) truncates 7.5 to 7
			// steps.
			int timestepsPerSecond = m_clientBattle.Simulation.GlobalSettings.TimestepsPerSecond;
			m_waitSimulationStep = m_clientBattle.Simulation.TimestepIndex + (int) (seconds * timestepsPerSecond);
		}

		private void ShowBigAdvisor(LocalizedStringID stringID)
		{
			m_advisor.Show(BattleAdvisor.ShowType.Big, stringID, DefaultAdvisorShowDelay);
		}

		private void ShowSmallAdvisor(LocalizedStringID stringID)
		{
			// Uses the advisor's default of no delay.
			m_advisor.Show(BattleAdvisor.ShowType.Small, stringID);
		}

		private void WaitForClickedUnit(int unitID)
		{
			// Only this troop becomes clickable and both indicators show. The awaited button is
			// cleared, so only a troop click can advance.
			m_battlePhase.ClickableTroopID = unitID;
			IndicateUnit(unitID, true);
			m_waitForClickedButtonID = -1;
		}

		private void WaitForClickedButton(int buttonID)
		{
			m_clientBattle.TutorialHighlightButton(buttonID);
			// Blocks troop clicks so only the highlighted button can advance the step.
			m_battlePhase.ClickableTroopID = -1;
			m_waitForClickedButtonID = buttonID;
		}

		private void OnTroopClicked(TroopView troop)
		{
			// Only a UnitView whose ID matches the clickable troop counts. Resetting the clickable
			// ID before advancing means a repeated click cannot skip the next step.
			if (m_battlePhase != null && troop is UnitView && troop.ID == m_battlePhase.ClickableTroopID)
			{
				IndicateUnit(-1);
				m_battlePhase.ClickableTroopID = -1;
				StartNextStep();
			}
		}

		private void OnButtonClicked(int buttonID)
		{
			if (buttonID == m_waitForClickedButtonID)
			{
				// Clears the highlight and awaited ID before advancing, so a repeated click of the
				// same button cannot trigger twice.
				m_clientBattle.TutorialHighlightButton(-1);
				m_waitForClickedButtonID = -1;
				StartNextStep();
			}
		}

		//----------------------------------------------------------------------
		// Unit indication

		private void IndicateUnit(int unitID, bool toSelect = false)
		{
			// The 3D ground marker shows only when the player must select the unit, while the 2D
			// arrow shows for any indicated unit. When no unit is found, both are hidden.
			IndicatedUnit = m_battlefield.GetUnit(unitID);

			m_indicateUnit3DIcon.SetActive(IndicatedUnit != null && toSelect);
			NGUITools.SetActive(m_indicateUnit2DIcon.gameObject, IndicatedUnit != null);
		}

		private GameObject InitialiseUnitIcon(GameObject prefab)
		{
			// The icon is created inactive under UI3DGroup and is only turned on by IndicateUnit.
			GameObject unitIcon = GameObject.Instantiate(prefab) as GameObject;
			unitIcon.transform.parent = ClientBattle.UI3DGroup.transform;
			unitIcon.SetActive(false);
			return unitIcon;
		}
	}
}
