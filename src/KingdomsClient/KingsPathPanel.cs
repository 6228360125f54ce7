/*
 * Builds the Kings Path choice for one stage. Setup picks the gendered title and advisor strings,
 * collects the main quest line objective sets whose title key belongs to that stage, and shows up
 * to three of them on the quest buttons. Each button keeps its objective set index as its click
 * ID, which OnQuestClicked sends back when starting the quest before closing the panel.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Offers the quests of a Kings Path stage ("Quest0".."Quest2"), with the advisor's words
    /// for that stage; the player picks one to start.
    /// </summary>
    public class KingsPathPanel : GamePanel
    {
        private const int MaxQuestChoices = 3;

        private readonly UIButton[] m_questButtons = new UIButton[MaxQuestChoices];

        public KingsPathPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.KingsPathPanel)
        {
            InitialiseLabel("ObjectiveTitle", LocalizedStringID.Kings_Path_Header_Objective);
            for (int i = 0; i < MaxQuestChoices; ++i)
            {
                m_questButtons[i] = InitialiseButton("Quest" + i, OnQuestClicked);
            }
        }

        public override bool UserMustClose
        {
            get { return true; }
        }

        /// <summary>
        /// Stage 0 offers the "Kings_Path1_…" quests, stage 1 the "Kings_Path2_…" ones, and so on.
        /// </summary>
        public void Setup(int stage)
        {
            // A female avatar switches the title and advisor keys to their "_Female" variants.
            string suffix = ClientRealm.AvatarPortraitConfig.Gender == GenderType.Female ? "_Female" : string.Empty;
            SetTitle(LanguageManager.GetLocalizedString("Kings_Path_Title" + suffix));
            InitialiseLabel("AdvisorText", LanguageManager.GetLocalizedString("Kings_Path_Advisor" + (stage + 1) + suffix));

            // The trailing underscore keeps stage 0 ("Kings_Path1_") from also matching titles of
            // stage 10 ("Kings_Path10_"). Matches are kept in array order.
            string stagePrefix = "Kings_Path" + (stage + 1) + "_";
            var questIndices = new List<int>();
            for (int i = 0; i < MainQuestLineObjectiveSets.ObjectivesSets.Length; ++i)
            {
                if (MainQuestLineObjectiveSets.ObjectivesSets[i].TitleLabel.StartsWith(stagePrefix))
                {
                    questIndices.Add(i);
                }
            }

            for (int i = 0; i < MaxQuestChoices; ++i)
            {
                // Buttons beyond the number of matches are deactivated, and matches past the third
                // are not offered.
                bool used = i < questIndices.Count;
                NGUITools.SetActive(m_questButtons[i].gameObject, used);
                if (used)
                {
                    string title = MainQuestLineObjectiveSets.ObjectivesSets[questIndices[i]].TitleLabel;
                    m_questButtons[i].GetComponent<UIButtonClick>().ID = questIndices[i];
                    InitialiseLabel("Name", LanguageManager.GetLocalizedString(title), m_questButtons[i].transform);
                    InitialiseLabel("Description", LanguageManager.GetLocalizedString(title + "_Description"), m_questButtons[i].transform);
                }
            }

            // Each Setup call sends this order after the buttons are filled.
            ClientRealmState.IssueKingsPathChoiceOfferedOrder();
        }

        private void OnQuestClicked(GameObject button)
        {
            // Each of these quests has a single objective.
            ClientRealmState.IssueStartKingsPathQuest(button.GetComponent<UIButtonClick>().ID, 0);
            GamePanelManager.HideCurrentPanel();
        }
    }
}
