/*
 * Carries a list of terms-of-service selection types and a preselected index into
 * TermsOfServicePanel.Setup when Initialise runs on the panel it is given, and then reports
 * success.
 */
using System.Collections.Generic;

namespace KingdomsClient
{
    public class TermsOfServicePanelInitialiser : GamePanelInitialiser
    {
        private readonly List<TermsOfServicePanel.TermsOfServiceSelectionType> m_typesList;
        private readonly int m_preselectedIndex;

        public TermsOfServicePanelInitialiser(List<TermsOfServicePanel.TermsOfServiceSelectionType> typesList, int preselectedIndex)
        {
            m_typesList = typesList;
            m_preselectedIndex = preselectedIndex;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as TermsOfServicePanel).Setup(m_typesList, m_preselectedIndex);
            return true;
        }
    }
}
