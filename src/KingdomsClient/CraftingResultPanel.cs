/*
 * Setup must run before the panel is shown. It fetches the cell's CraftingItem from the client
 * crafting manager and fills the title, the name label and the quality label from the item's type,
 * index and quality. The Confirm handler later reuses both the stored cell and the stored item.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// A crafted unit or battle consumable is ready: its name and quality; Confirm takes it and
    /// tells the server the reward was seen.
    /// </summary>
    public class CraftingResultPanel : GamePanel
    {
        private readonly UILabel m_itemNameLabel;
        private readonly UILabel m_qualityLabel;
        private GridCell m_cell;
        private CraftingItem m_craftingItem;

        public CraftingResultPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.CraftingResultPanel)
        {
            m_itemNameLabel = GetLabel("ItemName");
            m_qualityLabel = GetLabel("Quality");
            InitialiseButton("Confirm", OnConfirmClicked, null, LocalizedStringID.Structure_Action_Accept);
        }

        public override bool UserMustClose
        {
            get { return true; }
        }

        public void Setup(GridCell cell)
        {
            m_cell = cell;
            // The result is dereferenced straight away, so the cell must hold a crafting item when
            // Setup is called.
            m_craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem(cell);
            SetTitle(ClientCraftingManager.GetCraftedHeaderTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));
            m_itemNameLabel.text = LanguageManager.GetLocalizedString(CraftingItem.GetNameID(m_craftingItem.Type, m_craftingItem.ItemIndex));
            m_qualityLabel.text = ClientRealmState.ClientCraftingManager.GetBonusStringForQuality(m_craftingItem);
        }

        private void OnConfirmClicked(GameObject button)
        {
            // A crafted unit joins the army.
            if (m_craftingItem.Type == CraftingItemType.MilitaryUnit)
            {
                ClientRealmState.IssuePickupCraftedUnitOrder();
            }
            // The seen-reward order is sent for every item type, after the unit pickup order when
            // there is one.
            ClientRealmState.IssueCraftingSeenRewardOrder(m_cell);
            GamePanelManager.HideCurrentPanel();
        }
    }
}
