/*
 * Runs the client side of one battle: it connects to the battle server, reads the battle setup
 * into a BattleSimulation and a BattlefieldView, and then moves through four phases (connecting,
 * consumables, battle, victory). Each phase is held by a phase object that receives server
 * messages, touch input and per-frame updates. Player actions become space-separated order
 * strings. In PvE they are run on the local simulation, and in every case they are queued with the
 * current timestep for the server. Queued text is flushed from FrameStepUpdate when no earlier
 * message is outstanding. After victory the code asks the login service for the realm address and
 * leaves once the loading panel covers the screen.
 */
using System;
using System.IO;
using System.Collections.Generic;
using KingdomsBattle;



namespace KingdomsClient
{
    public class ClientBattle : ClientComponent
    {
        /// <summary>
        /// Shared settings objects live in statics. CreateSetup fills them only while
        /// BattleSettings is null, and Destroy destroys and nulls them so the next battle loads
        /// fresh copies.
        /// </summary>
        public static ClientBattleSetup BattleSettings { get; private set; }
        public static ClientBattleCameraSetup CameraSettings { get; private set; }
        public static LanguageManager LanguageManager { get { return Client.Instance.LanguageManager; } }

        /// <summary>
        /// Parent for in-world UI. ProcessServerBattleSetup reparents it under the armies' root
        /// node, and it is deactivated while the surrender panel is open.
        /// </summary>
        public static UnityEngine.GameObject UI3DGroup { get; private set; }

        public static ClientBattleWindSetup BattleWindSettings { get; private set; }
        public static ClientWindSetup WindSettings { get; private set; }
        public static ClientSharedUISetup UISettings { get; private set; }
        public bool ShowBanners { get; set; }
        
        public BattlefieldView BattlefieldView { get; private set; }
        /// <summary>
        /// Side of the local player: 0 is the left army and any other non-negative value is the
        /// right army. -1 means not connected, as IsConnectedToServer reports.
        /// </summary>
        public int LocalClientID { get; private set; }
        public KingdomsBattle.BattleSimulation Simulation { get; private set; }
        public BattleCameraManager CameraManager { get; private set; } 
        public bool PlayerZoomEnabled { private get; set; } 
        public bool IsTutorial { get { return m_tutorial != null; } }
        public bool IsPvP { get; private set; }
        public BattleSound BattleSound { get; private set; }

        /// <summary>
        /// Phases run in the order Connecting, Consumables, Battle, Victory, and
        /// OnPhaseDurationEnded picks the next one.
        /// </summary>
        private enum PhaseType
        {
            Connecting,
            Consumables,
            Battle,
            Victory
        };
        public static UnityEngine.Vector3 ProjectorOffset = new UnityEngine.Vector3(0, 40, 0);

        /// <summary>
        /// Set by StartRealm while a realm address request is out. Only then are SESSION and
        /// REALM_BOX lines acted on, and a message error in that state returns to login.
        /// </summary>
        private bool m_requestingRealmServerAddress = false;
        private int m_goldAmount;
        private int m_braceletAmount;
        private PhaseType m_currentPhaseType = PhaseType.Connecting;
        /// <summary>
        /// Buttons registered through AddButton, without duplicates. Tutorial highlighting enables
        /// or disables clicks on them by ID.
        /// </summary>
        private readonly List<BattleButton> m_battleButtons = new List<BattleButton>();

        private UnityEngine.GameObject m_nonModalUIRoot;
        private ClientBattlePhase m_currentPhase = null;

        private BattlePanelManager m_panelManager = null;
        /// <summary>
        /// Outgoing client text waiting to be sent. It holds one line per message, and each line is
        /// prefixed with the timestep at which it was queued.
        /// </summary>
        private string m_waitingClientMessage = string.Empty;
        
        private ZoomBattlePanel m_zoomPanel = null;
        private SurrenderBattlePanel m_surrenderPanel = null;
        private PlayersInfoPanel m_playersInfoPanel = null;
        private OutcomeBattlePanel m_outcomePanel = null;

        /// <summary>
        /// Set when the realm address arrives. FrameStepUpdate then fades in the loading panel and
        /// moves to the realm.
        /// </summary>
        private bool m_mustExitToRealm = false;
        /// <summary>
        /// Battle results copied out of the battle phase before it is destroyed, and later handed
        /// to the victory phase.
        /// </summary>
        private int m_winningClientID = 0;
        private bool m_sendPvEOutcomeMessage = false;
        private int m_pveVictoryTimestep = 0;
        private int m_surrenderClientID = 0;
        private KingdomsBattle.ArmyExperience m_experience = null;

        private bool m_paused = false;

        public ClientBattle()
        {

        }

        /// <summary>
        /// Null when the active client component is not a battle.
        /// </summary>
        public static ClientBattle Instance
        {
            get
            {
                return Client.Instance.ActiveComponent as ClientBattle;
            }
        }
        public ArmyModel ClientArmyModel
        {
            get
            {
                return ClientArmyView.Model;
            }
        }
        public ArmyModel EnemyArmyModel
        {
            get
            {
                return EnemyArmyView.Model;
            }
        }
        /// <summary>
        /// Client ID 0 plays the left army, so the enemy army is always the opposite side.
        /// </summary>
        public ArmyView ClientArmyView
        {
            get
            {
                return (LocalClientID == 0 ? BattlefieldView.LeftArmy : BattlefieldView.RightArmy);
            }
        }
        public ArmyView EnemyArmyView
        {
            get
            {
                return (LocalClientID == 0 ? BattlefieldView.RightArmy : BattlefieldView.LeftArmy);
            }
        }

        /// <summary>
        /// Maps a zero-based rank to a banner icon name. Any rank outside 0 to 3 gives null.
        /// </summary>
        public static string GetRankSpriteName(int rank)
        {
            switch (rank)
            {
                case 0: return "BA_panel_rank1_icon";
                case 1: return "BA_panel_rank2_icon";
                case 2: return "BA_panel_rank3_icon";

                // bit of hack at the moment until we've got a different banner
                case 3:  return "BA_panel_rank3_icon";
                default: return null;
            }
        }

        public void ShowMessage(LocalizedStringID stringID, float extraTime = 0)
        {
            ShowMessage(LanguageManager.GetLocalizedString(stringID), extraTime);
        }

        /// <summary>
        /// A button already in the list is ignored. When tutorial highlighting is on, the click
        /// state of a new button is set at once to match the highlighted ID.
        /// </summary>
        public void AddButton(BattleButton button)
        {
            if (!m_battleButtons.Contains(button))
            {
                m_battleButtons.Add(button);

                if (m_tutorialButtonHighlighting)
                {
                    TutorialUpdateButtons();
                }
            }
        }

        /// <summary>
        /// Clearing m_showingPortraits also stops later portrait texture callbacks from showing the
        /// portraits again.
        /// </summary>
        public void HidePortraits()
        {
            m_playersInfoPanel.Hide();
            m_showingPortraits = false;
        }

