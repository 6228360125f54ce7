/*
 * Lets the player pick one of three artifacts at a church and unlock the power it grants. Each
 * option column covers three consecutive power-type indices, and the option shows the artifact of
 * the first power in that column that is still locked; a column with every power unlocked is
 * hidden. Clicking an option records its column and resolves the artifact, and each frame update
 * redraws the options, highlights the selection and fills the detail labels. Confirm issues the
 * unlock order for the stored cell and closes the panel; Cancel only closes it. Setup must supply
 * the church cell and clears any earlier choice.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ChurchPanel : GamePanel
    {
        /// <summary>
        /// Matches the three Option children and the three columns queried in the frame update.
        /// </summary>
        private const int OptionsCount = 3;

        private KingdomsRealm.GridCell m_currentCell;

        private ArtifactType m_currentArtifact;
        private readonly UILabel m_optionName;
        private readonly UILabel m_optionFlavor;
        private readonly UILabel m_powerName;
        private readonly UILabel m_powerFlavor;
        private readonly UISprite m_powerSprite;
        private readonly UIButton m_confirmButton;
        private readonly UIGridExtended m_optionsGrid;

        /// <summary>
        /// -1 means nothing is selected; this, or m_currentArtifact being None, makes the frame
        /// update show the prompt instead of the details.
        /// </summary>
        private int m_currentOptionIndex = -1;

        /// <summary>
        /// Indexed by column, parallel to the Option1 to Option3 transforms found in the
        /// constructor.
        /// </summary>
        readonly UIButton[] m_optionButtons = new UIButton[OptionsCount];
        readonly UISprite[] m_optionSprites = new UISprite[OptionsCount];
        readonly UISprite[] m_optionBorderSprites = new UISprite[OptionsCount];

        public ChurchPanel(PanelManager panelManager) : base(panelManager, GamePanelType.ChurchPanel)
        {
            Transform titleTransform = TransformHelpers.FindIncludingInactive(Transform, "Title");
            titleTransform.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Church_Title);

            Transform[] optionsTransform = {
                TransformHelpers.FindIncludingInactive(Transform, "Option1"),
                TransformHelpers.FindIncludingInactive(Transform, "Option2"),
                TransformHelpers.FindIncludingInactive(Transform, "Option3")
            };

            m_optionsGrid = TransformHelpers.FindIncludingInactive(Transform, "1Thumbs").GetComponent<UIGridExtended>();
            // Repositioning snaps instead of animating, so hiding an option closes its gap in the
            // same frame.
            m_optionsGrid.animateSmoothly = false;

            for (int diceIndex = 0; diceIndex < OptionsCount; ++diceIndex)
            {
                m_optionButtons[diceIndex] = optionsTransform[diceIndex].GetComponent<UIButton>();

                m_optionSprites[diceIndex] =
                    TransformHelpers.FindIncludingInactive(optionsTransform[diceIndex], "Icon")
                        .GetComponent<UISprite>();

                m_optionBorderSprites[diceIndex] = optionsTransform[diceIndex].GetComponent<UISprite>();

                optionsTransform[diceIndex].GetComponent<UIButtonClick>().OnClicked = OptionClicked;
                optionsTransform[diceIndex].GetComponent<UIButtonClick>().OnClickedDisabled =
                    OptionClickedWhenDisabled;
            }

            m_optionName = TransformHelpers.FindIncludingInactive(Transform, "1NameLabel").GetComponent<UILabel>();
            m_optionFlavor = TransformHelpers.FindIncludingInactive(Transform, "2FlavorTextLabel").GetComponent<UILabel>();
            m_powerName = TransformHelpers.FindIncludingInactive(Transform, "3PowerNameLabel").GetComponent<UILabel>();
            m_powerFlavor = TransformHelpers.FindIncludingInactive(Transform, "6PowerFlavorTextLabel").GetComponent<UILabel>();
            m_powerSprite = TransformHelpers.FindIncludingInactive(Transform, "5PowerSprite").GetComponent<UISprite>();

            Transform cancelTransform = TransformHelpers.FindIncludingInactive(Transform, "Cancel");
            Transform confirmTransform = TransformHelpers.FindIncludingInactive(Transform, "Confirm");
            m_confirmButton = confirmTransform.GetComponent<UIButton>();
            cancelTransform.GetComponent<UIButtonClick>().OnClicked = OnCancel;
            confirmTransform.GetComponent<UIButtonClick>().OnClicked = OnConfirmed;
        }

        public void Setup(KingdomsRealm.GridCell cell)
        {
            m_currentCell = cell;

            m_currentOptionIndex = -1;
            m_currentArtifact = ArtifactType.None;

            // Redraws straight away so details from a previous church are not shown for a frame.
            PanelFrameStepUpdate(0.0f);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Recomputed every frame, so an option changes or disappears as soon as its column's
            // powers become unlocked.
            ArtifactType[] currentArtifacts =
                {GetCurrentArtifactForColumn(0), GetCurrentArtifactForColumn(1), GetCurrentArtifactForColumn(2)};

            for (int optionIndex = 0; optionIndex < OptionsCount; ++optionIndex)
            {
                if (currentArtifacts[optionIndex] != ArtifactType.None)
                {
                    m_optionSprites[optionIndex].spriteName = ArtifactTypeInfo.GetArtifactSpriteName(currentArtifacts[optionIndex]);
                    NGUITools.SetActive(m_optionButtons[optionIndex].gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(m_optionButtons[optionIndex].gameObject, false);
                }

                // Only the selected option, and only while it resolved to an artifact, gets its
                // Highlight child shown.
                if (m_currentOptionIndex == optionIndex && m_currentArtifact != ArtifactType.None)
                {
                    NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_optionButtons[optionIndex].transform, "Highlight").gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_optionButtons[optionIndex].transform, "Highlight").gameObject, false);
                }

                m_optionButtons[optionIndex].isEnabled = true;
            }

            // Called after the active toggles above so that hidden options are left out of the
            // layout.
            m_optionsGrid.Reposition();
            
            // The details use m_currentArtifact as resolved at click time; it is not re-read from
            // the columns here.
            if (m_currentOptionIndex >= 0 && m_currentArtifact != ArtifactType.None)
            {
                PowerType powerType = ArtifactTypeInfo.GetPowerType(m_currentArtifact);

                m_optionName.text = LanguageManager.GetLocalizedString(ArtifactTypeInfo.GetArtifactNameStringID(m_currentArtifact));
                m_optionFlavor.text = LanguageManager.GetLocalizedString(ArtifactTypeInfo.GetArtifactFlavourStringID(m_currentArtifact));
                m_powerName.text = GamePanelManager.GetPowerName(powerType);
                m_powerFlavor.text = GamePanelManager.GetPowerDescriptionText(powerType);
                m_powerSprite.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(powerType);

                NGUITools.SetActive(m_optionFlavor.gameObject, true);
                NGUITools.SetActive(m_powerName.gameObject, true);
                NGUITools.SetActive(m_powerFlavor.gameObject, true);
                NGUITools.SetActive(m_powerSprite.gameObject, true);
                NGUITools.SetActive(m_confirmButton.gameObject, true);
            }
            else
            {
                HideInfo();
            }
        }

        /// <summary>
        /// Scans indices 3*column to 3*column+2 in order and returns the artifact for the first
        /// power not yet unlocked, or None when all three are unlocked. Example: for column 1 it
        /// checks 3, 4 and 5; if 3 is unlocked and 4 is not, it returns the artifact for power 4.
        /// </summary>
        private ArtifactType GetCurrentArtifactForColumn(int column)
        {
            int firstPowerTypeIndex = 3 * column;
            for (int i = firstPowerTypeIndex; i <= firstPowerTypeIndex + 2; ++i)
            {
                var powerType = m_clientRealm.BattleSystemSettings.GetPowerType(i);
                if (!ClientRealmState.MilitaryConfig.IsPowerUnlocked(powerType))
                {
                    return PowerTypeInfo.GetArtifactType(powerType);
                }
            }

            return ArtifactType.None;
        }

        private void HideInfo()
        {
            // Resets the name label to the choose prompt and hides everything that depends on a
            // selection, including Confirm, so nothing can be confirmed without a choice.
            m_optionName.text = LanguageManager.GetLocalizedString(LocalizedStringID.Church_ChooseArtifact);

            NGUITools.SetActive(m_optionFlavor.gameObject, false);
            NGUITools.SetActive(m_powerName.gameObject, false);
            NGUITools.SetActive(m_powerFlavor.gameObject, false);
            NGUITools.SetActive(m_powerSprite.gameObject, false);
            NGUITools.SetActive(m_confirmButton.gameObject, false);
        }

        private void OnCancel(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

        private void OnConfirmed(GameObject button)
        {
            // With no artifact selected no order is issued, but the panel still closes.
            if (m_currentArtifact != ArtifactType.None)
            {
                ClientRealmState.IssueUnlockPowerType(m_currentCell, ArtifactTypeInfo.GetPowerType(m_currentArtifact));
            }
            GamePanelManager.HideCurrentPanel();
        }

        private void OptionClicked(GameObject button)
        {
            // Button names must be Option1 to Option3; any other name leaves the previous index in
            // place.
            switch (button.name)
            {
                case "Option1":
                    m_currentOptionIndex = 0;
                    break;
                case "Option2":
                    m_currentOptionIndex = 1;
                    break;
                case "Option3":
                    m_currentOptionIndex = 2;
                    break;
            }

            // The artifact is resolved once here; a column whose powers are all unlocked gives
            // None, which keeps the details hidden.
            m_currentArtifact = GetCurrentArtifactForColumn(m_currentOptionIndex);
        }

        private void OptionClickedWhenDisabled(GameObject button)
        {

        }
    }
}
