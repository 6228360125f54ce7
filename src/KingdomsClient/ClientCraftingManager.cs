using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The client's crafting items, one per blacksmith cell, as the realm server sends them. A
    /// cell whose craft stage was ordered counts as crafting until the server's next crafting
    /// state arrives, so the player cannot order the same stage twice.
    /// </summary>
    public class ClientCraftingManager : CraftingManager
    {
        readonly ClientRealmState m_realmState;
        readonly HashSet<GridCell> m_orderedCells = new HashSet<GridCell>();

        public ClientCraftingManager(ClientRealmState realmState)
        {
            m_realmState = realmState;
        }

        /// <summary>
        /// Orders the next stage of the cell's item; refused while the cell is crafting or holds
        /// no unfinished item.
        /// </summary>
        public override bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex)
        {
            CraftingItem item = GetCraftingItem(gridCell);
            if (item == null || item.IsDoneCrafting() || IsCellCurrentlyCrafting(gridCell))
                return false;

            m_orderedCells.Add(gridCell);
            if (craftingType == CraftingType.MasterCraft)
                m_realmState.IssueMasterCraftRequest(gridCell, craftingItemType, itemIndex);
            else
                m_realmState.IssueCraftRequest(gridCell, craftingItemType, itemIndex);
            return true;
        }

        public bool IsCellCurrentlyCrafting(GridCell cell)
        {
            return m_orderedCells.Contains(cell) || m_realmState.CellHasActiveAction(cell, CellActionType.Crafting);
        }

        /// <summary>
        /// The cell's item is gone (ruined or destroyed), so the cell is free again.
        /// </summary>
        public void UnlockCraftingItem(GridCell cell)
        {
            m_orderedCells.Remove(cell);
            ClearCraftingItemFromCell(cell);
        }

        /// <summary>
        /// "+n" for a quality bonus; medals show how many were made.
        /// </summary>
        public string GetBonusStringForQuality(CraftingItem item)
        {
            return BonusText(item.Type, GetCraftingQualityBonus(item));
        }

        /// <summary>
        /// The quality's name and the bonus it gives, e.g. "Good +3".
        /// </summary>
        public string GetEquipmentBonusStringForQualityItem(CraftingItemType craftingItemType, int itemIndex, CraftingQualityType quality, int bonus)
        {
            LocalizedStringID name = quality == CraftingQualityType.Perfect ? LocalizedStringID.Crafting_Quality_Perfect :
                quality == CraftingQualityType.Good ? LocalizedStringID.Crafting_Quality_Good :
                quality == CraftingQualityType.Normal ? LocalizedStringID.Crafting_Quality_Normal : LocalizedStringID.Crafting_Quality_Scrap;
            return m_realmState.UIManager.LanguageManager.GetLocalizedString(name) + " " + BonusText(craftingItemType, bonus);
        }

        /// <summary>
        /// The interface colour of a quality, from the realm interface setup.
        /// </summary>
        public Color GetCraftingQualityColor(CraftingQualityType quality)
        {
            return ClientRealm.RealmUISettings.CraftingQualityColours[(int)quality];
        }

        public static string GetEquipmentItemSpriteName(EquipmentType equipmentType, CraftingQualityType quality)
        {
            return EquipmentItemTypeInfo.GetEquipmentItemSpriteName(GetCraftedEquipmentItemTypeForQuality(equipmentType, quality));
        }

        /// <summary>
        /// The label over the quality bar: which quality the item is made for, or for medals the
        /// quantity.
        /// </summary>
        public static LocalizedStringID GetQualityTitle(CraftingItemType craftingItemType, int itemIndex)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    switch (CraftingItem.GetEquipmentTypeFromIndex(itemIndex))
                    {
                        case EquipmentType.RangeWeapon: return LocalizedStringID.Crafting_RangedWeaponQuality;
                        case EquipmentType.Armour: return LocalizedStringID.Crafting_ArmourQuality;
                        case EquipmentType.Shield: return LocalizedStringID.Crafting_ShieldQuality;
                        default: return LocalizedStringID.Crafting_WeaponQuality;
                    }
                case CraftingItemType.Medals: return LocalizedStringID.Crafting_MedalQuantity;
                case CraftingItemType.MilitaryUnit: return LocalizedStringID.Crafting_UnitBannerQuality;
                case CraftingItemType.BattleConsumable: return LocalizedStringID.Crafting_AmuletQuality;
                default: return LocalizedStringID.None;
            }
        }

        public static LocalizedStringID GetCraftedHeaderTitle(CraftingItemType craftingItemType, int itemIndex)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    switch (CraftingItem.GetEquipmentTypeFromIndex(itemIndex))
                    {
                        case EquipmentType.RangeWeapon: return LocalizedStringID.Crafting_Title_RangedWeaponCrafted;
                        case EquipmentType.Armour: return LocalizedStringID.Crafting_Title_ArmourCrafted;
                        case EquipmentType.Shield: return LocalizedStringID.Crafting_Title_ShieldCrafted;
                        default: return LocalizedStringID.Crafting_Title_WeaponCrafted;
                    }
                case CraftingItemType.Medals: return LocalizedStringID.Crafting_Title_MedalCrafted;
                case CraftingItemType.MilitaryUnit: return LocalizedStringID.Crafting_Title_UnitBannerCrafted;
                case CraftingItemType.BattleConsumable: return LocalizedStringID.Crafting_Title_AmuletCrafted;
                default: return LocalizedStringID.Crafting_Title_Crafting;
            }
        }

        static string BonusText(CraftingItemType craftingItemType, int bonus)
        {
            return craftingItemType == CraftingItemType.Medals ? bonus.ToString() : "+" + bonus;
        }

        protected override void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem)
        {
            ActiveCraftingItems[gridCell] = craftingItem;
        }

        /// <summary>
        /// The server's crafting state replaces everything, the stages ordered since included.
        /// </summary>
        protected override void ClearAllCraftingItems()
        {
            ActiveCraftingItems.Clear();
            m_orderedCells.Clear();
        }
    }
}