        /// <summary>
        /// Appends rather than sends. With timestep 12 and message "Order,X", an empty queue
        /// becomes "12,Order,X", and a second call adds a newline before its own line.
        /// FrameStepUpdate sends the whole queue as one message. Before the simulation exists, the
        /// timestep is 0.
        /// </summary>
        public void SendClientMessageASAP(string message)
        {
            int timestep = (Simulation != null ? Simulation.TimestepIndex : 0);
            if (!string.IsNullOrEmpty(m_waitingClientMessage))
            {
                m_waitingClientMessage += "\n";
            }
            m_waitingClientMessage += timestep + "," + message;
        }

        /// <summary>
        /// Starting with ID -1 means only a button whose ID is -1 accepts clicks. None of the
        /// button ID constants (1 to 5) are clickable until TutorialHighlightButton picks one.
        /// </summary>
        public void TutorialStartHighlighting()
        {
            m_tutorialButtonHighlighting = true;
            m_tutorialHighlightButtonID = -1;
            TutorialUpdateButtons();
        }

        /// <summary>
        /// The previous button stops flashing unless it is the same button. An ID that matches no
        /// button still disables clicks on every registered button.
        /// </summary>
        public void TutorialHighlightButton(int buttonID)
        {
            BattleButton oldButton = TutorialGetButton(m_tutorialHighlightButtonID);
            BattleButton button = TutorialGetButton(buttonID);
            if (oldButton != null && oldButton != button)
            {
                oldButton.StopTutorialFlash();
            }
            if (button != null)
            {
                button.StartTutorialFlash();
            }

            m_tutorialHighlightButtonID = buttonID;
            TutorialUpdateButtons();
        }

        /// <summary>
        /// Re-enables clicks on every registered button and turns highlighting off, so AddButton
        /// stops adjusting new buttons.
        /// </summary>
        public void TutorialFinishHighlighting()
        {
            foreach (BattleButton b in m_battleButtons)
            {
                b.EnableClicks = true;
            }
            m_tutorialButtonHighlighting = false;
        }

        /// <summary>
        /// The current phase is destroyed first. The simulation, camera, settings objects, crest
        /// textures and button list are torn down only when a battlefield view exists, which means
        /// ProcessServerBattleSetup ran. Nulling the static settings lets CreateSetup load them
        /// again for the next battle.
        /// </summary>
        public override void Destroy()
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.Destroy();
            }

            if (BattlefieldView != null)
            {
                BattlefieldView.Destroy();
                BattlefieldView = null;

                Simulation.Destroy();
                Simulation = null;

                CameraManager.Destroy();
                CameraManager = null;

                UnityEngine.Object.Destroy(BattleSettings);
                BattleSettings = null;
                UnityEngine.Object.Destroy(CameraSettings);
                CameraSettings = null;
                UnityEngine.Object.Destroy(BattleWindSettings);
                BattleWindSettings = null;
                UnityEngine.Object.Destroy(WindSettings);
                WindSettings = null;
                UnityEngine.Object.Destroy(UISettings);
                UISettings = null;
                CrestDestroy();

                m_battleButtons.Clear();
            }

            if (BattleSound != null)
            {
                BattleSound.Release();
            }

