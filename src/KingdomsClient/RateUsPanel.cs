/*
 * Shows a rate-the-game prompt whose star graphic and Rate button both open the current platform's
 * store page, then close the panel through the cancel path. Setup records whether the prompt came
 * from the game options menu. That flag makes closing return to the game menu panel and swaps the
 * cancel sprite to a back-button look. Setup also re-binds the cancel handler that the constructor
 * already set.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class RateUsPanel : GamePanel
    {
        /// <summary>
        /// Set by Setup; when true, closing the prompt reopens the game menu so the player lands
        /// back in options.
        /// </summary>
        bool m_openedFromGameOptions;

        public RateUsPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.RateUsPanel)
        {
            var title = TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>();
            title.text = LanguageManager.GetLocalizedString(LocalizedStringID.RateTheGame_Title);

            var infoText = TransformHelpers.FindIncludingInactive(Transform, "Info").GetComponent<UILabel>();
            infoText.text = LanguageManager.GetLocalizedString(LocalizedStringID.RateTheGame_Description);
            
            // The star strip and the Rate button share OnRateClicked, so tapping either opens the
            // store.
            UIButton rateButtonTransform = TransformHelpers.FindIncludingInactive(Transform, "Stars").GetComponent<UIButton>();
            rateButtonTransform.GetComponent<UIButtonClick>().OnClicked = OnRateClicked;
            
            UIButton buttonSprite = TransformHelpers.FindIncludingInactive(Transform, "Rate").GetComponent<UIButton>();
            buttonSprite.GetComponent<UIButton>().GetLabel().text = LanguageManager.GetLocalizedString(LocalizedStringID.RateTheGame_Action);
            buttonSprite.GetComponent<UIButtonClick>().OnClicked = OnRateClicked;

            UIButton cancelSprite = TransformHelpers.FindIncludingInactive(Transform, "Cancel").GetComponent<UIButton>();
            cancelSprite.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;
        }
        
        public void Setup(bool fromOptionsPanel)
        {
            m_openedFromGameOptions = fromOptionsPanel;
            UIButton cancelSprite = TransformHelpers.FindIncludingInactive(Transform, "Cancel").GetComponent<UIButton>();
            cancelSprite.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;

            // From options the cancel control looks like a back button, matching the return to the
            // game menu; otherwise it looks like a plain cancel.
            var spriteName = fromOptionsPanel ? "RE_menu_button_back" : "RE_panel_cancel_button";
            cancelSprite.GetComponent<UISprite>().spriteName = spriteName;
        }

        void OnRateClicked(UnityEngine.GameObject button)
        {
            // The store page is chosen by platform: iOS, then Android, and any other platform
            // falls through to a desktop store page.
            if (Client.IsIos)
                Application.OpenURL("https://itunes.apple.com/us/app/total-war-battles-kingdom/id992140314?ls=1&mt=8");
            else if (Client.IsAndroid)
                Application.OpenURL("market://details?id=com.dorbetor.twbkingdom");
            else
                Application.OpenURL("http://store.steampowered.com/app/300080/");

            // Reuses the cancel path so the panel closes and, when opened from options, the game
            // menu comes back.
            OnCancelClicked(null);
        }

        void OnCancelClicked(UnityEngine.GameObject button)
        {
            // The panel is hidden before the menu is shown; in the reverse order HideCurrentPanel
            // would act on whatever panel is current after ShowGameMenuPanel.
            GamePanelManager.HideCurrentPanel();

            if (m_openedFromGameOptions)
            {
                m_panelManager.ShowGameMenuPanel();
            }
        }
    }
}
