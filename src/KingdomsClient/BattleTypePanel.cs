/*
 * Builds the battle-type selection panel with four buttons, each enabled or padlocked according to
 * gated-content unlock state, and each with one handler for enabled clicks and another for
 * disabled clicks. The constructor wires the exit button and initialises the buttons. Setup
 * re-runs that initialisation so that unlock changes show when the panel is reused. Every frame,
 * each of the first three buttons is highlighted while its target panel has unseen changes, and
 * clicking through to that panel clears those changes. The fourth button is hard-coded as disabled
 * and padlocked.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class BattleTypePanel : GamePanel
    {
        public BattleTypePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.BattleTypePanel)
        {
            SetTitle(LocalizedStringID.Encounter_Title);

            Transform footerTransform = TransformHelpers.FindIncludingInactive(Transform, "Footer");
            TransformHelpers.FindIncludingInactive(footerTransform, "Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            InitialiseButtons();
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // The three highlight widgets are looked up by name on every frame, so renaming a
            // "BattleTypeN" object in the prefab breaks both the highlight and the button setup.
            bool showHighlight = ClientRealmState.HasPanelChanged(GamePanelType.MissionsBattlePanel);
            m_uiManager.HighlightWidget(TransformHelpers.FindIncludingInactive(Transform, "BattleType0").gameObject, showHighlight);

            showHighlight = ClientRealmState.HasPanelChanged(GamePanelType.QuestBattlePanel);
            m_uiManager.HighlightWidget(TransformHelpers.FindIncludingInactive(Transform, "BattleType1").gameObject, showHighlight);

            showHighlight = ClientRealmState.HasPanelChanged(GamePanelType.DuelBattlePanel);
            m_uiManager.HighlightWidget(TransformHelpers.FindIncludingInactive(Transform, "BattleType2").gameObject, showHighlight);
        }

        public void Setup()
        {
            InitialiseButtons();
        }

        private void InitialiseButtons()
        {
            // For the quest button, the enabled state needs both the unlock and an active battle
            // quest, but the padlock follows only the unlock. An unlocked player with no active
            // quest therefore sees a disabled button with no padlock, a case that
            // OnQuestClickedWhenDisabled handles separately.
            InitialiseButton("BattleType0", "Padlock0", LocalizedStringID.Encounter_Mission, OnMissionsBattleClicked, OnMissionsClickedWhenDisabled, ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Missions), !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Missions));
            InitialiseButton("BattleType1", "Padlock1", LocalizedStringID.Unlock_Header_BattleQuests, OnQuestBattleClicked, OnQuestClickedWhenDisabled, ClientRealmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests) && ClientRealmState.ActiveBattleQuest != null, !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests));
            InitialiseButton("BattleType2", "Padlock2", LocalizedStringID.Encounter_Raid, OnDuelClicked, OnDuelClickedWhenDisabled, ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling), !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling));
            // The throne war button is passed enabled false and padlock true regardless of game
            // state.
            InitialiseButton("BattleType3", "Padlock3", LocalizedStringID.Encounter_ThroneWar, OnThroneWarClicked, OnThroneWarClickedWhenDisabled, false, true);
        }

        /// <summary>
        /// Calls the base overload that hooks both click handlers, then sets the enabled flag and
        /// the padlock independently, so a button can be disabled without showing a padlock.
        /// </summary>
        private void InitialiseButton(string gameObjectName, string padLockName, LocalizedStringID labelStringID, UIButtonClick.Clicked clicked, UIButtonClick.Clicked clickedDisabled, bool enabled, bool showPadLock)
        {
            UIButton button = InitialiseButton(gameObjectName, clicked, clickedDisabled);
            button.isEnabled = enabled;
            // The label is searched under the button's own transform, so every button needs its
            // own child named "Label".
            InitialiseLabel("Label", labelStringID, button.transform);

            // The padlock is searched under the whole panel rather than under the button, so each
            // padlock name must be unique within the panel.
            NGUITools.SetActive((TransformHelpers.FindIncludingInactive(Transform, padLockName)).gameObject, showPadLock);
        }

        private void OnExitClicked(GameObject button)
        {
            this.GamePanelManager.HideCurrentPanel();
        }

        private void OnMissionsBattleClicked(GameObject button)
        {
            GamePanelManager.ShowMissionsBattlePanel(returnToBattlegrounds: true);
            ClientRealmState.ClearPanelChanges(GamePanelType.MissionsBattlePanel);
        }

        private void OnQuestBattleClicked(GameObject button)
        {
            GamePanelManager.ShowQuestBattlePanel(true);
            ClientRealmState.ClearPanelChanges(GamePanelType.QuestBattlePanel);
        }

        private void OnDuelClicked(GameObject button)
        {
            // Unlike the missions and quest handlers, this closes the current panel before trying
            // to open the duel panel.
            GamePanelManager.HideCurrentPanel();
            GamePanelManager.TryShowDuelBattlePanel(true);
            ClientRealmState.ClearPanelChanges(GamePanelType.DuelBattlePanel);
        }

        private void OnThroneWarClicked(GameObject button)
        {

        }

        private void OnMissionsClickedWhenDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.Missions));
        }

        private void OnQuestClickedWhenDisabled(GameObject button)
        {
            // The button can be disabled for two reasons. If the content is already unlocked, it
            // is disabled only because there is no active battle quest, so the player is told that
            // all quests are complete instead of being shown the unlock requirements.
            if (ClientRealmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests))
            {
                ClientRealmState.ShowMessage(LocalizedStringID.BattleQuests_Message_AllComplete);
            }
            else
            {
                ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.BattleQuests));
            }
        }

        private void OnDuelClickedWhenDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.Dueling));
        }

        private void OnThroneWarClickedWhenDisabled(GameObject button)
        {
            // Unlike the other disabled handlers, this one resolves the localized string itself
            // and passes the resulting text to ShowMessage.
            ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Requirement_ThroneWar));
        }
    }
}
