/*
 * Tracks which in-game UI panel is on screen and decides whether a request to show another may go
 * ahead. Two slots hold the current panel, a normal one and an overlay stacked above it, and the
 * overlay counts as active when both are set. TryShowPanel is the gate every show request passes
 * through, and HidePanel is the way out. Panels report their transitions through the OnPanel
 * callbacks, which keep the modal and transitioning sets that gate cell selection and dismissal.
 * FrameStepUpdate, run each frame, retries queued modals, keeps the heads-up panels in step with
 * the selected cell and drives the panel updates.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Extends PanelManager, whose m_panels dictionary holds one panel per GamePanelType and whose
    /// GetPanel hands them out; CreatePanel below builds this game's panel classes for those types.
    /// </summary>
    public class GamePanelManager : PanelManager
    {
        /// <summary>
        /// The current non-overlay panel. It stays set underneath while an overlay is shown, and
        /// HidePanel clears it when a non-overlay panel is hidden.
        /// </summary>
        private GamePanel                _activeNormalPanel;
        /// <summary>
        /// The current overlay panel. While it is set, ActivePanel returns it, so hiding it
        /// uncovers whatever _activeNormalPanel holds.
        /// </summary>
        private GamePanel                _activeOverlayPanel;
        /// <summary>
        /// Set by OnPanelFinishedHiding when a modal finishes hiding. FrameStepUpdate's modal loop
        /// stops after the panel it was updating and clears the flag, because the modal set has
        /// just changed under it.
        /// </summary>
        private bool                     _breakModalUpdates;
        /// <summary>
        /// Written by TryShowTutorialAdvisor, reset to None by HideAdvisor, and read by
        /// UpdateAdvisorPanel, which only acts in Instruction mode.
        /// </summary>
        private AdvisorPanelMode         _advisorPanelMode;
        /// <summary>
        /// Object found under the UI root in the constructor. Its layer is moved between NGUI and
        /// NGUI2 to match the layer the active panel uses.
        /// </summary>
        private readonly GameObject      _goRender2Texture;

        public delegate void ModalResponseCallback(ModalResponse response);

        private static Dictionary<string, int> _chosenLanguages;

        /// <summary>
        /// Non-overlay modal panels, from when they start showing until they finish hiding. A
        /// non-empty set is what HasActiveModalPanel reports, so overlay modals never block cell
        /// selection or dismissal through it.
        /// </summary>
        private readonly HashSet<GamePanel>               _modalUpdatables   = new HashSet<GamePanel>();
        /// <summary>
        /// Cell options panels between OnPanelStartShowing and OnPanelFinishedHiding.
        /// </summary>
        private readonly List<GamePanel>                  _optionsUpdatables = new List<GamePanel>();
        /// <summary>
        /// Panels in the middle of showing or hiding. IsButtonPanelTransitioning searches these so
        /// a button can be checked against a panel that is still animating.
        /// </summary>
        private readonly List<GamePanel>                  _transitioningPanels = new List<GamePanel>();
        /// <summary>
        /// Modal panels that could not be shown yet, keyed by type, with the initialiser to apply
        /// later. FrameStepUpdate retries one per frame once no modal is showing, and a successful
        /// TryShowPanel for the type drops its entry. With one entry per type, a second request for
        /// a type already queued is not added.
        /// </summary>
        private readonly Dictionary<GamePanelType, GamePanelInitialiser> m_pendingModalPanels = new Dictionary<GamePanelType, GamePanelInitialiser>();
        
        public GamePanelManager(UIManager uiManager, ClientRealm clientRealm, ClientRealmState clientRealmState) : base(clientRealm.DynamicTextureManager) 
        {
            // The three realm references are assigned before GetPanel runs below, so the
            // construction options panel is obtained only once the manager has them.
            UIManager = uiManager;
            ClientRealm = clientRealm;
            ClientRealmState = clientRealmState;
    
            GetPanel(GamePanelType.ConstructionOptionsPanel);
            // Transform.Find returns null when the path is missing, and the constructor then fails
            // on .gameObject.
            _goRender2Texture = ClientComponent.UIRoot.Find("UICamera/Render2Texture").gameObject;
        }

        /// <summary>
        /// The overlay wins when both slots are set, so callers see the panel drawn on top. The
        /// result is null only when both slots are empty.
        /// </summary>
        public GamePanel ActivePanel         { get { return _activeOverlayPanel ?? _activeNormalPanel; } }
        public override bool AreOptionsPanelsVisible 
        {
            get 
            { 
                // Only the game menu and game options panels count, and only while one of them is
                // the active panel.
                return ActivePanelType == GamePanelType.GameMenuPanel || 
                    ActivePanelType == GamePanelType.GameOptionsPanel; 
            }
        }

        public bool ActivePanelIsOverlay     { get { return _activeOverlayPanel != null; } }
        
        public SelectionOptionsPanel  ActiveOptionsPanel { get; set; }
        /// <summary>
        /// Any non-zero value makes FrameStepUpdate hide the top, realm menu, cell info, user info
        /// and both small advisor panels each frame. Zero lets it show them again.
        /// </summary>
        public int ExclusivePanel { get; set; }

        public bool IsSeasonPanelVisible     { get { return ActivePanelType == GamePanelType.SeasonInfoPanel; } }

        private SetupsPanelGroup SetupsPanelGroup
        {
            get { return (SetupsPanelGroup)GetPanel(GamePanelType.SetupsPanelGroupPanel); }
        }

        public bool IsBattlePanelVisible
        {
            get
            {
                // True only when one of the three battle panels is the active panel, not merely
                // visible.
                return ActivePanelType == GamePanelType.BattleTypePanel ||
                    ActivePanelType == GamePanelType.MissionsBattlePanel ||
                    ActivePanelType == GamePanelType.QuestBattlePanel;
            }
        }

        public UIManager UIManager { get; private set; }
        public ClientRealm ClientRealm { get; private set; }
        public ClientRealmState ClientRealmState { get; private set; }

        /// <summary>
        /// Returns None when neither slot holds a panel, so comparisons against a panel type need
        /// no null check.
        /// </summary>
        public GamePanelType ActivePanelType { get { return ActivePanel != null ? ActivePanel.PanelType : GamePanelType.None; } }
        /// <summary>
        /// Each typed accessor casts GetPanel's result for its type. CreatePanel builds the
        /// matching class for each of these types, so the casts line up.
        /// </summary>
        public QuestsInfoPanel QuestsInfoPanel { get { return (QuestsInfoPanel)GetPanel(GamePanelType.QuestsInfoPanel); } }

        public ConstructionPopupPanel ConstructionPopupPanel { get { return (ConstructionPopupPanel)GetPanel(GamePanelType.ConstructionPopupPanel); } }
        public TopPanel TopPanel { get { return (TopPanel)GetPanel(GamePanelType.TopPanel); } }
        public CellInfoPanel CellInfoPanel { get { return (CellInfoPanel)GetPanel(GamePanelType.CellInfoPanel); } }
        public RealmMenuPanel RealmMenuPanel { get { return (RealmMenuPanel)GetPanel(GamePanelType.RealmMenuPanel); } }
        public ConstructionOptionsPanel ConstructionOptionsPanel { get { return (ConstructionOptionsPanel)GetPanel(GamePanelType.ConstructionOptionsPanel); } }
        public StructureOptionsPanel StructureOptionsPanel { get { return (StructureOptionsPanel)GetPanel(GamePanelType.StructureOptionsPanel); } }
        public GrazerOptionsPanel GrazerOptionsPanel { get { return (GrazerOptionsPanel)GetPanel(GamePanelType.GrazerOptionsPanel); } }
        private AdvisorSmallPanel AdvisorSmallPanel { get { return (AdvisorSmallPanel)GetPanel(GamePanelType.AdvisorSmallPanel); } }
        private AdvisorVerySmallPanel AdvisorVerySmallPanel { get { return (AdvisorVerySmallPanel)GetPanel(GamePanelType.AdvisorVerySmallPanel); } }
        private UserInfoPanel UserInfoPanel { get { return (UserInfoPanel)GetPanel(GamePanelType.UserInfoPanel); } }
   
        public FinancesPanelGroupTabType CurrentFinancePanelGroupTab
        {
            get
            {
                // Returns None unless the finances group exists and has a visible child panel. The
                // setups and records tab getters below follow the same pattern.
                return IsFinancePanelGroupVisible ? ((FinancesPanelGroup)GetPanel(GamePanelType.FinancesPanelGroupPanel)).CurrentTab : FinancesPanelGroupTabType.None;
            }
        }
        public SetupsPanelGroupTabType CurrentSetupsPanelGroupTab
        {
            get
            {
                return IsSetupsPanelGroupVisible ? ((SetupsPanelGroup)GetPanel(GamePanelType.SetupsPanelGroupPanel)).CurrentTab : SetupsPanelGroupTabType.None;
            }
        }

        public bool IsFinancePanelGroupVisible
        {
            // m_panels is checked first, so asking never goes through GetPanel for a group that
            // has not been made. A group that exists counts only while one of its panels is
            // visible.
            get { return m_panels.ContainsKey(GamePanelType.FinancesPanelGroupPanel) && ((FinancesPanelGroup)GetPanel(GamePanelType.FinancesPanelGroupPanel)).HasVisiblePanel; }
        }

        public RecordsPanelGroupTabType CurrentRecordsPanelGroupTab
        {
            get
            {
                return IsRecordsPanelGroupVisible ? ((RecordsPanelGroup)GetPanel(GamePanelType.RecordsPanelGroupPanel)).CurrentTab : RecordsPanelGroupTabType.None;
            }
        }
   
        public bool IsSetupsPanelGroupVisible
        {
            // Same existence check as the finances group, applied to the setups group.
            get { return m_panels.ContainsKey(GamePanelType.SetupsPanelGroupPanel) && ((SetupsPanelGroup)GetPanel(GamePanelType.SetupsPanelGroupPanel)).HasVisiblePanel; }
        }

        public bool IsRecordsPanelGroupVisible
        {
            get { return m_panels.ContainsKey(GamePanelType.RecordsPanelGroupPanel) && ((RecordsPanelGroup)GetPanel(GamePanelType.RecordsPanelGroupPanel)).HasVisiblePanel; }
        }

        public bool IsPanelVisible(GamePanelType panelType)
        {
            // True when the type is the active panel, or when a panel of that type already exists
            // and is visible on its own, as the heads-up panels are. Types never obtained return
            // false without GetPanel being called.
            return this.ActivePanelType == panelType || (m_panels.ContainsKey(panelType) && GetPanel(panelType).IsVisible);
        }

        public bool ConstructionPopupActive
        {
            // Counts the popup as active while its show transition runs, as well as once it is
            // fully visible.
            get { return ConstructionPopupPanel.IsBeingShown || ConstructionPopupPanel.IsVisible; }
        }

        public void OnAddFriendStatusChanged(string playerName, AddFriendStatus status)
        {
            // A None status is ignored; any other status is passed to the friends setup panel
            // together with the player's name.
            if (status != AddFriendStatus.None)
            {
                ((FriendsSetupPanel)GetPanel(GamePanelType.FriendsSetupPanel)).SetupForFriendResponse(playerName, status);
            }
        }

        public override void OnAcceptTermsAndConditions()
        {
            // The base handling runs before the registration panel is told.
            base.OnAcceptTermsAndConditions();
            ((RegistrationPanel)GetPanel(GamePanelType.RegistrationPanel)).OnAcceptTermsAndConditions();
        }

        public override void OnExitTermsAndConditions()
        {
            ((RegistrationPanel)GetPanel(GamePanelType.RegistrationPanel)).OnExitTermsAndConditions();
        }

        public bool IsPanelButton(GameObject gameObject)
        {
            // Returns true as soon as TransformHelpers.HasParent reports a match between the
            // object's transform and any panel's root transform. Only the hierarchy is checked,
            // not the component type.
            foreach (GamePanel panel in m_panels.Values)
            {
                if (TransformHelpers.HasParent(gameObject.transform, panel.GameObject.transform))
                {
                    return true;
                }
            }

            return false;
        }

        public void PostRealmDeserialization(int ackID, bool first)
        {
            // On the first pass, every panel gets FirstPostRealmDeserialization. Later passes
            // notify the active panel, then the active options panel, then every other visible
            // non-modal panel; excluding those two from the loop keeps either from being told
            // twice. A modal panel hears of the update only when it is the active one.
            if (first)
            {
                FirstPostRealmDeserialization();
            }
            else
            {
                TryShowUserInfoPanel();

                if (ActivePanel != null)
                {
                    ActivePanel.PostRealmDeserialization(ackID);
                }

                if (ActiveOptionsPanel != null)
                {
                    ActiveOptionsPanel.PostRealmDeserialization(ackID);
                }

                foreach (GamePanel panel in m_panels.Values)
                {
                    if (!panel.IsModal && panel.IsVisible && panel != ActiveOptionsPanel && panel != ActivePanel)
                    {
                        panel.PostRealmDeserialization(ackID);
                    }
                }
            }
        }
  
        public void UpdateUserAvatar(PortraitConfig avatarPortraitConfig)
        {
            UserInfoPanel.UpdateAvatar(avatarPortraitConfig);
        }

        /// <summary>
        /// Instruction hints live in the two small panels, while story, quest and registration
        /// hints use the full advisor panel, if it has been made. The mode is reset to None
        /// whatever was passed in.
        /// </summary>
        public void HideAdvisor(AdvisorPanelMode mode)
        {
            switch (mode)
            {
                case AdvisorPanelMode.Instruction:
                    AdvisorSmallPanel.Hide(false);
                    AdvisorVerySmallPanel.Hide(false);
                    break;
                case AdvisorPanelMode.Story:
                case AdvisorPanelMode.Quest:
                case AdvisorPanelMode.Registration:
                    if (m_panels.ContainsKey(GamePanelType.AdvisorPanel))
                    {
                        m_panels[GamePanelType.AdvisorPanel].Hide(false);
                    }
                    break;
            }

            _advisorPanelMode = AdvisorPanelMode.None;
        }
  
        public void UpdateAdvisorPanel()
        {
            // Only Instruction mode is handled. If the small advisor is up but
            // TutorialAdvisorPanelToUse now picks the very small one, for example because the
            // setups group has opened, its text is moved to the very small panel. While the small
            // panel's object stays active, its focus follows whether the camera can be controlled.
            if (_advisorPanelMode == AdvisorPanelMode.Instruction)
            {
                if(AdvisorSmallPanel.IsVisible && TutorialAdvisorPanelToUse != AdvisorSmallPanel)
                {
                    AdvisorSmallPanel.Hide(false);
                    AdvisorVerySmallPanel.Setup(AdvisorSmallPanel.Text, false);
                    AdvisorVerySmallPanel.Show(false);
                }

                if(NGUITools.GetActive(AdvisorSmallPanel.GameObject))
                {
                    AdvisorSmallPanel.UpdateFocus(ClientRealmState.CameraControllable);
                }
            }
        }
  
        public void ShowSetupsPanelGroupTabs(bool show)
        {
            SetupsPanelGroup.ShowTabs(show);
        }
  
        public void HideSelectedCellOptionsPanel()
        {
            // Clearing the reference after hiding means FrameStepUpdate's reshow branch skips it,
            // since that branch needs a non-null ActiveOptionsPanel.
            if (ActiveOptionsPanel != null)
            {
                ActiveOptionsPanel.Hide(false);
                ActiveOptionsPanel = null;
            }
        }


        public override void HideAllPanels()
        {
            // Each pass hides whichever slot ActivePanel reads, the overlay first and then the
            // normal panel. With both slots set, the loop runs twice and then stops.
            while (ActivePanel != null)
            {
                HideCurrentPanel();
            }
        }

        public void HidePanel(GamePanelType panelType)
        {
            // The active panel is checked first. Otherwise only panels in _modalUpdatables are
            // searched, so a visible non-modal panel that is not active is not hidden by this
            // call.
            if (ActivePanel != null && ActivePanel.PanelType == panelType) 
            {
                HideCurrentPanel();
                return;
            }

            foreach(GamePanel panel in _modalUpdatables)
            {
                if (panel.PanelType == panelType)
                {
                    HidePanel(panel);
                    // Breaking right after the hide also ends the enumeration of the set before
                    // anything else reads it.
                    break;
                }
            }
        }

        public override void HideCurrentPanel()
        {
            if (ActivePanel != null) 
            {
                HidePanel(ActivePanel);
            }
        }

        /// <summary>
        /// Common path for hiding a panel by instance. It resets layers if the panel is active,
        /// tells the realm state when registration closes, resets the options panel when a normal
        /// panel goes, marks the panel as transitioning, then hides it.
        /// </summary>
        private void HidePanel(GamePanel panel)
        {
            if (panel == ActivePanel)
            {
                // Puts both input and visibility back on the NGUI layer alone, which also leaves
                // out the NGUI2 layer an overlay added.
                UICamera.VisibleLayer = UICamera.InputLayer = "NGUI";
                _goRender2Texture.layer = LayerMask.NameToLayer("NGUI");
            }

            if (panel.PanelType == GamePanelType.RegistrationPanel)
            {
                ClientRealmState.OnRegistrationPanelClosed();
            }

            if (!panel.IsOverlay)
            {
                UIManager.ResetOptionsPanel();
            }

            // Added before Hide is called, so IsButtonPanelTransitioning sees the panel for the
            // whole hide.
            if (!_transitioningPanels.Contains(panel))
            {
                _transitioningPanels.Add(panel);
            }

            panel.RemoveUnlockHighlight();
            panel.Hide(false);

            // The slot cleared is the one matching the panel's kind, whether or not this panel was
            // the one stored in it.
            if (panel.IsOverlay)
            {
                _activeOverlayPanel = null;
            }
            else
            {
                _activeNormalPanel = null;
            }
        }

        public static string GetPowerName(PowerType powerType)
        {
            // Both helpers turn a power type into display text through its localized string id and
            // the client's language manager.
            LocalizedStringID nameLocID = PowerTypeInfo.GetNameLocalizedStringID(powerType);
            return Client.Instance.LanguageManager.GetLocalizedString(nameLocID);
        }

        public static string GetPowerDescriptionText(PowerType powerType)
        {
            LocalizedStringID descriptionLocID = PowerTypeInfo.GetDescriptionLocalizedStringID(powerType);
            return Client.Instance.LanguageManager.GetLocalizedString(descriptionLocID);
        }

        //--------------------------------
        // General Panels
        //--------------------------------

        public void TryShowAcceptConditionsPanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> agreementOrder)
        {
            TryShowPanel(GamePanelType.AcceptConditionsPanel, new AcceptConditionsPanelInitialiser(agreementOrder));
        }

        public bool TryShowDemolishPanel(DemolishPanelInitialiser initialiser)
        {
            // The TryShow wrappers build the panel's initialiser and return TryShowPanel's result.
            // That result is false when the panel is already active, when the current panel can't
            // be dismissed, or when the initialiser declines.
            return TryShowPanel(GamePanelType.DemolishPanel, initialiser);
        }

        public bool TryShowRateUsPanel(bool fromGameOptions)
        {
            return TryShowPanel(GamePanelType.RateUsPanel, new RateUsPanelInitialiser(fromGameOptions));
        }

        public bool TryShowSeasonChangePanel(SeasonType season)
        {
            return TryShowSeasonsPanelGroupPanel();
        }

        public bool TryShowConfirmDestroyCraftItemPanel(ConfirmDestroyCraftingItemPanelInitialiser initialiser)
        {
            // Uses the shared confirmation panel; the initialiser supplies the content, as with
            // the disband confirmation further down.
            return TryShowPanel(GamePanelType.ConfirmationPanel, initialiser);
        }

        public void TryShowFriendlyDuelRequest(int friendID, int duration)
        {
            TryShowPanel(GamePanelType.FriendlyDuelRequestPanel, new FriendlyDuelRequestPanelnitialiser(friendID, duration));
        }

        public void TryShowFriendlyDuelConfirm(int friendID, int duration)
        {
            TryShowPanel(GamePanelType.FriendlyDuelConfirmPanel, new FriendlyDuelConfirmPanelnitialiser(friendID, duration));
        }
  
        public bool TryShowCraftingMenuPanel(GridCell cell)
        {
            return TryShowPanel(GamePanelType.CraftingMenuPanel, new CraftingMenuPanelInitialiser(cell));
        }

        public bool TryShowCraftingItemMenuPanel(GridCell cell, CraftingItemType itemType = CraftingItemType.None, int itemIndex = 0, 
                                                 MilitaryConfig.Unit unit = null, GridCell selectUnitCell = null)
        {
            // The optional arguments default to no item, index zero and no unit or selection cell,
            // and all of them go to the initialiser as given.
            return TryShowPanel(GamePanelType.CraftingItemPanel, new CraftingItemPanelInitialiser(cell, itemType, itemIndex, unit, selectUnitCell));
        }

        public void TryShowEquipmentCraftingResultPanel(GridCell cell)
        {
            TryShowPanel(GamePanelType.EquipmentCraftingResultPanel, new EquipmentCraftingResultPanelInitialiser(cell));
        }

        public void TryShowSellCraftingItemPanel(GridCell cell)
        {
            TryShowPanel(GamePanelType.SellCraftingItemPanel, new SellCraftingItemPanelInitialiser(cell));
        }

        public void TryShowCraftingResultPanel(GridCell cell)
        {
            TryShowPanel(GamePanelType.CraftingResultPanel, new CraftingResultPanelInitialiser(cell));
        }

        public void TryShowCraftingFailedPanel(GridCell cell)
        {
            TryShowPanel(GamePanelType.CraftingFailedPanel, new CraftingFailedPanelInitialiser(cell));
        }

        public bool TryShowKingsPathPanel(int stage)
        {
            return TryShowPanel(GamePanelType.KingsPathPanel, new KingsPathPanelInitialiser(stage));
        }

        public void TryShowCourtAdvisorsPanel()
        {
            TryShowPanel(GamePanelType.CourtAdvisorsPanel, new CourtAdvisorsPanelInitialiser());
        }

        public bool TryShowMastersCompletePanel(MasterType masterType)
        {
            return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(masterType));
        }

        public void TryShowQuestDetailsPanel(ActiveQuestObjectivesSet questObjectiveSet)
        {
            TryShowPanel(GamePanelType.QuestDetailsPanel, new QuestDetailsPanelInitialiser(questObjectiveSet));
        }

        public void TryShowTrainWorkersPanel(GridCell castleCell)
        {
            TryShowPanel(GamePanelType.TrainWorkersPanel, new TrainWorkersPanelInitialiser(castleCell));
        }

        public void TryShowUserInfoPanel()
        {
            // Does nothing while the panel is visible or already on its way in.
            if(UserInfoPanel.IsVisible || UserInfoPanel.IsBeingShown)
            {
                return;
            }
    
            // The panel is held back only while the tutorial is active and
            // AvatarSettings.InitialPortraitSelection is set.
            if(!ClientRealmState.TutorialActive || !ClientRealmState.AvatarSettings.InitialPortraitSelection)
            {
                UserInfoPanel.Show(false);
            }
        }

        public void ShowDisconnectPanel()
        {
            // No initialiser is passed. The disconnect panel is one of the two types TryShowPanel
            // shows over any active panel.
            TryShowPanel(GamePanelType.DisconnectPanel, null);
        }

        public void FrameStepUpdate(float deltaTime)
        {
            // Order within a frame matters. Queued modals are retried first, then the heads-up
            // panels, then the options panel, then the panel updates. The season-fade check comes
            // last, so its hides win over any show earlier in the same frame.
            if(_modalUpdatables.Count == 0 && m_pendingModalPanels.Count > 0)
            {
                var firstPanelType = ContainerExtensions.First(m_pendingModalPanels.Keys);
                var initialiser = m_pendingModalPanels[firstPanelType];
                // At most one queued modal is tried per frame, and only when no non-overlay modal
                // is showing. Removal is guarded by ContainsKey because a successful TryShowPanel
                // already removes the entry itself.
                if(TryShowPanel(firstPanelType, initialiser) && m_pendingModalPanels.ContainsKey(firstPanelType))
                {
                    m_pendingModalPanels.Remove(firstPanelType);
                }
            }
            
            // In exclusive mode, each heads-up panel is hidden only if it currently counts as
            // visible, so the hides are not repeated on every frame.
            if (ExclusivePanel != 0) 
            {
                if(IsPanelVisible(GamePanelType.TopPanel))
                {
                    TopPanel.Hide(false);
                }
                if(IsPanelVisible(GamePanelType.RealmMenuPanel))
                {
                    RealmMenuPanel.Hide(false);
                }
                if(IsPanelVisible(GamePanelType.CellInfoPanel))
                {
                    CellInfoPanel.Hide(false);
                }
                if(IsPanelVisible(GamePanelType.UserInfoPanel))
                {
                    UserInfoPanel.Hide(false);
                }
                if(IsPanelVisible(GamePanelType.AdvisorSmallPanel))
                {
                    AdvisorSmallPanel.Hide(false);
                }
                if(IsPanelVisible(GamePanelType.AdvisorVerySmallPanel))
                {
                    AdvisorVerySmallPanel.Hide(false);
                }
            }
            else
            {
                // The top panel comes back only when neither small advisor is up, because the
                // instruction advisor hides it while it shows.
                if(!IsPanelVisible(GamePanelType.TopPanel) && !IsPanelVisible(GamePanelType.AdvisorSmallPanel) && !IsPanelVisible(GamePanelType.AdvisorVerySmallPanel))
                {
                    TopPanel.Show(false);
                }
                // The realm menu follows CanDismissPanel: it is hidden while a modal the user must
                // close is active, and shown again once the active panel can be dismissed.
                if(!CanDismissPanel && IsPanelVisible(GamePanelType.RealmMenuPanel))
                {
                    RealmMenuPanel.Hide(false);
                }
                else if(CanDismissPanel && !IsPanelVisible(GamePanelType.RealmMenuPanel))
                {
                    RealmMenuPanel.Show(false);
                }
                // Cell info is hidden in four cases: it is visible with no selected cell; the
                // selected cell is a finished enemy tower or an invader or raider camp; it is
                // visible under a big panel; or quest rewards or unlocked content are pending.
                // Because && binds tighter than ||, the last two apply on their own. For example,
                // a selected raider camp with no active panel hides it even though a cell is
                // selected.
                if ((IsPanelVisible(GamePanelType.CellInfoPanel) && ClientRealmState.SelectedCell == null) || 
                    (ClientRealmState.SelectedCell != null && (ClientRealmState.SelectedCell.IsCompleteEnemyTower || ClientRealmState.SelectedCell.IsInvaderCamp || ClientRealmState.SelectedCell.IsRaiderCamp)) || 
                    (IsPanelVisible(GamePanelType.CellInfoPanel) && ActivePanel != null && GamePanelInfo.IsBigPanel(ActivePanel.PanelType) || 
                        ClientRealmState.HasPendingQuestRewards || ClientRealmState.HasPendingUnlockedContent))
                {
                    CellInfoPanel.Hide(false);
                }
                else if (!IsPanelVisible(GamePanelType.CellInfoPanel) && ClientRealmState.SelectedCell != null)
                {
                    // Otherwise it appears for a selected cell only while no panel, or a panel
                    // that is not big, is active.
                    if(ActivePanel == null)
                    {
                        CellInfoPanel.Show(false);
                    }
                    else if(!GamePanelInfo.IsBigPanel(ActivePanel.PanelType))
                    {
                        CellInfoPanel.Show(false);
                    }
                }
                // This branch shows the user info panel whenever it is not visible, without the
                // tutorial condition that TryShowUserInfoPanel applies.
                if (!IsPanelVisible(GamePanelType.UserInfoPanel))
                {
                    UserInfoPanel.Show(false);
                }
            }
            
  
            // A normal active panel that sets HideOptionsPanel pushes the options panel out unless
            // it is already hiding. With no active panel, the options panel is set up again for
            // the selected cell, but only when nothing was unlocked last and it is neither visible
            // nor on its way in.
            if (ActivePanel != null && !ActivePanel.IsOverlay && ActivePanel.HideOptionsPanel && ActiveOptionsPanel != null && ActiveOptionsPanel.IsVisible && !ActiveOptionsPanel.IsHiding) 
            {
                ActiveOptionsPanel.Hide(false);
            }
            else if (ActivePanel == null && ActiveOptionsPanel != null && !ActiveOptionsPanel.IsVisible && !ActiveOptionsPanel.IsBeingShown &&
                     ClientRealmState.GatedContent.LastUnlocked.Count == 0 && ClientRealmState.SelectedCell != null)
            {
                ActiveOptionsPanel.SetupAndShow(ClientRealmState.SelectedCell);
            }
            
            // Keys are copied first because updates can add or remove panels, which would break
            // enumeration of the dictionary; the ContainsKey check skips keys removed in the
            // meantime. Non-overlay modals are left to the next loop so they are not updated
            // twice.
            var keys = new List<GamePanelType>(m_panels.Keys);
            foreach (GamePanelType key in keys)
            {
                if (m_panels.ContainsKey(key))
                {
                    GamePanel panel = m_panels[key];

                    if (!panel.IsModal || panel.IsOverlay)
                    {
                        // PanelFrameStepUpdate runs only when PanelStateUpdate returns true for
                        // that frame.
                        if (panel.PanelStateUpdate(deltaTime))
                        {
                            panel.PanelFrameStepUpdate(deltaTime); 
                        }
                    }
                }
            }

            // A copy is iterated because an update can hide a modal and remove it from
            // _modalUpdatables. Once any modal finishes hiding, the loop stops and the rest wait
            // for the next frame. A flag set by a hide outside this loop stops the next pass after
            // its first panel.
            var modals = new HashSet<GamePanel>(_modalUpdatables);
            foreach (GamePanel panel in modals)
            {
                if (panel.PanelStateUpdate(deltaTime))
                {
                    panel.PanelFrameStepUpdate(deltaTime);
                }
                
                if(_breakModalUpdates)
                {
                    _breakModalUpdates = false;
                    break;
                }
            }

            if(ClientRealm.IsFadingSeason)
            {
                // Runs after the heads-up branch, so the season fade keeps the realm menu and user
                // info hidden even if that branch showed them this frame.
                RealmMenuPanel.Hide(false);
                UserInfoPanel.Hide(false);
            }
        }

        public void OnPanelFinishedShowing(GamePanel gamePanel)
        {
            if(_transitioningPanels.Contains(gamePanel))
            {
                _transitioningPanels.Remove(gamePanel);
            }
        }

        public void OnPanelStartShowing(GamePanel gamePanel)
        {
            // Start-of-show bookkeeping happens before the UI manager is told. The panel is marked
            // transitioning until OnPanelFinishedShowing, a non-overlay modal joins
            // _modalUpdatables, and a cell options panel joins _optionsUpdatables.
            if (!_transitioningPanels.Contains(gamePanel))
            {
                _transitioningPanels.Add(gamePanel);
            }

            if (gamePanel.IsModal && !gamePanel.IsOverlay)
            {
                _modalUpdatables.Add(gamePanel);
            }

            if(gamePanel.IsCellOptionsPanel)
            {
                _optionsUpdatables.Add(gamePanel);
            }

            this.UIManager.OnPanelShowing(gamePanel);
        }

        public void OnPanelStartHiding(GamePanel gamePanel)
        {
            // Marks the panel as transitioning and tells the UI manager at the start of the hide
            // rather than at its end.
            if (!_transitioningPanels.Contains(gamePanel))
            {
                _transitioningPanels.Add(gamePanel);
            }

            this.UIManager.OnPanelHidden(gamePanel);
        }

        public void OnPanelFinishedHiding(GamePanel gamePanel)
        {
            // Any modal, overlay or not, sets _breakModalUpdates here and leaves _modalUpdatables.
            // A waiting registration popup is shown as soon as some panel has finished hiding.
            if (_transitioningPanels.Contains(gamePanel))
            {
                _transitioningPanels.Remove(gamePanel);
            }

            if (gamePanel.IsModal)
            {
                _breakModalUpdates = true;
                _modalUpdatables.Remove(gamePanel);
            }

            if(gamePanel.IsCellOptionsPanel)
            {
                _optionsUpdatables.Remove(gamePanel);
            }

            if(ClientRealm.PendingRegistrationWindowPopup)
            {
                ClientRealm.PendingRegistrationWindowPopup = false;
                TryShowRegistrationPanel();
            }
        }

        public void OnMatchmakingEnded(bool opponentFound, bool failed, string opponentName, PortraitConfig opponentPortraitConfig)
        {
            // The duel timer starts with 5 only when an opponent was found. The panel is shown on
            // success or failure, and the result is forwarded only if the duel panel ends up
            // active. That also covers the case where it was already active and TryShowPanel
            // returned false.
            if(opponentFound)
            {
                ClientRealmState.StartDuelTimer(5);
            }
    
            if(opponentFound || failed)
            {
                TryShowPanel(GamePanelType.DuelBattlePanel, null);
                if(ActivePanel != null && ActivePanel.PanelType == GamePanelType.DuelBattlePanel)
                {
                    var duelBattlePanel = (DuelBattlePanel)ActivePanel;
                    duelBattlePanel.OnMatchmakingEnded(opponentFound, opponentName, opponentPortraitConfig);
                }
            }
        }

        public void OnAdvisorSmallFocus()
        {
            UIManager.OnAdvicePanelFocus();
        }

        public bool HasActiveModalPanel
        {
            get
            {
                return _modalUpdatables.Count > 0;
            }
        }

        public bool OnAttemptedCellSelection()
        {
            // Cell selection goes through when no non-overlay modal is showing. Otherwise, an
            // active panel that can be dismissed is hidden and selection goes ahead, while a panel
            // with UserMustClose blocks it and the result is false.
            bool cellSelected = !HasActiveModalPanel;

            if(!cellSelected && CanDismissPanel)
            {
                this.HideCurrentPanel();
                cellSelected = true;
            }

            return cellSelected;
        }

        public void OnAdvicePanelDismissed(GamePanel panel)
        {
            // When the tutorial's next advisor panel flows on from this one, the panels are left
            // up; otherwise both small advisors and the current panel are hidden. The realm state
            // is told in either case.
            if(!ClientRealmState.Tutorial.NextAdvisorPanelIsFlowing)
            {
                AdvisorSmallPanel.Hide(false);
                AdvisorVerySmallPanel.Hide(false);
                this.HideCurrentPanel();
            }
    
            ClientRealmState.OnTutorialAdvicePanelDismissed();
        }

        public bool CanDismissPanel 
        { 
            get
            {
                // True when no non-overlay modal is showing. While one is, it is true only if the
                // active panel exists and does not set UserMustClose. An overlay modal on its own
                // leaves this true, since overlays never enter _modalUpdatables.
                if (!HasActiveModalPanel)
                {
                    return true;
                }

                return ActivePanel != null && !ActivePanel.UserMustClose;
            }
        }

        public bool IsButtonPanelTransitioning(UIButton button)
        {
            // Compares the button against every UIButton that GetComponentsInChildren returns
            // under each transitioning panel.
            foreach(GamePanel panel in _transitioningPanels)
            {
                UIButton[] buttonsInPanel = panel.GameObject.GetComponentsInChildren<UIButton>();
                foreach(UIButton btn in buttonsInPanel)
                {
                    if(btn == button)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> typesList, int preseletedIndex)
        {
            TryShowPanel(GamePanelType.TermsOfServicePanel, new TermsOfServicePanelInitialiser(typesList, preseletedIndex));
        }

        public bool TryShowGiftCelebrationPanel(Gift gift)
        {
            // Refused while a modal is showing. A null GifterName gives a voucher gift, and a name
            // equal to the text of RegistrationGift, RealmResetCompensationGift or HOTDGift picks
            // that type. Any other name is treated as a gift from a player. For example, a
            // GifterName of RegistrationGift.ToString() picks the registration celebration.
            if (!HasActiveModalPanel)
            {
                CelebrationType ct = CelebrationType.VoucherGift;

                if (gift.GifterName != null)
                {
                    if (gift.GifterName == CelebrationType.RegistrationGift.ToString())
                    {
                        ct = CelebrationType.RegistrationGift;
                    }
                    else if (gift.GifterName == CelebrationType.RealmResetCompensationGift.ToString())
                    {
                        ct = CelebrationType.RealmResetCompensationGift;
                    }
                    else if (gift.GifterName == CelebrationType.HOTDGift.ToString())
                    {
                        ct = CelebrationType.HOTDGift;
                    }
                    else
                    {
                        ct = CelebrationType.PlayerGift;
                    }
                }
    
                CelebrationPanelInitialiser initialiser = new CelebrationPanelInitialiser(ct, gift);
                return TryShowPanel(GamePanelType.CelebrationPanel, initialiser);
            }
    
            return false;
        }

        public bool TryShowTransactionCelebrationPanel(ShopTransactionResult result)
        {
            // Also refused while a modal is showing, like the gift and daily reward panels.
            if (!HasActiveModalPanel)
            {
                CelebrationPanelInitialiser initialiser = new CelebrationPanelInitialiser(CelebrationType.GoldPurchased, result);
                return TryShowPanel(GamePanelType.CelebrationPanel, initialiser);
            }
    
            return false;
        }

        public bool TryShowDailyRewardPanel(string nameReward, int amountReward, ClientGridCell cellPickup)
        {
            if (!HasActiveModalPanel)
            {
                CelebrationType ct;
                // The reward name is matched as an exact, case-sensitive string, and any name
                // other than the four listed falls back to the gold celebration.
                switch (nameReward)
                {
                    case "Gold":
                        ct = CelebrationType.RewardDailyGold;
                        break;
                    case "Honour":
                        ct = CelebrationType.RewardDailyHonour;
                        break;
                    case "SkilledWorker":
                        ct = CelebrationType.RewardDailySkilledWorker;
                        break;
                    case "Silver":
                        ct = CelebrationType.RewardDailySilver;
                        break;
                    default:
                        ct = CelebrationType.RewardDailyGold;
                        break;
                }

                CelebrationPanelInitialiser initialiser = new CelebrationPanelInitialiser(ct, amountReward, cellPickup);
                return TryShowPanel(GamePanelType.CelebrationPanel, initialiser);
            }

            return false;
        }
        
        public bool TryShowMastersAssignmentPanel(GridCell assignmentCell)
        {
            return TryShowPanel(GamePanelType.MastersAssignmentPanel, new MastersAssignmentPanelInitialiser(assignmentCell));
        }

        public bool TryShowCelebrationPanel(GatedContentType unlockedContent)
        {
            return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(unlockedContent));
        }

        public bool TryShowCelebrationPanel(CelebrationType celebrationType)
        {
            // Passes an amount of 0 and a null cell; the cast on null selects the constructor
            // overload that takes a ClientGridCell.
            return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(celebrationType, 0, (ClientGridCell)null));
        }

        public string ArmySetupPanelSwordsmenItemName
        {
            get
            {
                // Empty string while the setups group is not active.
                return SetupsPanelGroup.Active ? SetupsPanelGroup.ArmySetupPanelSwordsmenItemName : string.Empty;
            }
        }

        //--------------------------------
        // Setup Panels
        //--------------------------------

        public bool TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType panelType, GridCell gridCell = null)
        {
            // Refused while the active panel can't be dismissed. Asking again for the tab that is
            // already open returns false and changes nothing. A different tab hides the group
            // first, so it can be set up and shown afresh.
            if (!CanDismissPanel) 
            {
                return false;
            }

            bool isAlreadyActive = this.ActivePanelType == GamePanelType.SetupsPanelGroupPanel;

            if (isAlreadyActive)
            {
                if(SetupsPanelGroup.CurrentTab == panelType)
                {
                    return false;
                }

                HideCurrentPanel();
            }

            // The Portrait or Crest tab is flagged as an initial selection while the matching
            // avatar setting is set. For example, the Portrait tab with InitialPortraitSelection
            // set passes true.
            bool initialSelection = (panelType == SetupsPanelGroupTabType.Portrait && ClientRealmState.AvatarSettings.InitialPortraitSelection) ||
                                    (panelType == SetupsPanelGroupTabType.Crest && ClientRealmState.AvatarSettings.InitialCrestSelection);

            // Setup returns the child panel type the tab maps to, and only those four types get
            // extra setup; the power panel also receives the grid cell.
            GamePanelType groupType = SetupsPanelGroup.Setup(panelType, initialSelection);
            switch (groupType)
            {
                case GamePanelType.ArmySetupPanel: SetupsPanelGroup.SetupArmySetupPanel(); break;
                case GamePanelType.PortraitSetupPanel: SetupsPanelGroup.SetupPortraitSetupPanel(); break;
                case GamePanelType.CrestSetupPanel: SetupsPanelGroup.SetupCrestSetupPanel(); break;
                case GamePanelType.PowerSetupPanel: SetupsPanelGroup.SetupPowerSetupPanel(gridCell); break;
            }
            
            return TryShowPanel(GamePanelType.SetupsPanelGroupPanel, null);
        }

        //--------------------------------
        // Records Panels
        //--------------------------------
        public bool TryShowRecordsPanelGroupPanel(RecordsPanelGroupTabType preselectedTab, GridCell gridCell = null)
        {
            // Like the setups group, except that an already active records group is always hidden
            // and then shown again with no initialiser.
            if (!CanDismissPanel) 
            {
                return false;
            }

            bool isAlreadyActive = this.ActivePanelType == GamePanelType.RecordsPanelGroupPanel;

            if (isAlreadyActive)
            {
                HideCurrentPanel();
            }
    
            return TryShowPanel(GamePanelType.RecordsPanelGroupPanel, null);
        }

        //--------------------------------
        // Finance Panels
        //--------------------------------
        public bool TryShowFinancesPanelGroupPanel(FinancesPanelGroupTabType preselectedTab, GridCell gridCell = null)
        {
            // Same refuse, hide and reshow sequence, for the finances group.
            if (!CanDismissPanel) 
            {
                return false;
            }

            bool isAlreadyActive = this.ActivePanelType == GamePanelType.FinancesPanelGroupPanel;

            if (isAlreadyActive)
            {
                HideCurrentPanel();
            }
    
            return TryShowPanel(GamePanelType.FinancesPanelGroupPanel, null);
        }

        //--------------------------------
        // Season Panels
        //--------------------------------
        public bool TryShowSeasonsPanelGroupPanel()
        {
            // Same refuse, hide and reshow sequence, for the seasons group.
            if (!CanDismissPanel) 
            {
                return false;
            }

            bool isAlreadyActive = this.ActivePanelType == GamePanelType.SeasonsPanelGroupPanel;

            if (isAlreadyActive)
            {
                HideCurrentPanel();
            }

            return TryShowPanel(GamePanelType.SeasonsPanelGroupPanel, null);
        }

        //--------------------------------
        // Confirmation Panels
        //--------------------------------
        public void RecreatePortrait()
        {
            SetupsPanelGroup.SetupPortraitSetupPanel();
        }

        public bool TryShowConfirmDisbandUnitPanel(ConfirmDisbandUnitPanelInitialiser initialiser)
        {
            return TryShowPanel(GamePanelType.ConfirmationPanel, initialiser);
        }

        public bool TryShowConfirmResolutionPanel()
        {
            return TryShowPanel(GamePanelType.ConfirmResolutionPanel, new ConfirmResolutionPanelInitialiser());
        }

        public void ShowPreviousPanel()
        {
            // The previous type is read before hiding and then shown with no initialiser, so
            // GetPanel hands back the panel instance already kept for that type.
            GamePanelType previousPanelType = PreviousPanelType;
            HideCurrentPanel();
            TryShowPanel(previousPanelType, null);
        }

        public override void ShowGameOptionsPanel()
        {
            TryShowPanel(GamePanelType.GameOptionsPanel, new GameOptionsPanelInitialiser());
        }

        public override void ShowCreditsPanel()
        {
            TryShowPanel(GamePanelType.GameCreditsPanel, null);
        }

        public bool TryShowRegistrationPanel()
        {
            return TryShowPanel(GamePanelType.RegistrationPanel, null);
        }

        public bool TryShowNameSetupPanel()
        {
            return TryShowPanel(GamePanelType.NameSetupPanel, new NameSetupPanelInitialiser());
        }

        public bool TryShowPostBattlePanel(CompletedBattleInfo completedBattleInfo)
        {
            return TryShowPanel(GamePanelType.PostBattlePanel, new PostBattlePanelInitialiser(completedBattleInfo));
        }

        public bool TryShowUnitSelectionPanel(ClientGridCell unitsCell)
        {
            return TryShowPanel(GamePanelType.UnitSelectionPanel, new UnitSelectionPanelInitialiser(unitsCell));
        }

        public bool TryShowEnemyTowerPanel(GridCell towerCell, int towerIndex)
        {
            return TryShowPanel(GamePanelType.EnemyTowerPanel, new EnemyTowerPanelInitialiser(towerCell, towerIndex));
        }

        public bool TryShowEnemyInvaderPanel(GridCell invaderCell)
        {
            return TryShowPanel(GamePanelType.EnemyInvaderPanel, new EnemyInvaderPanelInitialiser(invaderCell));
        }

        public bool TryShowMarketExchangePanel(GridCell cell)
        {
            // Returns false without showing anything when the cell's structure is not a market;
            // the church pledge panel below does the same for churches.
            ClientMarketStructure marketStructure = cell.Structure as ClientMarketStructure;

            return marketStructure != null ? TryShowPanel(GamePanelType.MarketExchangePanel, new MarketExchangePanelInitialiser(marketStructure)) : false;
        }

        public bool TryShowChurchPledgePanel(GridCell churchCell)
        {
            ClientChurchStructure churchStructure = churchCell.Structure as ClientChurchStructure;

            return churchStructure != null ? TryShowPanel(GamePanelType.ChurchPledgePanel, new ChurchPledgePanelInitialiser(churchStructure)) : false;
        }

        public bool TryShowUnitCustomizationPanel(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
        {
            // Allowed while the setups group is the active panel, even if a modal is showing;
            // otherwise only when no modal is showing.
            if (ActivePanel == SetupsPanelGroup || !HasActiveModalPanel)
            {
                return TryShowPanel(GamePanelType.UnitCustomizationPanel, new UnitCustomizationPanelInitialiser(unit, returnToArmySetupScreen));
            }

            return false;
        }

        public bool TryShowRaidersInvadersPanel(RaiderInvaderEvent raiderInvaderEvent)
        {
            if (!HasActiveModalPanel)
            {
                return TryShowPanel(GamePanelType.RaidersInvadersPanel, new RaidersInvadersPanelInitialiser(raiderInvaderEvent));
            }
            return false;
        }

        public bool TryShowUpgradeBuildingPanel(ClientGridCell cell)
        {
            if (!HasActiveModalPanel)
            {
                return TryShowPanel(GamePanelType.UpgradeBuildingPanel, new UpgradeBuildingPanelInitialiser(cell));
            }
            return false;
        }

        public void ShowMastersSetupPanel()
        {
            TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Masters);
        }

        public bool TryShowDecadeEndPanel()
        {
            return TryShowPanel(GamePanelType.DecadeEndPanel, null);
        }

        public void ShowMissionsBattlePanel(bool returnToBattlegrounds)
        {
            TryShowPanel(GamePanelType.MissionsBattlePanel, new MissionsBattlePanelInitialiser(returnToBattlegrounds));
        }

        public void ShowQuestBattlePanel(bool returnToBattlegrounds)
        {
            TryShowPanel(GamePanelType.QuestBattlePanel, new QuestBattlePanelInitialiser(returnToBattlegrounds));
        }

        public void TryShowDuelBattlePanel(bool returnToBattlegrounds)
        {
            TryShowPanel(GamePanelType.DuelBattlePanel, new DuelBattlePanelInitialiser(returnToBattlegrounds));
        }

        public bool TryShowChurchPanel(GridCell churchCell)
        {
            return TryShowPanel(GamePanelType.ChurchPanel, new ChurchPanelInitialiser(churchCell));
        }
    
        public bool TryShowBattleTypePanel()
        {
            return TryShowPanel(GamePanelType.BattleTypePanel, new BattleTypePanelInitialiser());
        }

        public override void ShowGameMenuPanel()
        {
            // The flag passed is true for an unregistered player outside the tutorial.
            TryShowPanel(GamePanelType.GameMenuPanel, new GameMenuPanelInitialiser(!KingdomsClient.ClientRealm.IsRegistered && !ClientRealmState.TutorialActive));
        }

        public bool TryShowMotdMessage(string message, UIButtonClick.Clicked onAccept)
        {
            return TryShowPanel(GamePanelType.MotdPanel, new MotdPanelInitialiser(message, onAccept));
        }

        public bool TryShowWarningPanel(LocalizedStringID textID,
                                        UIButtonClick.Clicked onAccept = null, 
                                        UIButtonClick.Clicked onCancel = null,
                                        LocalizedStringID serverMessage = LocalizedStringID.None)
        {
            return TryShowPanel(GamePanelType.WarningPanel, new WarningPanelInitialiser(textID, onAccept, onCancel, serverMessage));
        }

        public bool TryShowTutorialAdvisor(AdvisorPanelMode mode, string textOrQuestNameLabel, bool hideDismiss, QuestReward[] questRewards = null)
        {
            bool modeShown = false;
            // The mode is stored before anything is shown, so UpdateAdvisorPanel acts on it even
            // when nothing appears. Instruction mode sets text only when it is non-empty and never
            // sets modeShown, so it returns false even when a panel is shown. Story and
            // Registration replace the small advisors with the full panel, and Quest uses the
            // celebration panel.
            _advisorPanelMode = mode;

            switch (mode)
            {
                case AdvisorPanelMode.Instruction:
                    AdvisorSmallPanel.Hide(false);
                    AdvisorVerySmallPanel.Hide(false);
                    GamePanel advisorPanel = TutorialAdvisorPanelToUse;
                    if (!string.IsNullOrEmpty(textOrQuestNameLabel))
                    {
                        ((IAdvisorPanel)advisorPanel).Setup(textOrQuestNameLabel, false);
                        advisorPanel.Show(false);
            
                        // The top panel makes way for the instruction advisor; FrameStepUpdate
                        // keeps it hidden while either small advisor is visible.
                        if(TopPanel.IsVisible || TopPanel.IsBeingShown)
                        {
                            TopPanel.Hide(false);
                        }
                    }
                    break;
                case AdvisorPanelMode.Story:
                case AdvisorPanelMode.Registration:
                    AdvisorSmallPanel.Hide(false);
                    AdvisorVerySmallPanel.Hide(false);
                    if (TryShowPanel(GamePanelType.AdvisorPanel, new AdvisorPanelInitialiser(textOrQuestNameLabel, hideDismiss)))
                    {
                        TopPanel.Show(false);
                        modeShown = true;
                    }
                    break;
                case AdvisorPanelMode.Quest:
                    modeShown = TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(textOrQuestNameLabel, questRewards));
                    break;
            }

            // Runs in every mode, after the advisor has been handled.
            TryShowUserInfoPanel();
            return modeShown;
        }

        protected override Vector3 PanelScale
        {
            get
            {
                // Only on Windows editor or player builds, panels scale uniformly by the realm's
                // PC UI scale, with a floor of 0.25. A setting of 0.1 gives 0.25 on every axis,
                // while 1.5 gives 1.5.
                if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return Vector3.one * Mathf.Max(0.25f, ClientRealm.RealmUISettings.PCUIScale);
                }
                return base.PanelScale;
            }
        }

        protected override GamePanel CreatePanel(GamePanelType panelType)
        {
            // Maps each game panel type to its class and passes this manager; the celebration
            // panel also gets the dynamic texture manager. Types not listed, such as the terms of
            // service and game menu panels, fall through to the base class.
            switch (panelType)
            {
                case GamePanelType.SetupsPanelGroupPanel: return new SetupsPanelGroup(this);
                case GamePanelType.ArmySetupPanel: return new ArmySetupPanel(this);
                case GamePanelType.PowerSetupPanel: return new PowerSetupPanel(this);
                case GamePanelType.PortraitSetupPanel: return new PortraitSetupPanel(this);
                case GamePanelType.CrestSetupPanel: return new CrestSetupPanel(this);
                case GamePanelType.MastersSetupPanel: return new MastersSetupPanel(this);
                case GamePanelType.RecordsPanelGroupPanel: return new RecordsPanelGroup(this);
                case GamePanelType.HeroesPanel: return new HeroesPanel(this);
                case GamePanelType.FriendsSetupPanel: return new FriendsSetupPanel(this);
                case GamePanelType.FinancesPanelGroupPanel: return new FinancesPanelGroup(this);
                case GamePanelType.ShopPanel: return new ShopPanel(this);
                case GamePanelType.ShopVoucherPanel: return new ShopVoucherPanel(this);
                case GamePanelType.GoldPurchasePanel: return new GoldPurchasePanel(this);
                case GamePanelType.FriendlyDuelRequestPanel: return new FriendlyDuelRequestPanel(this);
                case GamePanelType.FriendlyDuelConfirmPanel: return new FriendlyDuelConfirmPanel(this);
                case GamePanelType.StructureOptionsPanel: return new StructureOptionsPanel(this);
                case GamePanelType.GrazerOptionsPanel: return new GrazerOptionsPanel(this);
                case GamePanelType.DisconnectPanel: return new DisconnectPanel(this);
                case GamePanelType.RealmMenuPanel: return new RealmMenuPanel(this);
                case GamePanelType.UnitCustomizationPanel: return new UnitCustomizationPanel(this);
                case GamePanelType.EnemyTowerPanel: return new EnemyTowerPanel(this);
                case GamePanelType.EnemyInvaderPanel: return new EnemyInvaderPanel(this);
                case GamePanelType.UnitSelectionPanel: return new UnitSelectionPanel(this);
                case GamePanelType.PostBattlePanel: return new PostBattlePanel(this);
                case GamePanelType.MarketExchangePanel: return new MarketExchangePanel(this);
                case GamePanelType.ChurchPledgePanel: return new ChurchPledgePanel(this);
                case GamePanelType.BattleTypePanel: return new BattleTypePanel(this);
                case GamePanelType.ConfirmationPanel: return new ConfirmationPanel(this);
                case GamePanelType.MissionsBattlePanel: return new MissionsBattlePanel(this);
                case GamePanelType.QuestBattlePanel: return new QuestBattlePanel(this);
                case GamePanelType.DuelBattlePanel: return new DuelBattlePanel(this);
                case GamePanelType.ChurchPanel: return new ChurchPanel(this);
                case GamePanelType.UserInfoPanel: return new UserInfoPanel(this);
                case GamePanelType.AdvisorPanel: return new AdvisorPanel(this);
                case GamePanelType.AdvisorSmallPanel: return new AdvisorSmallPanel(this);
                case GamePanelType.AdvisorVerySmallPanel: return new AdvisorVerySmallPanel(this);
                case GamePanelType.NameSetupPanel: return new NameSetupPanel(this);
                case GamePanelType.WarningPanel: return new WarningPanel(this);
                case GamePanelType.MotdPanel: return new MotdPanel(this);
                case GamePanelType.TopPanel: return new TopPanel(this);
                case GamePanelType.CelebrationPanel: return new CelebrationPanel(this, m_dynamicTextureManager);
                case GamePanelType.SplashScreenPanel: return new SplashScreenPanel(this);
                case GamePanelType.AcceptConditionsPanel: return new AcceptConditionsPanel(this);
                case GamePanelType.VerifyEmailPanel: return new VerifyEmailPanel(this);
                case GamePanelType.RegistrationPanel: return new RegistrationPanel(this);
                case GamePanelType.RegistrationSuccessfulPanel: return new RegistrationSuccessfulPanel(this);
                case GamePanelType.CellInfoPanel: return new CellInfoPanel(this);
                case GamePanelType.ConstructionOptionsPanel: return new ConstructionOptionsPanel(this);
                case GamePanelType.ConstructionPopupPanel: return new ConstructionPopupPanel(this);
                case GamePanelType.QuestsInfoPanel: return new QuestsInfoPanel(this);
                case GamePanelType.CourtAdvisorsPanel: return new CourtAdvisorsPanel(this);
                case GamePanelType.SeasonsPanelGroupPanel: return new SeasonsPanelGroup(this);
                case GamePanelType.SetSeasonPanel: return new SetSeasonPanel(this);
                case GamePanelType.MastersAssignmentPanel: return new MastersAssignmentPanel(this);
                case GamePanelType.TrainWorkersPanel: return new TrainWorkersPanel(this);
                case GamePanelType.ConfirmResolutionPanel: return new ConfirmResolutionPanel(this);
                case GamePanelType.QuestDetailsPanel: return new QuestDetailsPanel(this);
                case GamePanelType.CraftingMenuPanel: return new CraftingMenuPanel(this);
                case GamePanelType.CraftingItemPanel: return new CraftingItemPanel(this);
                case GamePanelType.CraftingResultPanel: return new CraftingResultPanel(this);
                case GamePanelType.EquipmentCraftingResultPanel: return new EquipmentCraftingResultPanel(this);
                case GamePanelType.SellCraftingItemPanel: return new SellCraftingItemPanel(this);
                case GamePanelType.CraftingFailedPanel: return new CraftingFailedPanel(this);
                case GamePanelType.KingsPathPanel: return new KingsPathPanel(this);
                case GamePanelType.SeasonInfoPanel: return new SeasonInfoPanel(this);
                case GamePanelType.UpgradeBuildingPanel: return new UpgradeBuildingPanel(this);
                case GamePanelType.RaidersInvadersPanel: return new RaidersInvadersPanel(this);
                case GamePanelType.DecadeEndPanel: return new DecadeEndPanel(this);
                case GamePanelType.RateUsPanel: return new RateUsPanel(this);
                case GamePanelType.DemolishPanel: return new DemolishPanel(this);
            }

            return base.CreatePanel(panelType);
        }

        protected override Transform LoadPanelPrefab(GamePanelType panelType)
        {
            return base.LoadPanelPrefab(panelType);
        }

        private void FirstPostRealmDeserialization()
        {
            // Every existing panel is notified, visible or not, after the user info panel has had
            // its chance to show.
            TryShowUserInfoPanel();

            foreach (GamePanel panel in m_panels.Values)
            {
                panel.FirstPostRealmDeserialization();
            }
        }

        private GamePanel TutorialAdvisorPanelToUse
        {
            get
            {
                // The very small advisor is used while the setups group is visible or while the
                // unit customization, church or unit selection panel is active. Otherwise the
                // small advisor is used.
                if (SetupsPanelGroup.IsVisible || 
                    ActivePanelType == GamePanelType.UnitCustomizationPanel ||
                    ActivePanelType == GamePanelType.ChurchPanel ||
                    ActivePanelType == GamePanelType.UnitSelectionPanel)
                {
                    return AdvisorVerySmallPanel;
                }
                
                return AdvisorSmallPanel;
            }
        }

        private bool TryShowPanel(GamePanelType panelType, GamePanelInitialiser initialiser = null)
        {
            // Requesting the active type never shows it again. If the panel allows it, the
            // initialiser is applied in place, and the call returns false either way.
            if (ActivePanelType == panelType)
            {
                if(initialiser != null && ActivePanel.CanInitialiseWhilstActive)
                {
                    initialiser.Initialise(ActivePanel);
                }
                return false;
            }

            GamePanel panel = GetPanel(panelType);
            // dismissable means the request may replace or stack on what is showing. That holds
            // with nothing active, for the disconnect and terms of service panels, and for an
            // overlay over a normal panel; otherwise only when CanDismissPanel is true. A refused
            // request returns false without being queued.
            bool dismissable = ActivePanel == null;
            // These are shown regardless
            if (!dismissable)
            {
                if (panel.PanelType == GamePanelType.DisconnectPanel || panel.PanelType == GamePanelType.TermsOfServicePanel)
                {
                    dismissable = true;
                }
                else if (!ActivePanel.IsOverlay && panel.IsOverlay)
                {
                    dismissable = true;
                }
                else if (CanDismissPanel)
                {
                    dismissable = true;
                }
            }

            if (dismissable)
            {
                if (panel != null)
                {
                    bool isActiveOverlay = ActivePanel != null && ActivePanel.IsOverlay;
                    bool isActiveNonOverlayEqualToPanel = _activeNormalPanel != null && _activeNormalPanel.PanelType == panelType;
                    
                    // Asking for the normal panel that sits under the current overlay just hides
                    // the overlay to uncover it and reports success; the initialiser is not
                    // applied in that case.
                    if(isActiveOverlay && !panel.IsOverlay && isActiveNonOverlayEqualToPanel)
                    {
                        HideCurrentPanel();
                        return true;
                    }

                    if (initialiser != null)
                    {
                        // A declining initialiser aborts before anything is hidden, so the screen
                        // stays as it was.
                        bool initialised = initialiser.Initialise(panel);
                        if (!initialised)
                        {
                            return false;
                        }
                    }

                    if (ActivePanel != null) // Hide any active panels first
                    {
                        // An overlay stacks over a normal panel and leaves it in place; every
                        // other pairing hides the current active panel first.
                        if (!panel.IsOverlay || ActivePanel.IsOverlay)
                        {
                            HideCurrentPanel();
                        }
                    }
                    // Outside the tutorial, opening a normal panel also closes the construction
                    // popup.
                    if(!panel.IsOverlay && !ClientRealmState.TutorialActive)
                    {
                        if(IsPanelVisible(GamePanelType.ConstructionPopupPanel))
                        {
                            ConstructionPopupPanel.Hide(false);
                        }
                    }

                    // Removed here so that OnPanelStartShowing, where it is added, starts its
                    // bookkeeping fresh for this show.
                    if (panel.IsModal && _modalUpdatables.Contains(panel)) // Force the modal list to reset.
                    {
                        _modalUpdatables.Remove(panel);
                    }

                    // Overlays take input on NGUI2 and add it to the visible layers, and drop NGUI
                    // when the overlay hides the normal layer. A normal panel puts input and
                    // visibility back on NGUI alone. Render2Texture follows the same layer in both
                    // cases.
                    if (panel.IsOverlay) // Track the new panel
                    {
                        _activeOverlayPanel = panel;
                        UICamera.InputLayer = "NGUI2";
                        UICamera.AddVisibleLayer("NGUI2");
                        if(panel.OverlayHidesNormalLayer) UICamera.RemoveVisibleLayer("NGUI");
                        _goRender2Texture.layer = LayerMask.NameToLayer("NGUI2");
                    }
                    else
                    {
                        _activeNormalPanel = panel;
                        UICamera.VisibleLayer = UICamera.InputLayer = "NGUI";
                        _goRender2Texture.layer = LayerMask.NameToLayer("NGUI");
                    }

                    // By this point ActivePanel is the panel just stored, since any overlay it
                    // replaced was hidden and cleared above.
                    if (ActivePanel != null)
                    {
                        ActivePanel.Show(false);

                        ClientRealmState.ClearPanelChanges(ActivePanel.PanelType);
                    }

                    // A successful show clears any queued request for the same type.
                    if(m_pendingModalPanels.ContainsKey(panelType)) m_pendingModalPanels.Remove(panelType);

                    return true;
                }
                
                // Reached only when GetPanel returned null. A modal type is then queued once, with
                // its initialiser, for FrameStepUpdate to retry.
                if(GamePanelInfo.IsModal(panelType) && !m_pendingModalPanels.ContainsKey(panelType)) 
                {
                    m_pendingModalPanels.Add(panelType, initialiser);
                }
            }

            return false;
        }
    }
}