            base.Destroy();
        }

        /// <summary>
        /// Acts only in PvP and only on a disconnect. It picks one of four consecutive disconnect
        /// strings (Random.Range with int bounds excludes 4) and fills in the opponent's name,
        /// which is the right name when the local client is 0. It then queues a second message
        /// about the AI taking over.
        /// </summary>
        public void OpponentConnected(bool connected)
        {
            if (IsPvP)
            {
                if (!connected)
                {
                    // opponent has disconnected
                    LocalizedStringID opponentConnectionStringID = (LocalizedStringID)(LocalizedStringID.Battle_Message_PlayerDisconnect1 + UnityEngine.Random.Range(0, 4));
                    string format = LanguageManager.GetLocalizedString(opponentConnectionStringID);
                    MessageBar.QueueMessage(string.Format(format, (LocalClientID == 0 ? m_rightName : m_leftName)));
                    MessageBar.QueueMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Battle_Message_PlayerDisconnectAI));
                }
            }
        }

        /// <summary>
        /// Enabling zoom hides the buttons panel, and disabling zoom shows it again.
        /// </summary>
        public void EnableZoom(bool enable)
        {
            if (enable)
            {
                m_panelManager.HidePanel<ButtonsBattlePanel>();
            }
            else
            {
                m_panelManager.ShowPanel<ButtonsBattlePanel>();
            }
        }

        public void OnPhaseDurationEnded()
        {
            switch (m_currentPhaseType)
            {
                case PhaseType.Connecting:
                    {
                        // If the connect timeout runs out without a connection, the client returns
                        // to login instead of continuing.
                        var connectingPhase = m_currentPhase as ClientBattleConnectingPhase;
                        if (connectingPhase.Connected)
                        {
                            StartPhase(PhaseType.Consumables, connectingPhase.ConsumablesDuration);
                        }
                        else
                        {
                            Client.Instance.GotoLogin();
                        }
                        break;
                    }
                case PhaseType.Consumables:
                    {
                        // The battle phase gets a very large duration (1e8), so its own timer does
                        // not end it in a normal battle.
                        StartPhase(PhaseType.Battle, 1.0e8f);
                        break;
                    }
                case PhaseType.Battle:
                    {
                        // Results are copied out here because StartPhase destroys the battle phase
                        // before it builds the victory phase. PvP never sends the PvE outcome
                        // message.
                        var battlePhase = m_currentPhase as ClientBattleBattlePhase;
                        m_pveVictoryTimestep = battlePhase.PvEVictoryTimestep;
                        m_surrenderClientID = battlePhase.SurrenderClientID;
                        m_winningClientID = battlePhase.WinningClientID;
                        m_sendPvEOutcomeMessage = (IsPvP ? false : battlePhase.SendPvEOutcomeMessage);
                        m_experience = battlePhase.Experience;
                        StartPhase(PhaseType.Victory, 60);
                        break;
                    }
                case PhaseType.Victory:
                    {
                        // The victory phase ending leads to a realm address request. The exit
                        // itself happens in FrameStepUpdate once the address arrives.
                        StartRealm();
                        break;
                    }
            }
        }

        public void ShowSurrenderButton(bool show)
        {
            m_playersInfoPanel.ShowSurrenderButton(show);
        }

        /// <summary>
        /// Compares army models by reference against the local army's model.
        /// </summary>
        public bool IsFriendlyTroop(TroopView troop)
        {
            return troop.Army.Model == ClientArmyModel;
        }

        /// <summary>
        /// Orders are space-separated text. For example, moving unit 7 to slot (2,1) sends the
        /// ChangeSlot type followed by " 7 2 1".
        /// </summary>
        public void IssueChangeSlotOrder(int uniqueUnitID, int slotX, int slotY)
        {
            IssueOrder(BattleOrderType.ChangeSlot + " " + uniqueUnitID + " " + slotX + " " + slotY);
        }

        /// <summary>
        /// A missing target is sent as -1.
        /// </summary>
        public void IssueRangeAttackOrder(UnitView sourceUnit, UnitView targetUnit)
        {
            IssueOrder(BattleOrderType.RangeAttack + " " + sourceUnit.Model.UniqueID + " " + (targetUnit != null ? targetUnit.Model.UniqueID : -1));
        }

        public void IssueStartActiveSkillOrder(int unitID)
        {
            IssueOrder(BattleOrderType.StartActiveSkill + " " + unitID);
        }

        public void IssueTauntOrder(UnitView sourceUnit, UnitView targetUnit)
        {
            IssueOrder(BattleOrderType.Taunt + " " + sourceUnit.Model.UniqueID + " " + targetUnit.Model.UniqueID);
        }

        public void IssueFireArtilleryOrder(int artilleryID, Vector2D globalTargetPosition)
        {
            IssueOrder(BattleOrderType.FireArtillery + " " + artilleryID + " " + globalTargetPosition.Serialize());
        }

        public void IssueChargeBoostOrder(int unitID)
        {
            IssueOrder(BattleOrderType.ChargeBoost + " " + unitID);
        }

        /// <summary>
        /// The power type is sent as its integer value. The overload below omits the target for
        /// powers that take none.
        /// </summary>
        public void IssueApplyPowerOrder(PowerType powerType, int targetUnitID)
        {
            IssueOrder(BattleOrderType.Power + " " + (int)powerType + " " + targetUnitID);
        }

        public void IssueApplyPowerOrder(PowerType powerType)
        {
            IssueOrder(BattleOrderType.Power + " " + (int)powerType);
        }

        /// <summary>
        /// Info text is queued like an order but is never run on the local simulation.
        /// </summary>
        public void IssueInfoMessage(string infoMessage)
        {
            SendClientMessageASAP(BattleClientMessageType.Info + "," + infoMessage); 
        }
       
        /// <summary>
        /// Stops the simulation, Unity time and sound together. Unpausing restores timeScale to
        /// m_debugTimeMultiplier rather than to 1.
        /// </summary>
        public void Pause(bool pause)
        {
            Simulation.Paused = pause;
            UnityEngine.Time.timeScale = (pause ? 0 : m_debugTimeMultiplier);
            m_paused = pause;

            BattleSound.SetPauseState(pause);
        }

        /// <summary>
        /// Reads the setup in a fixed line order that must match the server. First comes a line of
        /// five words and the random number count, then six setup lines. Then come five lines for
        /// the left side and five for the right: name, PvP rank, crest, portrait and consumable.
        /// </summary>
        public void ProcessServerBattleSetup(TextReader reader)
        {
            bool playTutorial = System.Boolean.Parse(ParsingHelpers.ReadWord(reader));
            int playerCount = int.Parse(ParsingHelpers.ReadWord(reader));
            LocalClientID = int.Parse(ParsingHelpers.ReadWord(reader));
            m_goldAmount = int.Parse(ParsingHelpers.ReadWord(reader));
            m_braceletAmount = int.Parse(ParsingHelpers.ReadWord(reader));
            // ReadLine takes the rest of the first line after the five words read above.
            int randomNumberCount = int.Parse(reader.ReadLine());

            // A single player means PvE against the AI.
            IsPvP = (playerCount > 1);

            BattleSimulationGlobalSetup simulationGlobalSetup = BattleSimulationGlobalSetup.Deserialize(reader.ReadLine());
            BattleSimulationChargeSetup chargeSetup = BattleSimulationChargeSetup.Deserialize(reader.ReadLine());
            BattleSimulationRangeSetup rangeSetup = BattleSimulationRangeSetup.Deserialize(reader.ReadLine());
            BattleSimulationAISetup aiSetup = BattleSimulationAISetup.Deserialize(reader.ReadLine());
            BattleSystemSetup systemSetup = BattleSystemSetup.Deserialize(reader.ReadLine());
            BattleAnimSetup animSetup = BattleAnimSetup.Deserialize(reader.ReadLine());
            m_leftName = reader.ReadLine();

            m_leftPvPRank = PVPRank.Deserialize(reader.ReadLine());
            m_leftCrestConfig = CrestConfig.Deserialize(reader.ReadLine());
            m_leftPortraitConfig = PortraitConfig.Deserialize(reader.ReadLine());
            string leftConsumableName = reader.ReadLine();

            m_rightName = reader.ReadLine();
            m_rightPvPRank = PVPRank.Deserialize(reader.ReadLine());
            m_rightCrestConfig = CrestConfig.Deserialize(reader.ReadLine());
            m_rightPortraitConfig = PortraitConfig.Deserialize(reader.ReadLine());
            string rightConsumableName = reader.ReadLine();

            // The local player name passed in follows the side: the left name for client 0 and the
            // right name otherwise.
            Simulation = new KingdomsBattle.BattleSimulation(false, randomNumberCount, simulationGlobalSetup,
                chargeSetup, rangeSetup, aiSetup, systemSetup, animSetup, leftConsumableName, rightConsumableName,
                null, playTutorial, LocalClientID, (LocalClientID == 0 ? m_leftName : m_rightName), IsPvP);

            // The season comes from the loaded scene name, and falls back to summer when the scene
            // has none.
            SeasonType localSeason = SeasonTypeInfo.GetSeason(UnityEngine.Application.loadedLevelName);
            if (localSeason == SeasonType.None)
            {
                localSeason = SeasonType.Summer;
            }

            // These defaults apply if crest configs are missing. CreateLeftCrest and
            // CreateRightCrest replace them with colours taken from the crests.
            m_leftArmyColour = UnityEngine.Color.red;
            m_rightArmyColour = UnityEngine.Color.blue;

            // Resolves a colour clash. The local player's colour index (attribute 1) stays fixed
            // and only the opponent's is changed. leftIndex holds the local value and rightIndex
            // the opponent's, whichever side each is on.
            if (m_leftCrestConfig != null)
            {
                if (m_rightCrestConfig != null)
                {
                    CrestConfig localColour = (LocalClientID == 0 ? m_leftCrestConfig : m_rightCrestConfig);
                    CrestConfig replaceColour = (LocalClientID == 0 ? m_rightCrestConfig : m_leftCrestConfig);

                    int leftIndex = localColour.AttributeValues[1];
                    int rightIndex = replaceColour.AttributeValues[1];
                    // The first fallback is the opponent's attribute 2. If that also clashes, a
                    // random index is chosen from all colours allowed with the local one. If no
                    // colour is allowed, the attribute 2 value is written anyway.
                    if (!CrestGenerator.IsallowedColourCombo(leftIndex, rightIndex))
                    {
                        rightIndex = replaceColour.AttributeValues[2];
                        
                        if (!CrestGenerator.IsallowedColourCombo(leftIndex, rightIndex))
                        {
                            System.Collections.Generic.List<int> allowablePair = new System.Collections.Generic.List<int>();
                            for (int i = 0; i < CrestGenerator.CrestColourCount; ++i)
                            {
                                if (CrestGenerator.IsallowedColourCombo(leftIndex, i))
                                {
                                    allowablePair.Add(i);
                                }
                            }
                            if (allowablePair.Count > 0)
                            {
                                rightIndex = allowablePair[ UnityEngine.Random.Range(0, allowablePair.Count)];
                            }
                        }

                        replaceColour.AttributeValues[1] = rightIndex;
                    }
                }
            }

            //Workaround to make sure any tutorial crests follow the rules
            if (!IsPvP)
            {
                // Clamps the AI crest into range: attribute 0 becomes at least 1, attribute 3 at
                // least 0, and attribute 5 at most 16, so a 20 becomes 16.
                if (m_rightCrestConfig != null)
                {
                    if (m_rightCrestConfig.AttributeValues[0] == 0)
                    {
                        m_rightCrestConfig.AttributeValues[0] = 1;
                    }

                    if (m_rightCrestConfig.AttributeValues[3] < 0)
                    {
                        m_rightCrestConfig.AttributeValues[3] = 0;
                    }

                    if (m_rightCrestConfig.AttributeValues[5] > 16)
                    {
                        m_rightCrestConfig.AttributeValues[5] = 16;
                    }

                    // Attributes 2 and 4 are rebuilt from attribute 1, and the parity of
                    // randomNumberCount picks their order. With a count of 7 (odd), x goes to
                    // attribute 2 and y to attribute 4. With 8 they swap.
                    int rightCrestIndexColour = m_rightCrestConfig.AttributeValues[1];
                    UnityEngine.Vector2 replacementColours = CrestGenerator.RandomIndexColorsBasedOn(rightCrestIndexColour);
                    if ((randomNumberCount & 1) == 1)
                    {
                        m_rightCrestConfig.AttributeValues[2] = (int)replacementColours.x;
                        m_rightCrestConfig.AttributeValues[4] = (int)replacementColours.y;
                    }
                    else
                    {
                        m_rightCrestConfig.AttributeValues[2] = (int)replacementColours.y;
                        m_rightCrestConfig.AttributeValues[4] = (int)replacementColours.x;
                    }
                }
            }

            // Crest textures are requested before the battlefield view exists. Each crest callback
            // pushes its texture into the view if the view exists when the callback runs, so the
            // textures passed below may still be null.
            CrestCreate();
            // The first argument is true when the local player is on the right.
            BattlefieldView = new BattlefieldView(!(LocalClientID == 0), localSeason, Simulation.Battlefield,
                (LocalClientID == 0 ? SideType.Left : SideType.Right),
                m_leftCrestRenderTexture, m_leftArmyColour, m_leftArmySoldierColour,
                m_rightCrestRenderTexture, m_rightArmyColour, m_rightArmySoldierColour);
                                                            
            // Zeroing the local rotation keeps the 3D UI aligned with the armies after
            // reparenting.
            UI3DGroup.transform.parent = BattlefieldView.ArmiesRootNode;
            UI3DGroup.transform.localRotation = UnityEngine.Quaternion.identity;

            BattleSound = new BattleSound(gameObject, BattlefieldView);
            BattlefieldView.TryPreloadAnimations();

            // The zoom panel is visible, but its button starts inactive.
            m_zoomPanel.Show(true);
            m_zoomPanel.ZoomButton.SetActive(false);

            // The camera starts on the local army with path transitions turned off.
            CameraManager = new BattleCameraManager(this, BattlefieldView, m_zoomPanel.ZoomButton) { State = BattleCameraManager.StateType.MyArmy, AllowPathTransitions = false };

            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.Hide(0.5f);
            }

            // The tutorial needs the camera manager, so it is created last. IsTutorial is true
            // from here on.
            if (playTutorial)
            {
                m_tutorial = new BattleTutorial(this, BattlefieldView, CameraManager);
            }

            // This is queued, so the server hears that setup is done at the next flush in
            // FrameStepUpdate.
            SendClientMessageASAP(BattleClientMessageType.SetupBattleDone.ToString());
        }

        public void IssueOrder(string orderDescription)
        {
            IssueOrder(orderDescription, false);
        }

        /// <summary>
        /// In PvE the order runs at once on the local simulation, with a flag telling whether the
        /// local player is the left army (client 0). In PvP nothing runs locally here. Both cases
        /// queue the order for the server.
        /// </summary>
        public void IssueOrder(string orderDescription, bool isReplayOrder)
        {
            if (!IsPvP)
            {
                //PvP will use server timing, PvA isn't necessarily going to be the same runtime however
                Simulation.ExecuteOrder(orderDescription, LocalClientID == 0, false);
            }

            //Send to the other players
            SendClientMessageASAP(BattleClientMessageType.Order + "," + orderDescription);
        }

        /// <summary>
        /// Disabled buttons are ignored, and clicks reach the phase only during the battle phase.
        /// </summary>
        public override void GlobalOnButtonClicked(UIButton button)
        {
            if (!button.isEnabled)
            {
                return;
            }

            if (m_currentPhase is ClientBattleBattlePhase)
            {
                (m_currentPhase as ClientBattleBattlePhase).OnButtonClicked(button);
            }
        }

        /// <summary>
        /// Undoes OnSurrenderButtonClicked by restoring the non-modal UI and the 3D UI. Does
        /// nothing if the panel is already hidden.
        /// </summary>
        public void CloseSurrenderPanel()
        {
            if (m_surrenderPanel.IsVisible)
            {
                m_surrenderPanel.Hide();
                NGUITools.SetActive(m_nonModalUIRoot, true);
                UI3DGroup.SetActive(true);   
            }
        }

        public void DeselectZoomButton()
        {
            m_zoomPanel.ZoomButton.StopFlash();
        }

        public void IssueSetArmiesWaitTimeOrder(Fixed32 waitTime)
        {
            IssueOrder(BattleOrderType.ArmiesWaitTime + " " + waitTime.Serialize());
        }
        public void IssueEnableAIPlayersOrder(bool enable)
        {
            IssueOrder(BattleOrderType.EnableAIPlayers + " " + enable);
        }

        public void ShowConsumable(ConsumableType consumable)
        {
            m_playersInfoPanel.ShowConsumable(consumable);
        }

        /// <summary>
        /// Reads two consumable lines and turns a missing or empty line into "None". The first line
        /// is set on the enemy army and the second on the local army, which is then shown. An
        /// unknown name makes Enum.Parse throw.
        /// </summary>
        public void ProcessStartBattleServerMessage(StringReader reader)
        {
            string leftConsumableName = reader.ReadLine();
            leftConsumableName = string.IsNullOrEmpty(leftConsumableName) ? "None" : leftConsumableName.Trim();

            string rightConsumableName = reader.ReadLine();
            rightConsumableName = string.IsNullOrEmpty(rightConsumableName) ? "None" : rightConsumableName.Trim();

            ClientArmyModel.EnemyArmy.Consumable = (ConsumableType)System.Enum.Parse(typeof(ConsumableType), leftConsumableName);
            ClientArmyModel.Consumable = (ConsumableType)System.Enum.Parse(typeof(ConsumableType), rightConsumableName);
            ShowConsumable(ClientArmyModel.Consumable);
        }

        protected override void ApplicationQuit()
        {
           
        }
        /// <summary>
        /// LocalClientID is -1 from Initialise until the setup message sets it, and it is reset to
        /// -1 on a server message error.
        /// </summary>
        protected override bool IsConnectedToServer
        {
            get { return LocalClientID >= 0; }
        }
        /// <summary>
        /// Order matters here. CreateSetup must load BattleSettings before its resend interval is
        /// read, and the connect message is queued before the connecting phase starts its timeout.
        /// </summary>
        protected override void Initialise()
        {
            ShowBanners = true;
            PlayerZoomEnabled = true;
            LocalClientID = -1;
            CreateSetup();
            m_loginClient = new BELLATIALoginClient(Client.ClientSettings.LoginBoxAddress);

            m_resendMessageSeconds = BattleSettings.ResendMessageSeconds;

            Initialise(Client.ClientSettings.BattleBoxAddress);
            StartConnectToBattleServer();

            StartPhase(PhaseType.Connecting, Client.ClientSettings.ServerConnectTimeout);
        }

        /// <summary>
        /// Panels are found by name under UIRoot, including inactive ones. The players info panel
        /// is not registered with the panel manager, so it is hidden here and updated separately
        /// each frame.
        /// </summary>
        protected override void InitialiseUI()
        {
            base.InitialiseUI();

            m_panelManager = new BattlePanelManager();

            m_nonModalUIRoot = TransformHelpers.FindIncludingInactive(UIRoot, "NonModal").gameObject;
            
            UI3DGroup = new UnityEngine.GameObject("UI3D");

            UnityEngine.GameObject zoomPanel = TransformHelpers.FindIncludingInactive(UIRoot, "ZoomPanel").gameObject;
            m_zoomPanel = new ZoomBattlePanel(zoomPanel, OnZoomButtonClicked);
            m_panelManager.AddPanel(m_zoomPanel);

            UnityEngine.GameObject surrenderPanel = TransformHelpers.FindIncludingInactive(UIRoot, "SurrenderPanel").gameObject;
            m_surrenderPanel = new SurrenderBattlePanel(surrenderPanel);
            m_surrenderPanel.OnAction += OnSurrenderPanelAction;
            m_panelManager.AddPanel(m_surrenderPanel);

            UnityEngine.GameObject playerInfoPanel = TransformHelpers.FindIncludingInactive(UIRoot, "PlayersInfoPanel").gameObject;
            m_playersInfoPanel = new PlayersInfoPanel(playerInfoPanel, OnSurrenderButtonClicked);
            m_playersInfoPanel.Hide();

            UnityEngine.GameObject outcomePanel = TransformHelpers.FindIncludingInactive(UIRoot, "OutcomePanel").gameObject;
            m_outcomePanel = new OutcomeBattlePanel(outcomePanel);
            m_panelManager.AddPanel(m_outcomePanel);

            m_panelManager.HideAllPanels(null);
        }
        /// <summary>
        /// Each frame polls the login service and processes server messages. Unless a server error
        /// occurred, it then flushes queued client text, updates the camera, phase, tutorial, sound
        /// and panels, and finally handles the exit to the realm.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float addedTime)
        {
            base.FrameStepUpdate(deltaRealtime, addedTime);
            KeepMobileConnectionsAlive();

            if (m_loginClient != null)
            {
                LoginClient.LoginCallResult result = m_loginClient.Update();
                if (result != null)
                {
                    // An empty reply with no operation is retried. Five retries are sent, and the
                    // next empty reply after those reports an error. Any other reply is parsed and
                    // resets the count.
                    if (string.IsNullOrEmpty(result.ReturnValue) && result.LastOperation == LoginClient.OperationType.None)
                    {
                        if (m_getRealmServerAddressRetries < 5)
                        {
                            m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
                            ++m_getRealmServerAddressRetries;
                        }
                        else
                        {
                            OnProcessServerMessageError(LanguageManager.GetLocalizedString(LocalizedStringID.UNABLE_TO_LOAD_REALM));
                        }
                    }
                    else
                    {
                        ParseLoginClientResult(result);
                        m_getRealmServerAddressRetries = 0;
                    }
                }
            }

            // Clamped to 0.1, so a 0.25 second hitch moves the loading panel and camera as if only
            // 0.1 had passed. The phase still gets the full delta.
            float timeSinceLastFrame = UnityEngine.Mathf.Min(0.1f, deltaRealtime);
            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.FramestepUpdate(timeSinceLastFrame);
            }

            ProcessServerMessages(OnProcessServerMessageError);

            // After an error, the battle stops updating and only the loading banner is shown.
            if (m_serverMessageError)
            {
                if (ms_loadingPanel != null)
                {
                    ms_loadingPanel.Show(KingdomsClient.LoadingPanel.IconType.Banner, false);
                }
            }
            else
            {
                // Only one message is in flight at a time. Queued text waits while
                // HasPendingMessage is true and is then sent as one combined message.
                if (!string.IsNullOrEmpty(m_waitingClientMessage) && HasPendingMessage == false)
                {
                    SendClientMessage(m_waitingClientMessage);
                    m_waitingClientMessage = string.Empty;
                }

                if (CameraManager != null)
                {
                    CameraManager.Update(timeSinceLastFrame);
                }

                // While paused, the phase receives real time plus a scaled time of 0.
                float scaledTime = (m_paused ? 0 : deltaRealtime);
                m_currentPhase.Update(deltaRealtime, scaledTime);
                
                if (m_tutorial != null && m_currentPhase is ClientBattleBattlePhase)
                {
                    m_tutorial.Update(deltaRealtime);
                }
                if (BattlefieldView != null)
                {
                    BattleSound.FramestepUpdate(deltaRealtime);
                }
                m_panelManager.FramestepUpdate(deltaRealtime);

                if (m_playersInfoPanel != null)
                {
                    m_playersInfoPanel.FramestepUpdate(deltaRealtime);
                }

                // On the first pass the loading panel is shown if it is hidden. The move to the
                // realm waits until the panel is fully visible, or happens at once when there is
                // no loading panel.
                if (m_mustExitToRealm)
                {
                    if (ms_loadingPanel != null && ms_loadingPanel.IsHidden)
                    {
                        ms_loadingPanel.Show(KingdomsClient.LoadingPanel.IconType.Banner, true);
                    }
                    else if (ms_loadingPanel == null || ms_loadingPanel.IsFullyVisible)
                    {
                        Client.Instance.GotoRealm(null);
                    }
                }
            }
        }
        
        protected override void FrameStepPostUpdate()
        {
            if (BattlefieldView != null)
            {
                BattlefieldView.FrameStepPostUpdate();
            }
        }

        /// <summary>
        /// A message can hold many lines. Each line is a message type, possibly followed by its own
        /// lines, which the handler reads. Blank lines are skipped, and the method returns false on
        /// every path.
        /// </summary>
        protected override bool ProcessServerMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            StringReader reader = new StringReader(message);
            while (true)
            {
                string messageType = reader.ReadLine();
                if (messageType == null)
                {
                    break;
                }

                if (messageType.Length == 0)
                {
                    continue;
                }
                else if (messageType.StartsWith("SESSION"))
                {
                    // SESSION=value and REALM_BOX=value are acted on only while a realm address
                    // request is out. The value taken is the text between the first '=' and any
                    // second '='.
                    if (m_requestingRealmServerAddress)
                    {
                        string[] cSplit = messageType.Split('=');
                        Client.ClientSettings.SessionID = cSplit[1];
                    }
                }
                else if (messageType.StartsWith("REALM_BOX"))
                {
                    if (m_requestingRealmServerAddress)
                    {
                        m_requestingRealmServerAddress = false;

                        string[] cSplit = messageType.Split('=');
                        Client.ClientSettings.RealmBoxAddress = cSplit[1];

                        // Leaving the battle: disconnects from the battle box and resets ack
                        // state. FrameStepUpdate makes the move once the loading panel covers the
                        // screen.
                        WebRequest.Disconnect(Client.ClientSettings.BattleBoxAddress);
                        ResetAcksendReceive();
                        m_mustExitToRealm = true;
                    }
                }
                else
                {
                    // Any exception from parsing the type or handling the message is caught, and
                    // reading carries on with the next line.
                    try
                    {
                        BattleServerMessageType enumType = (BattleServerMessageType)System.Enum.Parse(typeof(BattleServerMessageType), messageType);
                    
                        if (enumType == BattleServerMessageType.LiveOpsMessage)
                        {
                            // The live ops text is either a localized string ID name, matched
                            // ignoring case, or shown as it stands when it is not one.
                            string liveOpsMessage = reader.ReadLine();
                            string local;
                            try
                            {
                                LocalizedStringID stringID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), liveOpsMessage, true);
                                local = LanguageManager.GetLocalizedString(stringID);
                            }
                            catch (System.Exception)
                            {
                                local = liveOpsMessage;
                            }
                            
                            if (!string.IsNullOrEmpty(local))
                            {
                                LiveOpsMessageBar.ShowMessage(local, false, 10f, true);
                            }
                        }
                        else if (!m_currentPhase.ProcessServerMessage(enumType, reader))
                        {
                            // A phase that returns false stops processing of the rest of this
                            // message.
                            break;
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }

            return false;
        }

        protected override void OnFingerDragged(UnityEngine.Vector2 v, int touchID)
        {
            if (CameraManager != null)
            {
                CameraManager.Drag(v);
            }
        }

        /// <summary>
        /// Any touch goes to the phase and hides the message bar.
        /// </summary>
        public override void OnFingerDown(UnityEngine.Vector2 v, int touchID)
        {
            m_currentPhase.OnFingerDown();
            MessageBar.Hide();
        }

        /// <summary>
        /// Only taps count: drags, two-finger touches and any phase other than battle are ignored.
        /// </summary>
        protected override void OnFingerUp(UnityEngine.Vector2 v, int touchID, bool drag)
        {
            if (drag || UnityEngine.Input.touchCount >= 2 || m_currentPhaseType != PhaseType.Battle)
            {
                return;
            }

            m_currentPhase.OnFingerUp(v);
        }

        /// <summary>
        /// Scroll zoom is allowed only in the battle phase and only while PlayerZoomEnabled is set.
        /// </summary>
        protected override void OnFingerScroll(UnityEngine.Vector2 position, float delta)
        {
            if (m_currentPhaseType == PhaseType.Battle && PlayerZoomEnabled)
            {
                CameraManager.ZoomScroll(delta);
            }
        }


        /// <summary>
        /// Login replies go through the same parser, which is how SESSION and REALM_BOX lines reach
        /// ProcessServerMessage.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            ProcessServerMessage(result.ReturnValue);
        }

        /// <summary>
        /// The panel is closed either way, and only a surrender answer is passed on to the phase.
        /// </summary>
        private void OnSurrenderPanelAction(bool surrender)
        {
            CloseSurrenderPanel();
            if (surrender)
            {
                m_currentPhase.TrySurrender();
            }
        }

        
        /// <summary>
        /// Linear search that returns the first button with the ID, or null.
        /// </summary>
        private BattleButton TutorialGetButton(int buttonID)
        {
            foreach (BattleButton b in m_battleButtons)
            {
                if (b.ID == buttonID)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Only buttons whose ID equals the highlighted ID stay clickable, and every other
        /// registered button is disabled.
        /// </summary>
        private void TutorialUpdateButtons()
        {
            foreach (BattleButton b in m_battleButtons)
            {
                b.EnableClicks = (b.ID == m_tutorialHighlightButtonID);
            }
        }

        /// <summary>
        /// Hides the non-modal UI and the 3D UI while the surrender panel is open.
        /// CloseSurrenderPanel restores them.
        /// </summary>
        private void OnSurrenderButtonClicked(UnityEngine.GameObject button)
        {
            NGUITools.SetActive(m_nonModalUIRoot, false);
            UI3DGroup.SetActive(false);
            m_surrenderPanel.Show(true);
        }

        /// <summary>
        /// The old phase is destroyed before the new one is built. m_currentPhaseType is set only
        /// at the end, so a phase constructor still sees the previous type.
        /// </summary>
        private void StartPhase(PhaseType newPhase, float duration)
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.Destroy();
                m_currentPhase = null;
            }
            switch (newPhase)
            {
                case PhaseType.Connecting:
                    m_currentPhase = new ClientBattleConnectingPhase(this, m_panelManager, duration);
                    break;
                case PhaseType.Consumables:
                    // The connect timer is reset when consumable picking begins. The phase gets
                    // the currency amounts and a flag that is false in the tutorial.
                    ResetTimeSinceConnect();
                    m_currentPhase = new ClientBattleConsumablesPhase(this, m_panelManager, m_zoomPanel.ZoomButton, duration, m_goldAmount, m_braceletAmount, !IsTutorial);
                    break;
                case PhaseType.Battle:
                    m_currentPhase = new ClientBattleBattlePhase(this, m_panelManager, m_outcomePanel, duration);
                
                    // Portraits are shown only when a left name was received.
                    if (!string.IsNullOrEmpty(m_leftName))
                    {
                        ShowPortraits();
                    }

                    ShowConsumable(ClientArmyModel.Consumable);
                    m_zoomPanel.ZoomButton.SetActive(false);
                    break;
                case PhaseType.Victory:
                    m_currentPhase = new ClientBattleVictoryPhase(this, m_panelManager, m_outcomePanel, 
                            m_pveVictoryTimestep, m_winningClientID, m_surrenderClientID, m_sendPvEOutcomeMessage, m_experience);
                    ShowConsumable(ConsumableType.None);
                    break;
            }
            // Keeps the tutorial pointed at the new phase.
            if (m_tutorial != null)
            {
                m_tutorial.CurrentPhase = m_currentPhase;
            }
            m_currentPhaseType = newPhase;
        }

        /// <summary>
        /// The local player is always passed first, so client 1 gets the right side's name,
        /// texture, rank and colour in the first slots.
        /// </summary>
        private void ShowPortraits()
        {
            if (IsPvP)
            {
                if (LocalClientID == 0)
                {
                    m_playersInfoPanel.ShowPvPPortraits(m_leftName, m_rightName, 
                                                        m_leftPortraitRenderTexture, m_rightPortraitRenderTexture,
                                                        m_leftPvPRank.Rank,          m_rightPvPRank.Rank,
                                                        m_leftPvPRank.MedalIndex,    m_rightPvPRank.MedalIndex, 
                                                        m_leftArmyColour,            m_rightArmyColour);
                }
                else
                {
                    m_playersInfoPanel.ShowPvPPortraits(m_rightName, m_leftName, 
                                                        m_rightPortraitRenderTexture, m_leftPortraitRenderTexture,
                                                        m_rightPvPRank.Rank,          m_leftPvPRank.Rank,
                                                        m_rightPvPRank.MedalIndex,    m_leftPvPRank.MedalIndex, 
                                                        m_rightArmyColour,            m_leftArmyColour);
                }

            }
            else
            {
                // AI tier 3 gives index 2 and "BA_panel_rank3_icon". Tier 0 or below clamps to
                // index 0.
                int tribeIndex = System.Math.Max(0, BattlefieldView.RightArmy.Model.AITier - 1); //First AITier is 1
                string pvpRankSpriteName = GetRankSpriteName(tribeIndex);

                // The AI name is used as a localization key, and the right crest texture is passed
                // in place of a portrait.
                string localization = LanguageManager.GetLocalizedString(m_rightName);
                m_playersInfoPanel.ShowPvEPortrait(m_leftName, localization, m_leftArmyColour, m_rightArmyColour, m_leftPortraitRenderTexture, m_rightCrestRenderTexture, pvpRankSpriteName);
            }

            // Lets portrait texture callbacks redraw the panel when they finish.
            m_showingPortraits = true;
        }
        /// <summary>
        /// Zooms out with a large scroll of -1000, then hides the zoom button.
        /// </summary>
        private void OnZoomButtonClicked(UnityEngine.GameObject button)
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.OnZoomButtonClicked();
            }

            CameraManager.ZoomScroll(-1000);
            m_zoomPanel.ZoomButton.SetActive(false);
        }

        /// <summary>
        /// Marks the client disconnected. An error in the victory phase with no realm request out
        /// goes to the realm and keeps the frame loop running. Any other error stops updates and
        /// returns to login.
        /// </summary>
        private void OnProcessServerMessageError(string message)
        {
            LocalClientID = -1;
            if (m_requestingRealmServerAddress)
            {
                m_serverMessageError = true;
                ReturnToLogin(message);  
            }
            else if (m_currentPhaseType == PhaseType.Victory)
            {
                m_serverMessageError = false;
                // failed to respond to victory message; go back to the realm
                StartRealm();
            }
            else
            {
                m_serverMessageError = true;
                ReturnToLogin(message);
            }
        }

        /// <summary>
        /// Ignored while a request is out or an exit is already set, so repeated calls send one
        /// request.
        /// </summary>
        private void StartRealm()
        {
            if (!m_requestingRealmServerAddress && !m_mustExitToRealm)
            {
                m_requestingRealmServerAddress = true;
                m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
            }
        }

        /// <summary>
        /// Loads the five settings prefabs once, while BattleSettings is null, and parents them
        /// under the scene object named ClientSettings.
        /// </summary>
        private static void CreateSetup()
        {
            if (BattleSettings == null)
            {
                UnityEngine.GameObject clientSettingsHolder = UnityEngine.GameObject.Find("ClientSettings");
                UISettings = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("ClientSharedUISettings"))).GetComponent<ClientSharedUISetup>();

                BattleSettings = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Battle/ClientBattleSettings"))).GetComponent<ClientBattleSetup>();
                BattleWindSettings = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Battle/ClientBattleWindSettings"))).GetComponent<ClientBattleWindSetup>();

                WindSettings = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Battle/ClientWindSettings"))).GetComponent<ClientWindSetup>();
                CameraSettings = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Battle/ClientBattleCameraSettings"))).GetComponent<ClientBattleCameraSetup>();

                UISettings.gameObject.transform.parent = clientSettingsHolder.transform;
                BattleSettings.gameObject.transform.parent = clientSettingsHolder.transform;
                BattleWindSettings.gameObject.transform.parent = clientSettingsHolder.transform;
                WindSettings.gameObject.transform.parent = clientSettingsHolder.transform;
                CameraSettings.gameObject.transform.parent = clientSettingsHolder.transform;
            }
        }

        /// <summary>
        /// Queued with the encrypted realm info, so it goes out at the first flush in
        /// FrameStepUpdate.
        /// </summary>
        private void StartConnectToBattleServer()
        {
            SendClientMessageASAP(BattleClientMessageType.Connect + "," + Client.ClientSettings.EncryptedRealmInfo);
        }
        /// <summary>
        /// Null messages are dropped.
        /// </summary>
        private void ShowMessage(string message, float extraTime = 0)//Default time
        {
            if (message != null)
            {
                MessageBar.ShowMessage(message, false, extraTime, true);
            }
        }

        /// <summary>
        /// Soldier and banner colours both come from the crest, with alpha forced to 1. If the
        /// battlefield view already exists, both crest textures are pushed to it, and one may still
        /// be null if its callback has not run.
        /// </summary>
        private UnityEngine.RenderTexture CreateLeftCrest()
        {
            m_leftArmySoldierColour = CrestGenerator.PrimarySoldierColour(m_leftCrestConfig.AttributeValues);
            m_leftArmySoldierColour.a = 1;
            m_leftArmyColour = CrestGenerator.PrimaryColour(m_leftCrestConfig.AttributeValues);
            m_leftArmyColour.a = 1;
            m_leftCrestRenderTexture = CrestGenerator.CreateRenderTexture(256, 256, true);
            CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_leftCrestConfig.AttributeValues, m_leftCrestRenderTexture, false);
            if (BattlefieldView != null)
            {
                BattlefieldView.SetCrestTexture(m_leftCrestRenderTexture, m_rightCrestRenderTexture);
            }

            return m_leftCrestRenderTexture;
        }

        /// <summary>
        /// Works like CreateLeftCrest, except the right texture also has mipmaps turned on.
        /// </summary>
        private UnityEngine.RenderTexture CreateRightCrest()
        {
            m_rightArmySoldierColour = CrestGenerator.PrimarySoldierColour(m_rightCrestConfig.AttributeValues);
            m_rightArmySoldierColour.a = 1;
            m_rightArmyColour = CrestGenerator.PrimaryColour(m_rightCrestConfig.AttributeValues);
            m_rightArmyColour.a = 1;
            m_rightCrestRenderTexture = CrestGenerator.CreateRenderTexture(256, 256, true);
            m_rightCrestRenderTexture.generateMips = true;
            m_rightCrestRenderTexture.useMipMap = true;
            CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_rightCrestConfig.AttributeValues, m_rightCrestRenderTexture, false);

            if (BattlefieldView != null)
            {
                BattlefieldView.SetCrestTexture(m_leftCrestRenderTexture, m_rightCrestRenderTexture);
            }

            return m_rightCrestRenderTexture;
        }

        /// <summary>
        /// If portraits are already on screen, they are redrawn so the new texture appears.
        /// </summary>
        private UnityEngine.RenderTexture CreateLeftPortrait()
        {
            m_leftPortraitRenderTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
            PortraitGenerator.RenderPortrait(m_leftPortraitConfig.AttributeValues, m_leftPortraitRenderTexture);

            if (m_showingPortraits)
            {
                ShowPortraits();
            }

            return m_leftPortraitRenderTexture;
        }

        /// <summary>
        /// Works like CreateLeftPortrait, for the right side.
        /// </summary>
        private UnityEngine.RenderTexture CreateRightPortrait()
        {
            m_rightPortraitRenderTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
            PortraitGenerator.RenderPortrait(m_rightPortraitConfig.AttributeValues, m_rightPortraitRenderTexture);

            if (m_showingPortraits)
            {
                ShowPortraits();
            }

            return m_rightPortraitRenderTexture;
        }

        /// <summary>
        /// Soldier colours default to the army colours for the case where no crests are made.
        /// Crests are made only when both configs exist, and a portrait is made for each config
        /// that exists, all through the active battle's dynamic texture manager.
        /// </summary>
        private void CrestCreate()
        {
            m_leftArmySoldierColour = m_leftArmyColour;
            m_rightArmySoldierColour = m_rightArmyColour;

            ClientBattle battle = Client.Instance.ActiveComponent as ClientBattle;
            if (m_leftCrestConfig != null && m_rightCrestConfig != null)
            {
                battle.DynamicTextureManager.CreateTexture(CreateLeftCrest);
                battle.DynamicTextureManager.CreateTexture(CreateRightCrest);
            }

            if (m_leftPortraitConfig != null)
            {
                battle.DynamicTextureManager.CreateTexture(CreateLeftPortrait);
            }

            if (m_rightPortraitConfig != null)
            {
                battle.DynamicTextureManager.CreateTexture(CreateRightPortrait);
            }
        }

        /// <summary>
        /// Each texture is nulled after it is freed, so a second call frees nothing twice.
        /// </summary>
        private void CrestDestroy()
        {
            if (m_leftCrestRenderTexture != null)
            {
                CrestGenerator.Destroy(m_leftCrestRenderTexture);
                m_leftCrestRenderTexture = null;
            }

            if (m_rightCrestRenderTexture != null)
            {
                CrestGenerator.Destroy(m_rightCrestRenderTexture);
                m_rightCrestRenderTexture = null;
            }

            if (m_leftPortraitRenderTexture != null)
            {
                PortraitGenerator.Destroy(m_leftPortraitRenderTexture);
                m_leftPortraitRenderTexture = null;
            }

            if (m_rightPortraitRenderTexture != null)
            {
                PortraitGenerator.Destroy(m_rightPortraitRenderTexture);
                m_rightPortraitRenderTexture = null;
            }
        }

        /// <summary>
        /// IDs matched against BattleButton.ID by the tutorial highlighting.
        /// </summary>
        public const int UnitOptionsChangeSlotButtonID = 1;
        public const int UnitOptionsStartRangeButtonID = 2;
        public const int UnitOptionsTauntButtonID = 3;
        public const int TakeAimPowerButtonID = 4;
        public const int UnitOptionsActiveSkillButtonID = 5;

        /// <summary>
        /// Per-side data from the setup message: left is client 0, and right is any other ID.
        /// </summary>
        private string m_leftName;
        private PVPRank m_leftPvPRank;
        private UnityEngine.Color m_leftArmyColour;
        private UnityEngine.RenderTexture m_leftCrestRenderTexture;
        private UnityEngine.RenderTexture m_leftPortraitRenderTexture;
        private string m_rightName;
        private PVPRank m_rightPvPRank;
        private UnityEngine.Color m_rightArmyColour;
        private UnityEngine.RenderTexture m_rightCrestRenderTexture;
        private UnityEngine.RenderTexture m_rightPortraitRenderTexture;
        private CrestConfig m_leftCrestConfig;
        private PortraitConfig m_leftPortraitConfig;
        private CrestConfig m_rightCrestConfig;
        private PortraitConfig m_rightPortraitConfig;
        
        /// <summary>
        /// While true, FrameStepUpdate skips the battle update and shows the loading banner.
        /// </summary>
        private bool m_serverMessageError = false;

        //Soldier colours dictate their drop shadow which need to be different from the crest colours, Banners will still use crest colours
        private UnityEngine.Color m_leftArmySoldierColour;
        private UnityEngine.Color m_rightArmySoldierColour;
        /// <summary>
        /// True between ShowPortraits and HidePortraits. Portrait callbacks use it to decide
        /// whether to redraw.
        /// </summary>
        private bool m_showingPortraits = false;

        // Tutorial
        private BattleTutorial m_tutorial = null;
        /// <summary>
        /// ID of the button that is clickable during tutorial highlighting, set to -1 by
        /// TutorialStartHighlighting.
        /// </summary>
        private int m_tutorialHighlightButtonID = 0;
        private bool m_tutorialButtonHighlighting = false;

        /// <summary>
        /// Login service client, polled each frame and used for realm address requests.
        /// </summary>
        private LoginClient m_loginClient = null;
        /// <summary>
        /// Count of consecutive empty login replies, reset by any non-empty one.
        /// </summary>
        private int m_getRealmServerAddressRetries = 0;
    }
}
