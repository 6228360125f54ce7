/*
 * Shows the master-objective page of the quests panel. The constructor finds the page and wires
 * its button, through the owning QuestsInfoPanel, to open the masters setup panel. Show displays
 * and rebuilds the page only while a master objective is active. BuildDisplay fills the title and
 * a single description label from MasterHelpers. StateValue packs the objective's type,
 * completion, count and two progress values into one ulong, or returns 0 when none is active.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class MasterQuestsPage : QuestsPage
    {
        private readonly GameObject m_title;

        public MasterQuestsPage(QuestsInfoPanel questInfoPanel)
            : base(questInfoPanel)
        {
            m_gameObject = Transform.FindIncludingInactive("MasterQuestPage").gameObject;

            // The button is searched under the page's own object, so it must be a child of
            // MasterQuestPage.
            GameObject button = m_gameObject.transform.FindIncludingInactive("MasterQuestButton").gameObject;
            button.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title);
            button.GetComponent<UIButtonClick>().OnClicked = questInfoPanel.OnMasterQuestButtonClicked;

            m_title = Transform.FindIncludingInactive("Title").gameObject;
        }

        public override void Show(bool show)
        {
            bool showPage = show && ClientRealmState.ActiveMasterObjective != null;
            base.Show(showPage);
            if (showPage)
            {
                BuildDisplay();
            }
        }

        protected override void BuildDisplay()
        {
            m_title.GetComponent<UILabel>().text = MasterHelpers.GetMasterTitleString(ClientRealmState.ActiveMasterObjective.MasterType, LanguageManager);

            string description = MasterHelpers.GetDemandsDescription(ClientRealmState.ActiveMasterObjective, LanguageManager);
            GameObject objective = Transform.FindIncludingInactive("Objective").gameObject;
            objective.GetComponent<UILabel>().text = description;
        }

        protected override ulong StateValue
        {
            get
            {
                if (ClientRealmState.ActiveMasterObjective == null)
                {
                    return 0;
                }

                // Master type goes from bit 49, the completion flag at bit 48, objective count
                // from bit 32, the first progress from bit 16 and the second progress in the low
                // bits. Type 2, complete, count 3 and progress 1 and 2 give
                // (2<<49)|(1<<48)|(3<<32)|(1<<16)|2.
                ulong value = ((ulong)ClientRealmState.ActiveMasterObjective.MasterType) << 49;
                value |= ((ulong)(ClientRealmState.ActiveMasterObjective.IsComplete ? 1 : 0)) << 48;
                value |= (((ulong)ClientRealmState.ActiveMasterObjective.ObjectiveCount) << 32);
                value |= (((ulong)ClientRealmState.ActiveMasterObjective.ProgressCount1) << 16);
                value |= (uint)ClientRealmState.ActiveMasterObjective.ProgressCount2;

                return value;
            }
        }
    }
}
