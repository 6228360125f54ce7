/*
 * Setup stores the cell and nothing else; the title and the Confirm button are fixed in the
 * constructor. Confirm issues the destroy request for the stored cell and then closes the current
 * panel, so Setup must run before the player can click.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The crafting came to nothing but scrap; Confirm clears the item from the blacksmith.
    /// </summary>
    public class CraftingFailedPanel : GamePanel
    {
        private GridCell m_cell;

        public CraftingFailedPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.CraftingFailedPanel)
        {
            SetTitle(LocalizedStringID.Crafting_Title_ScrapCrafted);
            InitialiseButton("Confirm", OnConfirmClicked, null, LocalizedStringID.Structure_Action_Accept);
        }

        public override bool UserMustClose
        {
            get { return true; }
        }

        /// <summary>
        /// The same panel object can be reused for another cell by calling Setup again.
        /// </summary>
        public void Setup(GridCell cell)
        {
            m_cell = cell;
        }

        private void OnConfirmClicked(GameObject button)
        {
            ClientRealmState.IssueCraftDestroyRequest(m_cell);
            GamePanelManager.HideCurrentPanel();
        }
    }
}
