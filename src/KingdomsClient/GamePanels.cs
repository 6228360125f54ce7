/*
 * Classifies game panel types and implements the player name entry panel. GamePanelInfo uses fixed
 * sets and switch-based predicates to say which panels are overlays, which belong to the setups,
 * records, finances and seasons groups, and which are modal, cell options or big. The panel
 * manager uses these answers to pick a prefab folder and a parent in the UI tree. NameSetupPanel
 * sends a typed name to the realm state. It then polls every frame for the server's verdict while
 * drawing the current portrait into a render texture.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public static class GamePanelInfo
    {
        /// <summary>
        /// Each getter builds a new set on every access, as do the four group sets below. Callers
        /// may change the result without affecting anyone else, but every lookup pays for the
        /// allocation.
        /// </summary>
        public static HashSet<GamePanelType> OverlayPanelTypes
        {
            get
            {
                var panels = new HashSet<GamePanelType>();
                panels.Add(GamePanelType.FriendlyDuelRequestPanel);
                panels.Add(GamePanelType.FriendlyDuelConfirmPanel);
                panels.Add(GamePanelType.RegistrationPanel);
                panels.Add(GamePanelType.GameOptionsPanel);
                panels.Add(GamePanelType.DisconnectPanel);
                panels.Add(GamePanelType.TermsOfServicePanel);
                panels.Add(GamePanelType.GameMenuPanel);
                panels.Add(GamePanelType.AcceptConditionsPanel);
                return panels;
            }
        }

        /// <summary>
        /// A type in this set is parented under the setups group node. PanelFolderName checks this
        /// set before the overlay and modal checks.
        /// </summary>
        public static HashSet<GamePanelType> SetupsGroupPanelTypes
        {
            get
            {
                var panels = new HashSet<GamePanelType>();
                panels.Add(GamePanelType.ArmySetupPanel);
                panels.Add(GamePanelType.PortraitSetupPanel);
                panels.Add(GamePanelType.CrestSetupPanel);
                panels.Add(GamePanelType.PowerSetupPanel);
                panels.Add(GamePanelType.MastersSetupPanel);
                return panels;
            }
        }

        public static HashSet<GamePanelType> RecordsGroupPanelTypes
        {
            get
            {
                var panels = new HashSet<GamePanelType>();
                panels.Add(GamePanelType.HeroesPanel);
                panels.Add(GamePanelType.FriendsSetupPanel);
                return panels;
            }
        }

        public static HashSet<GamePanelType> FinancesGroupPanelTypes
        {
            get
            {
                var panels = new HashSet<GamePanelType>();
                panels.Add(GamePanelType.ShopPanel);
                panels.Add(GamePanelType.ShopVoucherPanel);
                panels.Add(GamePanelType.GoldPurchasePanel);
                return panels;
            }
        }

        public static HashSet<GamePanelType> SeasonsGroupPanelTypes
        {
            get
            {
                var panels = new HashSet<GamePanelType>();
                panels.Add(GamePanelType.SeasonInfoPanel);
                panels.Add(GamePanelType.SetSeasonPanel);
                return panels;
            }
        }

        /// <summary>
        /// Lists the non-modal panels and treats every other type as modal, including any type
        /// added to the enum later. The answer decides both the prefab subfolder (ModalPanels or
        /// NonModalPanels) and the root the panel is placed under.
        /// </summary>
        public static bool IsModal(GamePanelType panelType)
        {
            switch (panelType)
            {
                case GamePanelType.UserInfoPanel:
                case GamePanelType.AdvisorSmallPanel:
                case GamePanelType.AdvisorVerySmallPanel:
                case GamePanelType.TopPanel:
                case GamePanelType.SplashScreenPanel:
                case GamePanelType.StructureOptionsPanel:
                case GamePanelType.GrazerOptionsPanel:
                case GamePanelType.RealmMenuPanel:
                case GamePanelType.CellInfoPanel:
                case GamePanelType.ConstructionOptionsPanel:
                case GamePanelType.ConstructionPopupPanel:
                case GamePanelType.QuestsInfoPanel:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// All three types listed here are also among the non-modal types in IsModal.
        /// </summary>
        public static bool IsCellOptionsPanel(GamePanelType panelType)
        {
            switch (panelType)
            {
                case GamePanelType.StructureOptionsPanel:
                case GamePanelType.GrazerOptionsPanel:
                case GamePanelType.ConstructionOptionsPanel:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The setups, records and finances group panels count as big. Of the panels inside those
        /// groups, only HeroesPanel does.
        /// </summary>
        public static bool IsBigPanel(GamePanelType panelType)
        {
            switch (panelType)
            {
                case GamePanelType.HeroesPanel:
                case GamePanelType.UnitCustomizationPanel:
                case GamePanelType.EnemyTowerPanel:
                case GamePanelType.EnemyInvaderPanel:
                case GamePanelType.PostBattlePanel:
                case GamePanelType.ChurchPledgePanel:
                case GamePanelType.BattleTypePanel:
                case GamePanelType.GameOptionsPanel:
                case GamePanelType.GameCreditsPanel:
                case GamePanelType.MissionsBattlePanel:
                case GamePanelType.QuestBattlePanel:
                case GamePanelType.DuelBattlePanel:
                case GamePanelType.MastersAssignmentPanel:
                case GamePanelType.CraftingMenuPanel:
                case GamePanelType.CraftingItemPanel:
                case GamePanelType.CraftingResultPanel:
                case GamePanelType.EquipmentCraftingResultPanel:
                case GamePanelType.SellCraftingItemPanel:
                case GamePanelType.CraftingFailedPanel:
                case GamePanelType.UpgradeBuildingPanel:
                case GamePanelType.CelebrationPanel:
                case GamePanelType.AcceptConditionsPanel:
                case GamePanelType.RegistrationPanel:
                case GamePanelType.SetupsPanelGroupPanel:
                case GamePanelType.RecordsPanelGroupPanel:
                case GamePanelType.FinancesPanelGroupPanel:
                    return true;
            }

            return false;
        }
    }

    public class NameSetupPanel : GamePanel
    {
        /// <summary>
        /// Valid names have 3 to 20 characters inclusive. The upper bound is also the input's
        /// character limit, so typing cannot go past it.
        /// </summary>
        private const int MinNameLength = 3;
        private const int MaxNameLength = 20;

        /// <summary>
        /// Set when a name request is sent, and cleared once the server's NameState leaves Unknown.
        /// While it is set, both buttons are disabled and the text is greyed.
        /// </summary>
        private bool m_nameSubmitted;
        private readonly UILabel m_backgroundMessage;
        private readonly UIButton m_backButton;
        private readonly UIButton m_confirmButton;
        private readonly UIInput m_input;

        public NameSetupPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.NameSetupPanel)
        {
            Transform compositeImage = TransformHelpers.FindIncludingInactive(Transform, "CompositeImage");

            var uiCompositeImageTexture = compositeImage.GetComponent<UITexture>();
            m_uiRenderTexture = uiCompositeImageTexture;
            // The material is copied with Object.Instantiate, so changes to this panel's material
            // do not alter the shared asset loaded from Resources.
            m_uiRenderTexture.material = Object.Instantiate<Material>(Resources.Load<Material>("Avatar/Materials/CompositeMaterial"));
            // m_renderTexture may still be null here; CreateRenderTexture assigns it again once
            // Setup creates the texture.
            m_uiRenderTexture.mainTexture = m_renderTexture;

            SetTitle(LocalizedStringID.NameEntry_Title);
            InitialiseLabel("Message", LocalizedStringID.NameEntry_Text);

            m_backButton = InitialiseButton("Back", OnBackClicked);
            // The second callback runs when the disabled Confirm button is clicked, and explains
            // why the name is rejected.
            m_confirmButton = InitialiseButton("Confirm", OnConfirmClicked, OnConfirmClickedDisabled);
            m_backgroundMessage = InitialiseLabel("BackgroundMessage", LocalizedStringID.NameEntry_Message_EnterName);

            m_input = TransformHelpers.FindIncludingInactive(Transform, "NamePlate").GetComponent<UIInput>();
            m_input.characterLimit = MaxNameLength;
            m_input.isSelected = true;

            // Registers this panel on the scene behaviour so the input's enter event can reach
            // OnNameEntered.
            TransformHelpers.FindIncludingInactive(Transform, "NameSetupPanel").GetComponent<NameSetupPanelBehaviour>().NameSetupPanel = this;
        }

        /// <summary>
        /// The portrait only draws after this runs, because the frame update skips drawing while no
        /// render texture exists.
        /// </summary>
        public void Setup()
        {
            CreateRenderTexture();
        }

        /// <summary>
        /// Called through NameSetupPanelBehaviour when enter is pressed. It drops focus and submits
        /// exactly as Confirm does; the handler ignores its button argument, so null is passed.
        /// </summary>
        public void OnNameEntered()
        {
            m_input.isSelected = false;
            OnConfirmClicked(null);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            NGUITools.SetActive(m_backgroundMessage.gameObject, m_input.label.text.Length == 0);

            // Wait for a response from the server
            if (m_nameSubmitted && ClientRealmState.AvatarSettings.NameState != NameState.Unknown)
            {
                // Clearing the flag first means each verdict is handled once. After Invalid, the
                // player can edit the name and resubmit.
                m_nameSubmitted = false;
                if (ClientRealmState.AvatarSettings.NameState == NameState.Invalid)
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.PLAYERNAME_IS_TAKEN, true);

                    // Set focus back on the input field
                    m_input.isSelected = true;
                }
                else
                {
                    // If it's valid, apply the final portrait setup and send to the server
                    ClientRealmState.SetPortraitSetup(PortraitSetupPanel.LastAppliedSettings);

                    // And get back to the game
                    GamePanelManager.HideCurrentPanel();

                    ClientRealmState.OnAvatarNameAccepted();

                    // For unregistered players, the accepted name is also kept as the trial lord
                    // name.
                    if (!ClientRealm.IsRegistered)
                    {
                        ClientProfile.TrialUserLordName = m_input.label.text;
                    }

                    // Returning skips the button and portrait updates in the frame the panel was
                    // hidden.
                    return;
                }
            }

            m_input.label.color = m_nameSubmitted ? Color.gray : Color.white;
            // Confirm needs a name of 3 to 20 characters and no outstanding request. For example,
            // 'Al' (2 characters) keeps it disabled, while 'Ann' (3) enables it.
            m_confirmButton.isEnabled = IsValidName(m_input.label.text) && !m_nameSubmitted;
            m_backButton.isEnabled = !m_nameSubmitted;

            if (m_renderTexture != null)
            {
                // Redrawn every frame from the settings last applied in the portrait setup panel.
                // These are the same settings sent once the name is accepted.
                PortraitGenerator.RenderPortrait(PortraitSetupPanel.LastAppliedSettings.AttributeValues, m_renderTexture);
            }
        }

        protected override void DestroyRenderTexture()
        {
            if (m_renderTexture != null)
            {
                // The texture is cleared to transparent, released, then nulled. The frame update
                // then stops drawing, and CreateRenderTexture builds a fresh texture next time.
                RenderTexture.active = m_renderTexture;
                GL.Clear(true, true, Color.clear);
                RenderTexture.active = null;

                PortraitGenerator.Destroy(m_renderTexture);

                m_renderTexture = null;
            }
        }

        private void OnConfirmClicked(GameObject button)
        {
            if (IsValidName(m_input.value))
            {
                // NameState is reset to Unknown so the frame update waits for a fresh answer
                // instead of reading the previous one.
                ClientRealmState.IssuePlayerNameRequest(m_input.value);

                ClientRealmState.AvatarSettings.NameState = NameState.Unknown;
                m_nameSubmitted = true;
            }
        }

        private void CreateRenderTexture()
        {
            // An existing texture is reused. Either way it is cleared, so no earlier portrait
            // shows before the first frame draws.
            if (m_renderTexture == null)
            {
                m_renderTexture = PortraitGenerator.CreateRenderTexture();
                m_uiRenderTexture.mainTexture = m_renderTexture;
            }

            RenderTexture.active = m_renderTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = null;
        }

        private void OnConfirmClickedDisabled(GameObject button)
        {
            // Empty text gets the 'enter a name' message, and any other invalid length gets 'too
            // short'. A valid name with a request pending gets no message.
            if (m_input.label.text.Length == 0)
            {
                ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.NameEntry_Message_EnterName), true,0, true);
            }
            else if (!IsValidName(m_input.value))
            {
                ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.NameEntry_Message_NameTooShort), true, 0, true);
            }
        }

        private void OnBackClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();

            m_input.isSelected = false;

            // Back reopens the setups group on the portrait tab.
            GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait);
        }

        private static bool IsValidName(string text)
        {
            // Only the length is checked; the characters themselves are left to the server's
            // verdict.
            return text.Length >= MinNameLength && text.Length <= MaxNameLength;
        }
    }
}
