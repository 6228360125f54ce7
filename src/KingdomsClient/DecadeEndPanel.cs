using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Announces the end of a decade; the player must accept it, which tells the server.
    /// </summary>
    public class DecadeEndPanel : GamePanel
    {
        public DecadeEndPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.DecadeEndPanel)
        {
            SetTitle(LocalizedStringID.Heroes_Title);
            InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.Structure_Action_Accept);
        }

        public override bool UserMustClose
        {
            get { return true; }
        }

        private void OnAcceptClicked(GameObject button)
        {
            ClientRealmState.IssueEndOfDecadeAcceptedOrder();
            GamePanelManager.HideCurrentPanel();
        }
    }
}
