/*
 * Shows a minimal advisor message with no buttons; Setup only sets the label text, and the panel
 * can be set up again while it is already showing.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class AdvisorVerySmallPanel : GamePanel, IAdvisorPanel
    {
        public AdvisorVerySmallPanel(PanelManager panelManager) : 
            base(panelManager, GamePanelType.AdvisorVerySmallPanel)
        {
            m_label = GetLabel("Label");
        }

        public override bool CanInitialiseWhilstActive
        {
            get
            {
                return true;
            }
        }

        public void Setup(string text, bool unused = false)
        {
            m_label.text = text;
        }

        private readonly UILabel m_label;
    }
}
