/*
 * Drives the duel matchmaking panel through three looks: ready to search, searching, and matched
 * with an opponent. Setup picks the ready or searching look from
 * ClientRealmState.HasActiveOpponentSearch. The search button either starts matchmaking and hides
 * the panel or, while a search is active, cancels it and returns to the ready look.
 * OnMatchmakingEnded receives the result, clears the search flag, and then either shows the
 * opponent's name and rendered portrait or reverts to ready with a failure message. The panel owns
 * the portrait render texture, and OnDestroy releases it.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class DuelBattlePanel : GamePanel
    {
        /// <summary>
        /// Null until a match succeeds. Unlike the other fields it is not readonly, because it is
        /// created in SetSuccessPanelLook and cleared in OnDestroy.
        /// </summary>
        private RenderTexture m_opponentIconRenderTexture;
        private readonly UITexture m_opponentIcon;
        private readonly UILabel m_opponentNameLabel;
        private readonly Transform m_readyIconTransform;
        private readonly UIButton m_cancelButton;
        private readonly Transform m_opponentDetailsTransform;
        private readonly UIButton m_searchAbortButton;
        private readonly UILabel m_searchButtonLabel;
        private readonly UILabel m_messageLabel;

        /// <summary>
        /// Set on each Setup call. It chooses the cancel button's sprite and whether cancelling
        /// reopens the battle type panel.
        /// </summary>
        private bool m_returnToBattlegrounds;

        public DuelBattlePanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.DuelBattlePanel)
        {
            SetTitle(LocalizedStringID.Raid_Title);

            m_messageLabel = GetLabel("Message");
            m_readyIconTransform = TransformHelpers.FindIncludingInactive(Transform, "ReadyIcon");
            m_opponentDetailsTransform = TransformHelpers.FindIncludingInactive(Transform, "Opponent");
            m_opponentIcon = GetTexture("OpponentIcon");
            m_opponentNameLabel = GetLabel("OpponentName");
            m_cancelButton = InitialiseButton("Cancel", OnCancelClicked);
            m_searchAbortButton = InitialiseButton("Search", OnSearchAbortButtonClicked, OnSearchAbortButtonClickedDisabled);
            m_searchButtonLabel = GetLabel("Label", m_searchAbortButton.transform);
        }

        public void Setup(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;
            m_cancelButton.GetComponent<UISprite>().spriteName = m_returnToBattlegrounds ? "RE_menu_button_back" : "RE_panel_cancel_button";

            // Opponent details are hidden on every Setup, and only SetSuccessPanelLook turns them
            // back on, so an earlier match's opponent does not reappear when the panel is shown
            // again.
            NGUITools.SetActive(m_opponentDetailsTransform.gameObject, false);

            if (ClientRealmState.HasActiveOpponentSearch)
            {
                SetSearchingPanelLook();
            }
            else
            {
                SetReadyPanelLook();
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Recomputed every frame: the button is enabled only while the army can go to battle
            // and no duel is pending. While it is disabled, clicks go to
            // OnSearchAbortButtonClickedDisabled.
            m_searchAbortButton.isEnabled = ClientRealmState.ArmyCanGoToBattle && !ClientRealmState.HasPendingDuel();
        }

        private void OnDestroy()
        {
            // Clean up the texture.
            if (m_opponentIconRenderTexture != null)
            {
                // The texture is detached from the UI before it is destroyed, so the UITexture is
                // not left pointing at a released texture.
                m_opponentIcon.mainTexture = null;
                PortraitGenerator.Destroy(m_opponentIconRenderTexture);
                m_opponentIconRenderTexture = null;
            }
        }

        public void OnMatchmakingEnded(bool success, string opponentName, PortraitConfig opponentPortraitConfig)
        {
            // The search flag is cleared whether or not the match succeeded, so the next Setup
            // shows the ready look rather than the searching look.
            ClientRealmState.HasActiveOpponentSearch = false;

            if (success)
            {
                // The success look hides the search and cancel buttons as well as the ready icon.
                SetSuccessPanelLook(opponentName, opponentPortraitConfig);

                // Return to the realm.
                ClientRealmState.UIManager.GamePanelManager.RealmMenuPanel.Hide(false);
            }
            else
            {
                SetReadyPanelLook();

                // Display a message
                ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Raid_Searching_Failed));
            }
        }

        /// <summary>
        /// Shared by all three looks. It sets the message text and the search button's caption, and
        /// toggles the ready icon and both buttons. It does not touch the opponent details, which
        /// Setup and SetSuccessPanelLook handle.
        /// </summary>
        private void SetPanelLook(LocalizedStringID messageStringID, LocalizedStringID searchButtonStringID, bool showReadyIcon,
            bool showSearchAbortButton, bool showCancelButton)
        {
            m_messageLabel.text = LanguageManager.GetLocalizedString(messageStringID);
            m_searchButtonLabel.text = LanguageManager.GetLocalizedString(searchButtonStringID);

            NGUITools.SetActive(m_readyIconTransform.gameObject, showReadyIcon);
            NGUITools.SetActive(m_cancelButton.gameObject, showCancelButton);
            NGUITools.SetActive(m_searchAbortButton.gameObject, showSearchAbortButton);
        }

        private void SetReadyPanelLook()
        {
            SetPanelLook(LocalizedStringID.Raid_ReadyToSearch, LocalizedStringID.Raid_SearchButton_Search, true, true, true);
            // Only the ready look clears the opponent name. The searching look keeps whatever text
            // was there.
            m_opponentNameLabel.text = null;
        }

        private void SetSearchingPanelLook()
        {
            // While searching, the ready icon is hidden and the same button reads as abort.
            SetPanelLook(LocalizedStringID.Raid_Searching, LocalizedStringID.Raid_SearchButton_Abort, false, true, true);
        }

        private void SetSuccessPanelLook(string opponentName, PortraitConfig opponentPortraitConfig)
        {
            SetPanelLook(LocalizedStringID.Raid_Searching_Success, LocalizedStringID.Raid_SearchButton_Search, false, false, false);

            // Update the opponent portrait.
            m_opponentIconRenderTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
            // Assigning the texture to the UI before rendering the portrait into it means the icon
            // shows the portrait as soon as rendering completes.
            m_opponentIcon.mainTexture = m_opponentIconRenderTexture;
            PortraitGenerator.RenderPortrait(opponentPortraitConfig.AttributeValues, m_opponentIconRenderTexture);

            // Update the name.
            m_opponentNameLabel.text = opponentName;

            NGUITools.SetActive(m_opponentDetailsTransform.gameObject, true);
        }

        private void OnSearchAbortButtonClicked(GameObject button)
        {
            // The search button acts as a toggle, and the active-search flag decides its meaning:
            // if a search is running it aborts, otherwise it starts one.
            if (ClientRealmState.HasActiveOpponentSearch)
            {
                // The flag is cleared before the cancel order is issued, so a click on the next
                // frame is treated as a new search.
                ClientRealmState.HasActiveOpponentSearch = false;

                ClientRealmState.IssueOrderDuelRequestCancel();

                SetReadyPanelLook();
            }
            else
            {
                // The player has just sent off a matchmaking request. Hide the ui: once the request has succeeded, we'll show the panel again.
                ClientRealmState.StartMatchmaking(-1);
                GamePanelManager.HideCurrentPanel();
            }
        }

        private void OnSearchAbortButtonClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowCannotGoToBattleMessage();
        }

        private void OnCancelClicked(GameObject button)
        {
            // The current panel is hidden first. When the panel was opened from the battle type
            // panel, that panel is then shown again.
            GamePanelManager.HideCurrentPanel();
            if (m_returnToBattlegrounds)
            {
                GamePanelManager.TryShowBattleTypePanel();
            }
        }
    }
}
