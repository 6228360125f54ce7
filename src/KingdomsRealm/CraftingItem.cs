/*
 * Tracks one item being crafted through five stages, recording a float result per stage, the
 * current stage and whether the result and the reward have been seen, and converts the item to and
 * from a space-separated text record. Static helpers map an item index to an equipment type, a
 * medal type or a localized name, depending on the crafting category.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
    public class CraftingItem
    {
        public CraftingItemType Type;
        public int ItemIndex;
        /// <summary>
        /// One slot per stage; the array object never changes, but Initialise overwrites its
        /// contents.
        /// </summary>
        public readonly float[] StageResults = new float[5];
        public int CurrentStageIndex;
        public bool HasSeenResult;
        public bool HasSeenReward;
        public int BonusLeft;
        public CraftingManager.CraftingType LastCraftingType;
        
        public CraftingItem()
        {
        }

        public string Serialize()
        {
            // Enums are written by name and bools as True or False, and Initialise turns them back
            // with Enum.Parse and bool.Parse; the field order here must match the read order
            // there.
            string serialisedString = Type + " " + ItemIndex + " " + CurrentStageIndex + " " + HasSeenResult + " " + HasSeenReward + " " + LastCraftingType + " ";

            for (int i = 0; i < 5; ++i)
                serialisedString += StageResults[i] + " ";

            serialisedString += BonusLeft + " ";
            return serialisedString;
        }

        public bool IsCompleted
        {
            get
            {
                // True once CurrentStageIndex reaches 5, one past the last StageResults slot;
                // index 4 still counts as in progress.
                return (CurrentStageIndex + 1) > 5;
            }
        }

        public void Initialise(TextReader reader)
        {
            // Throws on a missing, malformed or unknown word; any fields read before the failure
            // keep their new values.
            Type = (CraftingItemType)Enum.Parse(typeof(CraftingItemType), ParsingHelpers.ReadWord(reader));
            ItemIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            CurrentStageIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            HasSeenResult = bool.Parse(ParsingHelpers.ReadWord(reader));
            HasSeenReward = bool.Parse(ParsingHelpers.ReadWord(reader));
            LastCraftingType = (CraftingManager.CraftingType)Enum.Parse(typeof(CraftingManager.CraftingType), ParsingHelpers.ReadWord(reader));

            for (int i = 0; i < 5; ++i)
                StageResults[i] = float.Parse(ParsingHelpers.ReadWord(reader));

            BonusLeft = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        public bool IsDoneCrafting()
        {
            return (CurrentStageIndex + 1) > 5;
        }

        public static EquipmentType GetEquipmentType(int itemIndex)
        {
            return GetEquipmentTypeFromIndex(itemIndex);
        }
        
        public static EquipmentType GetEquipmentTypeFromIndex(int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    return EquipmentType.Weapon;
                case 1:
                    return EquipmentType.Shield;
                case 2:
                    return EquipmentType.Armour;
                case 3:
                    return EquipmentType.RangeWeapon;
            }
            // Indices outside 0 to 3 throw, whereas GetMedalType returns None for the same case.
            throw new ArgumentOutOfRangeException();
        }

        public static EquipmentItemType GetMedalType(int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    return EquipmentItemType.StAndrewMedal;
                case 1:
                    return EquipmentItemType.StDavidMedal;
                case 2:
                    return EquipmentItemType.StEustaceMedal;
                case 3:
                    return EquipmentItemType.StGeorgeMedal;
            }
            return EquipmentItemType.None;
        }

        public static LocalizedStringID GetNameID(CraftingItemType craftingItemType, int index)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    return EquipmentTypeInfo.GetEquipmentTypeNameID(GetEquipmentTypeFromIndex(index));
                case CraftingItemType.Medals:
                    return EquipmentItemTypeInfo.GetMedalNameID(GetMedalType(index));
                case CraftingItemType.MilitaryUnit:
                    // Military unit items store the UnitType value itself as their index.
                    return UnitTypeInfo.GetNameLocalizedStringID((UnitType)index);
                case CraftingItemType.BattleConsumable:
                    // Every consumable index shares this one name.
                    return LocalizedStringID.Crafting_ChooseItem_Amulet;
            }
            return LocalizedStringID.None;
        }
    }
}
