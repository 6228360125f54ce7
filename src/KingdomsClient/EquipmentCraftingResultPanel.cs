/*
 * Shows the result of a finished crafting job for a grid cell and lets the player keep it or sell
 * it. Setup looks up the cell's crafting item and its quality, then fills the title, name, bonus
 * and icon. The cell it stores is what the Confirm and Sell buttons later act on.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// A crafted piece of equipment or medal is ready: its name, icon and quality bonus; it can
    /// be kept or sold.
    /// </summary>
    public class EquipmentCraftingResultPanel : GamePanel
    {
        private readonly UILabel m_itemNameLabel;
        private readonly UILabel m_bonusLabel;
        private readonly UISprite m_itemSprite;
        private GridCell m_cell;

        public EquipmentCraftingResultPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.EquipmentCraftingResultPanel)
        {
            m_itemNameLabel = GetLabel("ItemName");
            m_bonusLabel = GetLabel("BonusAmount");
            m_itemSprite = GetSprite("ItemSprite");
            InitialiseButton("Confirm", OnConfirmClicked, null, LocalizedStringID.Structure_Action_Accept);
            InitialiseButton("Sell", OnSellClicked, null, LocalizedStringID.Crafting_Action_Sell);
        }

        public override bool UserMustClose
        {
            get { return true; }
        }

        /// <summary>
        /// Must be called before either button is used, since both act on the cell stored here.
        /// </summary>
        public void Setup(GridCell cell)
        {
            m_cell = cell;
            CraftingItem craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem(cell);
            CraftingQualityType quality = ClientRealmState.ClientCraftingManager.GetCraftingQuality(craftingItem);

            SetTitle(ClientCraftingManager.GetCraftedHeaderTitle(craftingItem.Type, craftingItem.ItemIndex));
            m_itemNameLabel.text = LanguageManager.GetLocalizedString(CraftingItem.GetNameID(craftingItem.Type, craftingItem.ItemIndex));
            m_bonusLabel.text = ClientRealmState.ClientCraftingManager.GetBonusStringForQuality(craftingItem);
            // Troop equipment icons depend on the quality; any other item type is drawn from its
            // medal type alone.
            m_itemSprite.spriteName = craftingItem.Type == CraftingItemType.Troopsequipments
                ? ClientCraftingManager.GetEquipmentItemSpriteName(CraftingItem.GetEquipmentType(craftingItem.ItemIndex), quality)
                : EquipmentItemTypeInfo.GetEquipmentItemSpriteName(CraftingItem.GetMedalType(craftingItem.ItemIndex));
        }

        private void OnConfirmClicked(GameObject button)
        {
            // Issues the seen-reward order for the stored cell before closing.
            ClientRealmState.IssueCraftingSeenRewardOrder(m_cell);
            GamePanelManager.HideCurrentPanel();
        }

        private void OnSellClicked(GameObject button)
        {
            // This panel is hidden first, and then the sell panel is requested with the same cell.
            GamePanelManager.HideCurrentPanel();
            GamePanelManager.TryShowSellCraftingItemPanel(m_cell);
        }
    }
}
