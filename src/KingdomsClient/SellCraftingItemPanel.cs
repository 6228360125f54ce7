/*
 * Confirmation panel for selling the crafted item on a grid cell. Setup looks up the cell's item
 * and fills in its name, sprite, quality bonus and gold sell price. Confirm hides the panel and
 * issues the sell order. Cancel hides it and reopens the post-crafting panel for the cell stored
 * by Setup.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class SellCraftingItemPanel : GamePanel
    {
        private GridCell m_cell;
        private CraftingItem m_craftingItem;

        private readonly UILabel m_craftingName;
        private readonly UISprite m_itemSprite;

        public SellCraftingItemPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.SellCraftingItemPanel)
        {
            InitialiseLabel("Title", LocalizedStringID.Crafting_Title_SellItemConfirm);
            InitialiseLabel("Label", LocalizedStringID.Action_Confirmation);
            InitialiseLabel("SellValueText", LocalizedStringID.Crafting_Sell_YouReceive);
            InitialiseLabel("ConfirmMessageQuestion", LocalizedStringID.Crafting_Sell);

            m_craftingName = TransformHelpers.FindIncludingInactive(GameObject.transform, "CraftingName").GetComponent<UILabel>();
            m_itemSprite = TransformHelpers.FindIncludingInactive(GameObject.transform, "CraftingItemSprite").GetComponent<UISprite>();

            TransformHelpers.FindIncludingInactive(GameObject.transform, "Confirm").GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;
            TransformHelpers.FindIncludingInactive(GameObject.transform, "Cancel").GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;
        }

        public void Setup(GridCell cell)
        {
            // When the cell has no crafting item, nothing is updated, so labels, sprite and m_cell
            // keep whatever an earlier Setup left.
            m_craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem(cell);

            if (m_craftingItem != null)
            {
                m_cell = cell;
                m_craftingName.text = LanguageManager.GetLocalizedString(CraftingItem.GetNameID(m_craftingItem.Type, m_craftingItem.ItemIndex));

                switch (m_craftingItem.Type)
                {
                    case CraftingItemType.Troopsequipments:
                    case CraftingItemType.Medals:
                        // Equipment always shows its Good-quality sprite, and medals show their
                        // medal-type sprite. Battle consumables get a bracelet sprite, and any
                        // other type leaves the sprite unchanged.
                        m_itemSprite.spriteName = m_craftingItem.Type == CraftingItemType.Troopsequipments ?
                            ClientCraftingManager.GetEquipmentItemSpriteName(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex), CraftingQualityType.Good) :
                            EquipmentItemTypeInfo.GetEquipmentItemSpriteName(CraftingItem.GetMedalType(m_craftingItem.ItemIndex));
                        break;
                    case CraftingItemType.BattleConsumable:
                        m_itemSprite.spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();
                        break;
                }

                TransformHelpers.FindIncludingInactive(GameObject.transform, "BonusText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetQualityTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));
                TransformHelpers.FindIncludingInactive(GameObject.transform, "BonusAmount").GetComponent<UILabel>().text = ClientRealmState.ClientCraftingManager.GetBonusStringForQuality(m_craftingItem);

                var quality = m_clientRealm.ClientRealmState.ClientCraftingManager.GetCraftingQuality(m_craftingItem);
                // The sell value depends only on the item's quality; the literal '<Gold>' text is
                // appended after the number.
                var sellPrice = m_clientRealm.ClientRealmState.ClientCraftingManager.GetGoldSellingValue(quality) + " <Gold>";

                TransformHelpers.FindIncludingInactive(GameObject.transform, "Value").GetComponent<UILabel>().text = sellPrice;
            }
        }

        private void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            // reason why this one is done on the UI side, and not post-battle, is so that we can show feedback on the item that has been sold
            ClientRealmState.IssueSellCraftedItemOrder();
        }

        private void OnCancelClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            // Returns to the post-crafting panel for the same cell that Setup stored.
            ClientRealmState.TryShowPostCraftingPanel(m_cell);
        }
    }
}
