using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The blacksmith's choice of what to craft: one button per item ("Troopsequipments0",
    /// "Medals2", ...); a choice opens the crafting panel for that item.
    /// </summary>
    public class CraftingMenuPanel : GamePanel
    {
        private static readonly CraftingItemType[] ItemTypes = { CraftingItemType.Troopsequipments, CraftingItemType.Medals, CraftingItemType.BattleConsumable };
        private static readonly int[] ItemCounts = { 4, 4, 1 };

        private GridCell m_cell;

        public CraftingMenuPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.CraftingMenuPanel)
        {
            SetTitle(LocalizedStringID.Crafting_Title_ChooseItem);
            for (int typeIndex = 0; typeIndex < ItemTypes.Length; ++typeIndex)
            {
                for (int itemIndex = 0; itemIndex < ItemCounts[typeIndex]; ++itemIndex)
                {
                    // The button's ID packs the type and the index, e.g. Medals 2 is 202.
                    InitialiseButton(ItemTypes[typeIndex].ToString() + itemIndex, OnItemClicked, null,
                        LanguageManager.GetLocalizedString(CraftingItem.GetNameID(ItemTypes[typeIndex], itemIndex)), (int)ItemTypes[typeIndex] * 100 + itemIndex);
                }
            }
            InitialiseButton("Exit", OnExitClicked);
        }

        public void Setup(GridCell cell)
        {
            m_cell = cell;
        }

        private void OnItemClicked(GameObject button)
        {
            int id = button.GetComponent<UIButtonClick>().ID;
            GamePanelManager.TryShowCraftingItemMenuPanel(m_cell, (CraftingItemType)(id / 100), id % 100);
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
