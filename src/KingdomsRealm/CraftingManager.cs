/*
 * Keeps the items being crafted, at most one per grid cell, and prices and grades them from a
 * BattleSystemSetup given through SetBattleSystemSettings, which must happen before any cost,
 * quality or bonus method is called. Derived classes start stages and decide how a loaded item
 * enters the game and how all items are cleared, and the base class calls those hooks while
 * reading a save. An item runs from SetCraftingItemToCell, through stage results that
 * GetCraftingQuality sums into a quality, to a bonus or gold value picked by that quality. The
 * save format is a count followed by each item's cell coordinates and its own record.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    public abstract class CraftingManager
    {
        public enum CraftingType
        {
            Craft,
            MasterCraft,
        }
        
        public abstract bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex);
        
        /// <summary>
        /// Returns the first entry the dictionary enumerates, or null when it is empty; with
        /// several active items, which one comes back depends on dictionary enumeration order.
        /// </summary>
        public GridCell ActiveCraftingCell
        {
            get
            {
                foreach (KeyValuePair<GridCell, CraftingItem> craftingData in ActiveCraftingItems)
                    return craftingData.Key;
                return null;
            }
        }

        public CraftingItem GetCraftingItem(GridCell cell)
        {
            if(ActiveCraftingItems.ContainsKey(cell))
            {
                return ActiveCraftingItems[cell];
            }
            return null;
        }

        /// <summary>
        /// The first resource is the base gold price times the category's multiplier times the
        /// chance value read as a percentage, truncated to int. Example: price 100, multiplier 1.5
        /// and chance value 33 give 150 × 0.33 = 49.5, which becomes 49.
        /// </summary>
        public void GetCraftingCost(CraftingType craftingType, CraftingItemType craftingItemType, int itemIdex, int stage, out ResourceType resourceType0, out int resourceCost0, out ResourceType resourceType1, out int resourceCost1)
        {
            int goldCost = GetCraftingItemGoldCost(craftingItemType, itemIdex);
            BattleSystemSetup.CraftingSetup.Craft item = m_battleSystemSettings.CraftingSettings.Crafts[(int)craftingItemType];
            resourceCost0 = (int)(goldCost * item.GoldCostMulitplier * (m_battleSystemSettings.CraftingSettings.CraftingChanceValues[(int)craftingType].Value / 100f));
            // Stages past 4 reuse the fifth stage resource, so the lookup never goes beyond index
            // 4.
            resourceType0 = m_battleSystemSettings.CraftingSettings.StageResources[Math.Min(stage, 4)];

            // The second resource is always crafting material, priced by
            // GetCraftingMaterialCostValue.
            resourceCost1 = GetCraftingMaterialCostValue(craftingType, craftingItemType);
            resourceType1 = ResourceType.CraftingMaterial;
        }

        public void ClearCraftingItemFromCell(GridCell gridCell)
        {
            ActiveCraftingItems.Remove(gridCell);
        }

        public void SetCraftingItemToCell(GridCell gridCell, CraftingItemType craftingItemType, int itemIndex)
        {
            // Removing first makes this a replace, because Add alone would throw if the cell
            // already held an item.
            ActiveCraftingItems.Remove(gridCell);

            // A fresh item starts at stage 0 with zeroed stage results, unset flags, BonusLeft 0
            // and LastCraftingType left at Craft.
            var scrapItem = new CraftingItem
            {
                Type = craftingItemType,
                ItemIndex = itemIndex,
                CurrentStageIndex = 0,
            };
            
            ActiveCraftingItems.Add(gridCell, scrapItem);
        }

        public bool IsCraftingItem()
        {
            return (ActiveCraftingItems.Count > 0);
        }

        /// <summary>
        /// Only MilitaryUnit items are compared, because their ItemIndex holds the UnitType value.
        /// </summary>
        public bool IsCraftingUnit(UnitType unitType)
        {
            foreach (KeyValuePair<GridCell, CraftingItem> item in ActiveCraftingItems)
            {
                if (item.Value.Type == CraftingItemType.MilitaryUnit)
                {
                    if (item.Value.ItemIndex == (int)unitType)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums the five stage results and checks them against three boundaries in turn with strict
        /// less-than. Example: boundaries 1, 2 and 3 with a total of 2.4 give Good, and a total of
        /// exactly 3 gives Perfect.
        /// </summary>
        public CraftingQualityType GetCraftingQuality(CraftingItem item)
        {
            float totalResult = 0f;
            foreach (var stageResult in item.StageResults)
            {
                totalResult += stageResult;
            }

            if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[0].Value)
            {
                return CraftingQualityType.Failed;
            }
            else if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[1].Value)
            {
                return CraftingQualityType.Normal;
            }
            else if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[2].Value)
            {
                return CraftingQualityType.Good;
            }
            return CraftingQualityType.Perfect;
        }

        public int GetGoldSellingValue(CraftingQualityType resultType)
        {
            // Failed, or any other unlisted quality, throws, so callers must rule out a failed
            // item before asking for a price.
            switch (resultType)
            {
                case CraftingQualityType.Normal:
                    return m_battleSystemSettings.CraftingSettings.Gold;
                case CraftingQualityType.Good:
                    return m_battleSystemSettings.CraftingSettings.Gold * 2;
                case CraftingQualityType.Perfect:
                    return m_battleSystemSettings.CraftingSettings.Gold * 3;
                default:
                    throw new ArgumentOutOfRangeException("resultType");
            }
        }

        public int GetCraftingQualityBonus(CraftingItem item)
        {
            var quality = GetCraftingQuality(item);
            return GetCraftingQualityBonus(item.Type, item.ItemIndex, quality);
        }

        public int GetCraftingQualityBonus(CraftingItemType itemType, int itemIndex, CraftingQualityType quality)
        {
            // A failed item earns no bonus, and this is decided before any settings lookup.
            if (quality == CraftingQualityType.Failed)
            {
                return 0;
            }

            if (itemType == CraftingItemType.Troopsequipments)
            {
                var equipmentType = CraftingItem.GetEquipmentTypeFromIndex(itemIndex);
                // The quality's numeric value is passed as the tier argument, and the bonus is
                // that equipment item's value.
                var itemTypeT1 = BattleSystemSetup.GetEquipmentItemType(equipmentType, (int)quality);
                return m_battleSystemSettings.GetEquipmentValue(itemTypeT1);
            }

            // Other categories read Crafts by the category's numeric value and take Quality1,
            // Quality2 or Quality3.
            BattleSystemSetup.CraftingSetup.Craft item = m_battleSystemSettings.CraftingSettings.Crafts[(int)itemType];
            switch (quality)
            {
                case CraftingQualityType.Normal:
                    return item.Quality1;
                case CraftingQualityType.Good:
                    return item.Quality2;
                case CraftingQualityType.Perfect:
                    return item.Quality3;
                default:
                    throw new ArgumentOutOfRangeException("unknown craft result type: " + quality);
            }
        }

        /// <summary>
        /// Failed quality, or an equipment type that is not listed, falls through to the exception.
        /// </summary>
        public static EquipmentItemType GetCraftedEquipmentItemTypeForQuality(EquipmentType equipmentType, CraftingQualityType quality)
        {
            switch (equipmentType)
            {
                case EquipmentType.Armour:
                    if (quality == CraftingQualityType.Normal)
                        return EquipmentItemType.T1SuperiorArmour;
                    if (quality == CraftingQualityType.Good)
                        return EquipmentItemType.T2SuperiorArmour;
                    if (quality == CraftingQualityType.Perfect)
                        return EquipmentItemType.T3SuperiorArmour;
                    break;

                case EquipmentType.Shield:
                    if (quality == CraftingQualityType.Normal)
                        return EquipmentItemType.T1SuperiorShield;
                    if (quality == CraftingQualityType.Good)
                        return EquipmentItemType.T2SuperiorShield;
                    if (quality == CraftingQualityType.Perfect)
                        return EquipmentItemType.T3SuperiorShield;
                    break;

                case EquipmentType.RangeWeapon:
                    if (quality == CraftingQualityType.Normal)
                        return EquipmentItemType.T1SuperiorRangeWeapon;
                    if (quality == CraftingQualityType.Good)
                        return EquipmentItemType.T2SuperiorRangeWeapon;
                    if (quality == CraftingQualityType.Perfect)
                        return EquipmentItemType.T3SuperiorRangeWeapon;
                    break;


                case EquipmentType.Weapon:
                    if (quality == CraftingQualityType.Normal)
                        return EquipmentItemType.T1SuperiorWeapon;
                    if (quality == CraftingQualityType.Good)
                        return EquipmentItemType.T2SuperiorWeapon;
                    if (quality == CraftingQualityType.Perfect)
                        return EquipmentItemType.T3SuperiorWeapon;
                    break;
            }
            throw new ArgumentOutOfRangeException("equipmentType");
        }

        #region Protected & Private

        protected CraftingManager()
        {
        }

        /// <summary>
        /// Base gold price before any multiplier: troop equipment by its tier-one superior item,
        /// medals by equipment cost, units by GetUnitSetup(unitType, 0).PurchaseCost and
        /// consumables by the FieldBlacksmith price; other categories cost 0.
        /// </summary>
        private int GetCraftingItemGoldCost(CraftingItemType craftingItemType, int itemIndex)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    EquipmentType equipmentType = CraftingItem.GetEquipmentTypeFromIndex(itemIndex);
                    return GetEquipmentTypeCost(equipmentType);
                case CraftingItemType.Medals:
                    EquipmentItemType medalType = CraftingItem.GetMedalType(itemIndex);
                    return m_battleSystemSettings.GetEquipmentCost(medalType);
                case CraftingItemType.MilitaryUnit:
                    UnitType unitType = (UnitType)itemIndex;
                    return m_battleSystemSettings.GetUnitSetup(unitType, 0).PurchaseCost;
                case CraftingItemType.BattleConsumable:
                    return m_battleSystemSettings.GetConsumableCost(ConsumableType.FieldBlacksmith);
            }
            return 0;
        }

        public void SerializeCraftingManager(TextWriter writer)
        {
            // The count comes first so that DeserializeCraftingManager knows how many records
            // follow.
            writer.Write(ActiveCraftingItems.Count + " ");
            foreach (KeyValuePair<GridCell, CraftingItem> item in ActiveCraftingItems)
            {
                writer.Write(item.Key.X + " " + item.Key.Y + " " + item.Value.Serialize());
            }
        }

        public void DeserializeCraftingManager(HexGrid hexGrid, TextReader reader)
        {
            // Derived state is cleared before reading, so loading replaces the current items
            // rather than merging with them.
            ClearAllCraftingItems();
            int numberOfCraftingElems = int.Parse(ParsingHelpers.ReadWord(reader));

            for (int i = 0; i < numberOfCraftingElems; ++i)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                
                var cell = hexGrid.GetCell(x, y);
                // The item is read even when it is about to be dropped, which keeps the reader
                // aligned on the next record.
                var item = new CraftingItem();
                item.Initialise(reader);

                // Records for cells that no longer exist or are not blacksmiths are discarded.
                if(cell != null && cell.IsBlacksmith)
                    RegisterCraftingItemInGame(cell, item);
            }
        }

        public bool HasCraftingItemOnCell(GridCell cell)
        {
            return GetCraftingItem(cell) != null;
        }
        
        private int GetCraftingMaterialCostValue(CraftingType craftingType, CraftingItemType craftingItemType)
        {
            // Searches the first four Crafts entries by Type rather than indexing by category, and
            // returns 0 when nothing matches or the chance table is null. Example:
            // CraftingMaterialCount 7 with chance value 50 gives (int)3.5 = 3.
            for (int i = 0; i < 4; ++i)
            {
                if (craftingItemType == m_battleSystemSettings.CraftingSettings.Crafts[i].Type)
                {
                    if (m_battleSystemSettings.CraftingSettings.CraftingChanceValues != null)
                    {
                        float raftingCraftingChanceValue = m_battleSystemSettings.CraftingSettings.CraftingChanceValues[(int)craftingType].Value / 100f;
                        return (int)(m_battleSystemSettings.CraftingSettings.Crafts[i].CraftingMaterialCount * raftingCraftingChanceValue);
                    }
                }
            }
            return 0;
        }

        private int GetEquipmentTypeCost(EquipmentType equipmentType)
        {
            // An equipment type outside the four cases is priced as EquipmentItemType.None.
            EquipmentItemType itemType = EquipmentItemType.None;
            switch (equipmentType)
            {
                case EquipmentType.Weapon:
                    itemType = EquipmentItemType.T1SuperiorWeapon;
                    break;
                case EquipmentType.Armour:
                    itemType = EquipmentItemType.T1SuperiorArmour;
                    break;
                case EquipmentType.Shield:
                    itemType = EquipmentItemType.T1SuperiorShield;
                    break;
                case EquipmentType.RangeWeapon:
                    itemType = EquipmentItemType.T1SuperiorRangeWeapon;
                    break;
            }
            return m_battleSystemSettings.GetEquipmentCost(itemType);
        }
        #endregion protected & private

        #region Variables
        /// <summary>
        /// Keyed by cell, so each cell holds at most one crafting item.
        /// </summary>
        protected readonly Dictionary<GridCell, CraftingItem> ActiveCraftingItems = new Dictionary<GridCell, CraftingItem>();
        BattleSystemSetup m_battleSystemSettings;
        #endregion Variables

        #region For Sharing
        public void SetBattleSystemSettings(BattleSystemSetup battleSystemSettings)
        {
            m_battleSystemSettings = battleSystemSettings;
        }

        /// <summary>
        /// Called by DeserializeCraftingManager for each record whose cell is a blacksmith.
        /// </summary>
        protected abstract void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem);
        /// <summary>
        /// Called at the start of DeserializeCraftingManager, before any record is read.
        /// </summary>
        protected abstract void ClearAllCraftingItems();

        #endregion For Sharing
    }
}
