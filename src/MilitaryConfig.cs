/*
 * Holds a player's army setup: a roster of owned units with their upgrades, equipment, skills and
 * medals, grid placements that point at roster units by ID, the powers owned, the powers slotted,
 * and a list of masteries. Most army-wide queries resolve each placement through GetUnit before
 * asking about its type, strength or skill. Most mutating calls raise a dirty flag, and the
 * config's Dirty getter also reports any roster unit whose own flag is set, so clearing it resets
 * both levels. Serialize and Deserialize turn the whole tree into one comma-separated token
 * stream, written in a fixed order and read back with a shared index that must advance in exactly
 * the same order.
 */
using System.Collections.Generic;
using System;

public class MilitaryConfig
{
    /// <summary>
    /// One roster entry. Its per-unit buffs, skill ranks, equipment slots and medal flags feed the
    /// strength, skill and rank calculations, and its own Dirty flag is rolled up by the owning
    /// config.
    /// </summary>
    public class Unit
    {
        private int							m_id = default(int);
        private UnitType					m_type = default(UnitType);
        private int                         m_tierIndex = default(int);
        private int							m_rankIndex = default(int);
        private int							m_gridCellX = default(int);
        private int							m_gridCellY = default(int);
        /// <summary>
        /// These two fields are only read and written by Serialize and Deserialize, which keeps
        /// their positions in the token stream occupied.
        /// </summary>
        private bool						m_obsolete1 = default(bool);
        private int							m_obsolete2 = default(int);
        private bool						m_isDisconnected = default(bool);
        private int							m_experience = default(int);
        /// <summary>
        /// Extra ranks on top of the base ranks from BattleSystemSetup, indexed by the skill index
        /// that the settings return for this unit's type and tier.
        /// </summary>
        private int[]						m_skillRanks = new int [3] { 0, 0, 0 };
        private int							m_attackBuffUpgrade = default(int);
        private int							m_attackBuffItem = default(int);
        private int							m_defenceBuffUpgrade = default(int);
        private int							m_defenceBuffItem = default(int);
        private int							m_rangeAttackBuffUpgrade = default(int);
        private int							m_rangeAttackBuffItem = default(int);
        private int							m_chargeBuffUpgrade = default(int);
        private int							m_chargeBuffItem = default(int);
        /// <summary>
        /// Six equipment slots indexed by tab; AssignEquipmentTypeToTab and EquipItemInSlot write
        /// into it by that index.
        /// </summary>
        private EquipmentItemType[]			m_equipments = new EquipmentItemType [6];
        /// <summary>
        /// Six medal entries that SetMedalEquippedState fills with 1 or 0, read back as equipped
        /// when greater than zero.
        /// </summary>
        private int[]						m_medalIDs = new int [6] { 0, 0, 0, 0, 0, 0 };
        private MasterEffectType			m_masterEffectType = default(MasterEffectType);

        /// <summary>
        /// Added to both AttackBuffTotal and RangeAttackBuffTotal.
        /// </summary>
        private int							m_attackBuffTown = default(int);

        private bool						m_dirty = false;

        /// <summary>
        /// Like the other setters in Unit, this raises Dirty only when the value actually changes,
        /// so assigning the current value leaves the flag as it was.
        /// </summary>
        public int ID
        {
            get { return m_id; }
            set 
            { 
                if (m_id != value)
                {
                    m_id = value;
                    Dirty = true;
                }
            }
        }

        public UnitType Type
        {
            get { return m_type; }
            set
            {
                if (m_type != value)
                {
                    m_type = value;
                    Dirty = true;
                }
            }
        }

      public int TierIndex
      {
        get
        {
          return m_tierIndex;
        }
        set
        {
          if (m_tierIndex != value)
          {
            m_tierIndex = value;
            Dirty = true;
          }
        }
      }

      public int RankIndex
        {
            get { return m_rankIndex; }
            set 
            {
                if (m_rankIndex != value)
                {
                    m_rankIndex = value;
                    Dirty = true;
                }
            }
        }

        public int GridCellX
        {
            get { return m_gridCellX; }
            set
            {
                if (m_gridCellX != value)
                {
                    m_gridCellX = value;
                    Dirty = true;
                }
            }
        }

        public int GridCellY
        {
            get { return m_gridCellY; }
            set
            {
                if (m_gridCellY != value)
                {
                    m_gridCellY = value;
                    Dirty = true;
                }
            }
        }

        public bool IsDisconnected
        {
            get { return m_isDisconnected; }
            set { if (m_isDisconnected != value)
                    {
                    m_isDisconnected = value;
                    Dirty = true;
                    }
                }
        }

        public int Experience
        {
            get { return m_experience; }
            set 
            { 
                if (m_experience != value)
                {
                    m_experience = value;
                    Dirty = true;
                }
            }
        }

        public int AttackBuffUpgrade
        {
            get { return m_attackBuffUpgrade; }
            set
            {
                if (m_attackBuffUpgrade != value)
                {
                    m_attackBuffUpgrade = value;
                    Dirty = true;
                }
            }
        }

        public int AttackBuffItem
        {
            get { return m_attackBuffItem; }
            set
            {
                if (m_attackBuffItem != value)
                {
                    m_attackBuffItem = value;
                    Dirty = true;
                }
            }
        }

        public int AttackBuffTown
        {
            get { return m_attackBuffTown; }
            set
            {
                if (m_attackBuffTown != value)
                {
                    m_attackBuffTown = value;
                    Dirty = true;
                }
            }
        }

        public int DefenceBuffUpgrade
        {
            get { return m_defenceBuffUpgrade; }
            set
            {
                if (m_defenceBuffUpgrade != value)
                {
                    m_defenceBuffUpgrade = value;
                    Dirty = true;
                }
            }
        }

        public int DefenceBuffItem
        {
            get { return m_defenceBuffItem; }
            set
            {
                if (m_defenceBuffItem != value)
                {
                    m_defenceBuffItem = value;
                    Dirty = true;
                }
            }
        }

        public int RangeAttackBuffUpgrade
        {
            get { return m_rangeAttackBuffUpgrade; }
            set
            {
                if (m_rangeAttackBuffUpgrade != value)
                {
                    m_rangeAttackBuffUpgrade = value;
                    Dirty = true;
                }
            }
        }

        public int RangeAttackBuffItem
        {
            get { return m_rangeAttackBuffItem; }
            set
            {
                if (m_rangeAttackBuffItem != value)
                {
                    m_rangeAttackBuffItem = value;
                    Dirty = true;
                }
            }
        }

        public int ChargeBuffUpgrade
        {
            get { return m_chargeBuffUpgrade; }
            set
            {
                if (m_chargeBuffUpgrade != value)
                {
                    m_chargeBuffUpgrade = value;
                    Dirty = true;
                }
            }
        }

        public int ChargeBuffItem
        {
            get { return m_chargeBuffItem; }
            set
            {
                if (m_chargeBuffItem != value)
                {
                    m_chargeBuffItem = value;
                    Dirty = true;
                }
            }
        }

        public MasterEffectType MasterEffectType
        {
            get
            {
                return m_masterEffectType;
            }
            set
            {
                if (m_masterEffectType != value)
                {
                    m_masterEffectType = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// Plain flag with no change check; the owning MilitaryConfig clears it for every roster
        /// unit when its own Dirty is set to false.
        /// </summary>
        public bool Dirty
        {
            get { return m_dirty; }
            set { m_dirty = value; }
        }

        /// <summary>
        /// Sums upgrade, item and town contributions, e.g. 2 + 3 + 1 gives 4.
        /// </summary>
        public int AttackBuffTotal
        {
            get
            {
                return AttackBuffUpgrade + AttackBuffItem + AttackBuffTown;
            }
        }

        public int DefenceBuffTotal
        {
            get
            {
                return DefenceBuffUpgrade + DefenceBuffItem;
            }
        }

        /// <summary>
        /// Uses the attack town bonus, so a town value of 1 raises both AttackBuffTotal and this
        /// total by 1.
        /// </summary>
        public int RangeAttackBuffTotal
        {
            get
            {
                return RangeAttackBuffUpgrade + RangeAttackBuffItem + AttackBuffTown;
            }
        }

      public int ChargeBuffTotal
      {
        get
        {
          return ChargeBuffUpgrade + ChargeBuffItem;
        }
      }

      public bool IsMilitia
        {
            get { return UnitTypeInfo.IsMilitia(Type); }
        }

        public bool IsArtillery
        {
            get { return UnitTypeInfo.IsArtillery(Type); }
        }

        /// <summary>
        /// Each of the three skill getters reruns the full GetActiveSkill scan and keeps just the
        /// part it needs.
        /// </summary>
        public SkillType GetActiveSkillType(BattleSystemSetup battleSystemSettings)
        {
            SkillType type = default(SkillType);
            int rank = 0;
            GetActiveSkill(battleSystemSettings, out type, out rank);
            return type;
        }

        public int GetActiveSkillRank(BattleSystemSetup battleSystemSettings)
        {
            SkillType type = default(SkillType);
            int rank = 0;
            GetActiveSkill(battleSystemSettings, out type, out rank);
            return rank;
        }

        /// <summary>
        /// Feeds the first skill type with a positive rank, and its combined rank, into the
        /// settings' value lookup; with no such skill it passes None and 0.
        /// </summary>
        public int GetActiveSkillValue(BattleSystemSetup battleSystemSettings)
        {
            SkillType type = default(SkillType);
            int rank = 0;
            GetActiveSkill(battleSystemSettings, out type, out rank);
            return battleSystemSettings.GetSkillValue(type, rank);
        }

        /// <summary>
        /// A negative index yields 0, which lets GetActiveSkill add a local rank even when the
        /// settings return a negative index for a skill this unit lacks.
        /// </summary>
        public int GetSkillRank(int skillIndex)
        {
            if (skillIndex < 0)
            {
                return 0;
            }

            return m_skillRanks[skillIndex];
        }

        /// <summary>
        /// The index must fall inside the array's length, which is three unless a deserialized
        /// stream supplied a different count.
        /// </summary>
        public void SetSkillRank(int skillIndex, int value)
        {
            if (m_skillRanks[skillIndex] != value)
            {
                m_skillRanks[skillIndex] = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Any positive entry counts as equipped, although SetMedalEquippedState only stores 1 or
        /// 0.
        /// </summary>
        public bool IsMedalEquipped(int medalIndex)
        {
            return m_medalIDs[medalIndex] > 0;
        }

        /// <summary>
        /// Stores 1 for equipped and 0 otherwise, marking the unit dirty only if the stored value
        /// changes.
        /// </summary>
        public void SetMedalEquippedState(int medalIndex, bool isEquipped)
        {
            int val = isEquipped ? 1 : 0;

            if (m_medalIDs[medalIndex] != val)
            {
              m_medalIDs[medalIndex] = val;
              Dirty = true;
            }
        }

        /// <summary>
        /// Returns the slot's raw item type without checking it against the buffs.
        /// </summary>
        public EquipmentItemType GetEquipmentItemTypeForSlot(int tabIndex)
        {
            return m_equipments[tabIndex];
        }

        /// <summary>
        /// Writes the slot without recomputing any buff, unlike AssignEquipmentTypeToTab, which
        /// adjusts the item buffs by the change the new item causes.
        /// </summary>
        public void EquipItemInSlot(int tabIndex, EquipmentItemType itemType)
        {
            if (m_equipments[tabIndex] != itemType)
            {
              m_equipments[tabIndex] = itemType;
              Dirty = true;
            }
        }

        /// <summary>
        /// Maps total upgrades onto a strength from 1 to 4 using the three upgrade limits that the
        /// settings give for this type and tier.
        /// </summary>
        public float GetStrength(BattleSystemSetup battleSystemSettings)
        {
            // Artillery has a flat strength of 1, whatever its upgrades.
            if (IsArtillery)
            {
                return 1.0f;
            }

            // Kept when the loop finds no limit at or above totalUpgrades, i.e. when upgrades
            // exceed all three limits.
            float strength = 4;

            int lastUpgradeNeeded = 0;
            // Every buff's upgrade part counts equally toward strength; item and town buffs do not
            // count.
            int totalUpgrades = AttackBuffUpgrade + DefenceBuffUpgrade + RangeAttackBuffUpgrade + ChargeBuffUpgrade;
            for (int i = 0; i < 3; ++i)
            {
                int nextUpgradeNeeded = battleSystemSettings.GetUpgradeLimit(Type, TierIndex, i);
                if (totalUpgrades <= nextUpgradeNeeded)
                {
                    // Interpolates within the band between the previous limit and this one. With
                    // limits 5, 10, 20 and 7 upgrades: i=0 fails (7 > 5), then i=1 gives 2 +
                    // (7-5)/(10-5) = 2.4. With 0 upgrades and a first limit of 5 it gives 1 + 0/5
                    // = 1.
                    strength = (i + 1) + ((float)(totalUpgrades - lastUpgradeNeeded) / (float)(nextUpgradeNeeded - lastUpgradeNeeded));
                    break;
                }

                lastUpgradeNeeded = nextUpgradeNeeded;
            }
            
            // Reaching the third limit exactly gives 3 + 1 = 4, so the cap holds strength at 4.
            return Math.Min(4, strength);
        }

        /// <summary>
        /// Linear scan of all six slots; returns true if any slot holds the given item type.
        /// </summary>
        public bool HasEquipmentItem(EquipmentItemType itemType)
        {
            foreach (EquipmentItemType item in m_equipments)
            {
                if (item == itemType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Captures the settings' buff for the current equipment, swaps the slot, then adds the
        /// difference to the matching item buff, so other item contributions stay intact. Replacing
        /// a weapon worth 3 with one worth 5 adds 2 to AttackBuffItem.
        /// </summary>
        public void AssignEquipmentTypeToTab(int tabIndex, EquipmentItemType equipmentItemType, BattleSystemSetup battleSystemSettings)
        {
            switch (BattleSystemSetup.GetEquipmentTypeFromItem(equipmentItemType))
            {
                case EquipmentType.Weapon:
                    // The old value must be read before the slot changes, because the settings
                    // compute the buff from this unit's current equipment.
                    int oldAttack = battleSystemSettings.GetEquipmentAttackBuff(this);
                    m_equipments[tabIndex] = equipmentItemType;
                    AttackBuffItem += battleSystemSettings.GetEquipmentAttackBuff(this) - oldAttack;
                    break;

                // Shields and armour both adjust DefenceBuffItem, each measured through the same
                // defence lookup.
                case EquipmentType.Shield:
                    int oldDefence = battleSystemSettings.GetEquipmentDefenceBuff(this);
                    m_equipments[tabIndex] = equipmentItemType;
                    DefenceBuffItem += battleSystemSettings.GetEquipmentDefenceBuff(this) - oldDefence;
                    break;

                case EquipmentType.Armour:
                    int oldDefence2 = battleSystemSettings.GetEquipmentDefenceBuff(this);
                    m_equipments[tabIndex] = equipmentItemType;
                    DefenceBuffItem += battleSystemSettings.GetEquipmentDefenceBuff(this) - oldDefence2;
                    break;

                case EquipmentType.RangeWeapon:
                    int oldRange = battleSystemSettings.GetEquipmentRangeAttackBuff(this);
                    m_equipments[tabIndex] = equipmentItemType;
                    RangeAttackBuffItem += battleSystemSettings.GetEquipmentRangeAttackBuff(this) - oldRange;
                    break;

                // Other equipment types leave the slot and all buffs untouched.
                default:
                    break;
            }
        }

        /// <summary>
        /// Walks skill types in enum order and stops at the first whose base rank plus local rank
        /// is positive, so with several ranked skills the lowest enum value wins.
        /// </summary>
        private void GetActiveSkill(BattleSystemSetup battleSystemSettings, out SkillType skillType, out int skillRank)
        {
            for (int x = 0; x < (int)SkillType.Count; ++x)
            {
                skillType = (SkillType)x;

                // The settings map this unit's type and tier to an index into the per-unit rank
                // array.
                int skillIndex = battleSystemSettings.GetSkillIndex(Type, TierIndex, skillType);
                int baseRank = battleSystemSettings.GetSkillRank(Type, TierIndex, skillIndex);
                int localRank = GetSkillRank(skillIndex);
                skillRank = baseRank + localRank;

                if (skillRank > 0)
                {
                    return;
                }
            }

            // Reached only when no skill type has a positive combined rank.
            skillType = SkillType.None;
            skillRank = 0;
        }

//--- Pipeline serialization -------------------------------------------------

        public static string Serialize(Unit o)
        {
            string result;

            // A null unit becomes the single token "x"; otherwise "v" marks a present object.
            if (o == null) return "x";
            result = "v,";
            result += o.m_id + ",";
            result += o.m_type + ",";
            result += o.m_tierIndex + ",";
            result += o.m_rankIndex + ",";
            result += o.m_gridCellX + ",";
            result += o.m_gridCellY + ",";
            // The two unused fields are still written so that their positions match what
            // Deserialize expects.
            result += o.m_obsolete1 + ",";
            result += o.m_obsolete2 + ",";
            result += o.m_isDisconnected + ",";
            result += o.m_experience + ",";

            // Field order here differs from declaration order; only agreement with Deserialize
            // matters, and inserting a field means changing both methods at the same position.
            result += o.m_attackBuffUpgrade + ",";
            result += o.m_attackBuffItem + ",";
            result += o.m_defenceBuffUpgrade + ",";
            result += o.m_defenceBuffItem + ",";
            result += o.m_rangeAttackBuffUpgrade + ",";
            result += o.m_rangeAttackBuffItem + ",";
            result += o.m_chargeBuffUpgrade + ",";
            result += o.m_chargeBuffItem + ",";

            // Each array is written as its length followed by its items, or as -1 when null.
            if (o.m_skillRanks == null) result += "-1,";
            else
            {
                result += o.m_skillRanks.GetLength(0) + ",";
                foreach (int skillRank in o.m_skillRanks)
                {
                    result += skillRank + ",";
                }
            }

            if (o.m_equipments == null) result += "-1,";
            else
            {
                result += o.m_equipments.GetLength(0) + ",";
                foreach (EquipmentItemType equipment in o.m_equipments)
                {
                    // Enum values are written by name, so renaming an enum member makes older
                    // streams fail to parse.
                    result += equipment + ",";
                }
            }

            if (o.m_medalIDs == null) result += "-1,";
            else
            {
                result += o.m_medalIDs.GetLength(0) + ",";
                foreach (int medalID in o.m_medalIDs)
                {
                    result += medalID + ",";
                }
            }

            // These two fields come after the arrays, and Deserialize reads them last as well.
            result += o.m_masterEffectType + ",";
            result += o.m_attackBuffTown + ",";

            // Drops the trailing comma; a parent serializer appends its own separator after
            // embedding this string.
            return result.Substring(0, result.Length - 1);
        }

        public static Unit Deserialize(string[] words, ref int i)
        {
            // The marker token is consumed either way; any value other than "x" is treated as a
            // present object.
            if (words[i++] == "x") return null;

            var o = new Unit();

            o.m_id = int.Parse(words[i++]);
            // Enum.Parse accepts the member names written by Serialize.
            o.m_type = (UnitType)Enum.Parse(typeof(UnitType), words[i++]);
            o.m_tierIndex = int.Parse(words[i++]);
            o.m_rankIndex = int.Parse(words[i++]);
            o.m_gridCellX = int.Parse(words[i++]);
            o.m_gridCellY = int.Parse(words[i++]);
            // bool.Parse reads the "True"/"False" text that bool-to-string concatenation produces.
            o.m_obsolete1 = bool.Parse(words[i++]);
            o.m_obsolete2 = int.Parse(words[i++]);
            o.m_isDisconnected = bool.Parse(words[i++]);
            o.m_experience = int.Parse(words[i++]);

            o.m_attackBuffUpgrade = int.Parse(words[i++]);
            o.m_attackBuffItem = int.Parse(words[i++]);
            o.m_defenceBuffUpgrade = int.Parse(words[i++]);
            o.m_defenceBuffItem = int.Parse(words[i++]);
            o.m_rangeAttackBuffUpgrade = int.Parse(words[i++]);
            o.m_rangeAttackBuffItem = int.Parse(words[i++]);
            o.m_chargeBuffUpgrade = int.Parse(words[i++]);
            o.m_chargeBuffItem = int.Parse(words[i++]);

            int skillRankCount = int.Parse(words[i++]);
            // A count of -1 skips the block, so the field keeps its initializer: a null array
            // written out comes back as a fresh three-entry array, not null.
            if (skillRankCount >= 0)
            {
                o.m_skillRanks = new int[skillRankCount];
                for (int j = 0; j < skillRankCount; j++)
                {                    
                    o.m_skillRanks[j] = int.Parse(words[i++]);
                }
            }

            int equipmentCount = int.Parse(words[i++]);
            if (equipmentCount >= 0)
            {
                o.m_equipments = new EquipmentItemType[equipmentCount];
                for (int k = 0; k < equipmentCount; k++)
                {                    
                    o.m_equipments[k] = (EquipmentItemType)Enum.Parse(typeof(EquipmentItemType), words[i++]);
                }
            }

            int medalCount = int.Parse(words[i++]);
            if (medalCount >= 0)
            {
                o.m_medalIDs = new int[medalCount];
                for (int l = 0; l < medalCount; l++)
                {                    
                    o.m_medalIDs[l] = int.Parse(words[i++]);
                }
            }

            // Read after the arrays, in the same trailing position Serialize uses.
            o.m_masterEffectType = (MasterEffectType)Enum.Parse(typeof(MasterEffectType), words[i++]);
            o.m_attackBuffTown = int.Parse(words[i++]);

            return o;
        }
    }

    /// <summary>
    /// Places a roster unit on a formation cell: ID refers to a Unit in the config's available
    /// units, and SlotX and SlotY are grid coordinates.
    /// </summary>
    public class ArmyUnitConfig
    {
        public int SlotX;
        public int SlotY;
        public int ID;

        //--- Pipeline serialization -------------------------------------------------

        public static string Serialize(ArmyUnitConfig o)
		{
			string result;

			if (o == null) return "x";
			result = "v,";
    // Written as ID, SlotX, SlotY, the order Deserialize reads, not declaration order.
    result += o.ID + ",";
result += o.SlotX + ",";
result += o.SlotY + ",";

			return result.Substring(0, result.Length - 1);
		}

		public static ArmyUnitConfig Deserialize(string[] words, ref int i)
		{
			// Consumes the marker, then exactly three tokens for a present object.
			if (words[i++] == "x") return null;


			var o = new ArmyUnitConfig();
    o.ID = int.Parse(words[i++]);
o.SlotX = int.Parse(words[i++]);
o.SlotY = int.Parse(words[i++]);

			return o;
		}
	}

    /// <summary>
    /// One power with its rank and master effects; the config keeps these both in its owned list
    /// and in its slotted list.
    /// </summary>
    public class PowerConfig
    {
        public PowerType Type;
        public int Rank;
        /// <summary>
        /// Serialized as a count followed by effect names.
        /// </summary>
        public List<MasterEffectType> MasterEffects = new List<MasterEffectType>();

        private int m_cooldownBonus = default(int);

        /// <summary>
        /// Unlike Unit's setters this has no dirty flag to raise; the config's Dirty does not track
        /// changes to a PowerConfig.
        /// </summary>
        public int PowerCooldownBonus
        {
            get { return m_cooldownBonus; }
            set
            {
                if (m_cooldownBonus != value)
                {
                    m_cooldownBonus = value;
                }
            }
        }

        //--- Pipeline serialization -------------------------------------------------

        public static string Serialize(PowerConfig o)
		{
			string result;

			if (o == null) return "x";
			result = "v,";
    result += o.Type + ",";
result += o.Rank + ",";

			// Same length-prefixed layout as Unit's arrays, with -1 for a null list.
			if (o.MasterEffects == null) result += "-1,";
			else { result += o.MasterEffects.Count + ","; foreach (MasterEffectType masterEffect in o.MasterEffects) { result += masterEffect + ","; } }

    result += o.m_cooldownBonus + ",";

			return result.Substring(0, result.Length - 1);
		}

		public static PowerConfig Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;


			var o = new PowerConfig();
    o.Type = (PowerType)Enum.Parse(typeof(PowerType), words[i++]);
o.Rank = int.Parse(words[i++]);

			int masterEffectCount = int.Parse(words[i++]);
			// A count of -1 leaves the initializer's empty list in place, so a null list comes
			// back as an empty one.
			if (masterEffectCount >= 0) { o.MasterEffects = new List<MasterEffectType>(masterEffectCount); for (int j = 0; j < masterEffectCount; j++) { o.MasterEffects.Add((MasterEffectType)Enum.Parse(typeof(MasterEffectType), words[i++])); } }

    o.m_cooldownBonus = int.Parse(words[i++]);
  
			return o;
		}
	}

    /// <summary>
    /// Owned roster; placements in m_assignedUnits refer to these units by ID.
    /// </summary>
    private List<Unit> m_availableUnits = new List<Unit>();
    private List<PowerConfig> m_assignedPowers = new List<PowerConfig>();
    private List<ArmyUnitConfig> m_assignedUnits = new List<ArmyUnitConfig>();
    private List<PowerConfig> m_availablePowers = new List<PowerConfig>();
    private List<MasterType> m_masteries = new List<MasterType>();
    private bool m_advisor = default(bool);
    /// <summary>
    /// Settable and tracked by Dirty, but not part of Serialize's output, so it is lost on a round
    /// trip.
    /// </summary>
    private int m_powerCooldownReductionPercent = default(int);
    /// <summary>
    /// Only the config-level flag; the Dirty getter combines it with each roster unit's own flag.
    /// </summary>
    private bool m_dirty = false;

    public const int TutorialSwordsmenId = 5;

    /// <summary>
    /// IDs given to the four starter units by CreateDefaultSetup.
    /// </summary>
    private const int Peasant0UnitID = 1;
    private const int Peasant1UnitID = 2;
    private const int Hunter0UnitID = 3;
    private const int Hunter1UnitID = 4;
    private const string Comma = ",";
    private int m_aiTier = default(int);

    //Gated slot positions (DO NOT CHANGE!)
    private static readonly Vector2D ms_slot6Position = new Vector2D(1, 1);
    /// <summary>
    /// GetGatedContentTypeForSlot and GetLockedSlotsForGatedContent both compare against these four
    /// positions.
    /// </summary>
    private static readonly Vector2D ms_slot7Position = new Vector2D(2, 2);
    private static readonly Vector2D ms_slot8Position = new Vector2D(2, 1);
    private static readonly Vector2D ms_slot9Position = new Vector2D(2, 0);

    public bool Advisor
    {
        get { return m_advisor; }
        set
        {
            if (m_advisor != value)
            {
                m_advisor = value;
                Dirty = true;
            }
        }
    }

    public int PowerCooldownReductionPercent
    {
        get { return m_powerCooldownReductionPercent; }
        set
        {
            if (m_powerCooldownReductionPercent != value)
            {
                m_powerCooldownReductionPercent = value;
                Dirty = true;
            }
        }
    }

    public int AITier
    {
        get { return m_aiTier; }
        set
        {
            if (m_aiTier != value)
            {
                m_aiTier = value;
                Dirty = true;
            }
        }
    }

    /// <summary>
    /// Reports true if the config flag is set or if any roster unit is dirty; placements and powers
    /// carry no flags of their own.
    /// </summary>
    public bool Dirty
    {
        get
        {
            if (m_dirty)
            {
                return true;
            }

            // Check the individual units etc
            foreach (Unit item in m_availableUnits)
            {
                if (item.Dirty)
                {
                    return true;
                }
            }

            return false;
        }
        // Setting false also clears every roster unit's flag; setting true leaves the units' flags
        // alone.
        set
        {
            if (!value)
            {
                // Also clear the dirty flag on the units
                foreach (Unit item in m_availableUnits)
                {
                    item.Dirty = false;
                }
            }

            m_dirty = value;
        }
    }

    /// <summary>
    /// These getters hand out the live lists, so callers that edit them directly bypass the
    /// config's dirty flag; only edits to a roster unit's own properties are still caught.
    /// </summary>
    public List<Unit> GetAvailableUnits()
    {
        return m_availableUnits;
    }

    public List<ArmyUnitConfig> GetAssignedUnits()
    {
        return m_assignedUnits;
    }

    public List<PowerConfig> GetAvailablePowers()
    {
        return m_availablePowers;
    }

    public List<PowerConfig> GetAssignedPowers()
    {
        return m_assignedPowers;
    }

    /// <summary>
    /// Indexes the slotted list directly; in the default setup index 0 holds a None placeholder and
    /// index 1 holds SlayThemAll.
    /// </summary>
    public PowerConfig GetAssignedPowerAtIndex(int powerIndex)
    {
        return m_assignedPowers[powerIndex];
    }

    /// <summary>
    /// Keeps the caller's list object itself, so later edits the caller makes to that list change
    /// this config without raising Dirty.
    /// </summary>
    public void SetAssignedUnits(List<ArmyUnitConfig> assignedUnits)
    {
        m_assignedUnits = assignedUnits;
        Dirty = true;
    }

    public void AddUnitToAvailableUnits(Unit unit)
    {
        m_availableUnits.Add(unit);
        Dirty = true;
    }

    public void AddUnitToAssignedUnits(ArmyUnitConfig unit)
    {
        m_assignedUnits.Add(unit);
        Dirty = true;
    }

    public void AddPowerToAvailablePowers(PowerConfig power)
    {
        m_availablePowers.Add(power);
        Dirty = true;
    }

    public void AddPowerToAssignedPowers(PowerConfig power)
    {
        m_assignedPowers.Add(power);
        Dirty = true;
    }

    /// <summary>
    /// Removes only the first power of that type, then returns at once, which also avoids
    /// continuing an enumeration over a list that has just been modified. Dirty is raised even when
    /// nothing matched.
    /// </summary>
    public void RemovePowerFromAvailablePowers(PowerType power)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerConfig.Type == power)
            {
                m_availablePowers.Remove(powerConfig);
                Dirty = true;
                return;
            }
        }

        Dirty = true;
    }

    public void RemovePowerFromAssignedPowers(PowerType power)
    {
        foreach (PowerConfig powerConfig in m_assignedPowers)
        {
            if (powerConfig.Type == power)
            {
                m_assignedPowers.Remove(powerConfig);
                Dirty = true;
                return;
            }
        }

        Dirty = true;
    }

    /// <summary>
    /// Dirty is raised before removal, even if the predicate matches nothing; returns how many
    /// units were removed.
    /// </summary>
    public int RemoveUnitsFromAvailableUnits(Predicate<Unit> match)
    {
        Dirty = true;
        return m_availableUnits.RemoveAll(match);
    }

    public int RemoveUnitsFromAssignedUnits(Predicate<ArmyUnitConfig> match)
    {
        Dirty = true;
        return m_assignedUnits.RemoveAll(match);
    }

    public void ClearAssignedPowers()
    {
        m_assignedPowers.Clear();
        Dirty = true;
    }

    /// <summary>
    /// Each placement's ID must resolve through GetUnit here, because its result is dereferenced
    /// directly; the same precondition holds for the three Has...Assigned checks below.
    /// </summary>
    public int ArtilleryUnitCount
    {
        get
        {
            int count = 0;
            foreach (ArmyUnitConfig config in m_assignedUnits)
            {
                if (UnitTypeInfo.IsArtillery(GetUnit(config.ID).Type))
                {
                    ++count;
                }
            }

            return count;
        }
    }

    public bool HasKnightsAssigned
    {
        get 
        {
            foreach (ArmyUnitConfig config in m_assignedUnits)
            {
                if (UnitTypeInfo.IsKnight(GetUnit(config.ID).Type))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool HasCavalryAssigned
    {
      get
      {
        foreach (ArmyUnitConfig config in m_assignedUnits)
        {
          if (UnitTypeInfo.IsCavalry(GetUnit(config.ID).Type))
          {
            return true;
          }
        }

        return false;
      }
    }

    public bool HasRangedUnitsAssigned
    {
        get
        {
            foreach (ArmyUnitConfig config in m_assignedUnits)
            {
                if (UnitTypeInfo.IsRangedUnit(GetUnit(config.ID).Type))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool HasMastery(MasterType masterType)
    {
        return m_masteries.Contains(masterType);
    }

    /// <summary>
    /// List-based, so adding the same mastery twice stores two entries; RemoveMastery drops one,
    /// and HasMastery stays true while any copy remains.
    /// </summary>
    public void AddMastery(MasterType masterType)
    {
        m_masteries.Add(masterType);
        Dirty = true;
    }

    public void RemoveMastery(MasterType masterType)
    {
        m_masteries.Remove(masterType);
        Dirty = true;
    }

    /// <summary>
    /// Replaces the roster, placements and both power lists with a starter army; masteries,
    /// advisor, cooldown reduction and AI tier are left as they were.
    /// </summary>
    public void CreateDefaultSetup()
    {
        // Grid cells of -1 are given to each starter unit; placement on the formation comes from
        // the ArmyUnitConfig entries below, not from these fields.
        Unit Peasant0 = new Unit { ID = Peasant0UnitID, Type = UnitType.Levies, GridCellX = -1, GridCellY = -1 };
        Unit Peasant1 = new Unit { ID = Peasant1UnitID, Type = UnitType.Levies, GridCellX = -1, GridCellY = -1 };
        Unit Hunter0 = new Unit { ID = Hunter0UnitID, Type = UnitType.Hunters, GridCellX = -1, GridCellY = -1 };
        Unit Hunter1 = new Unit { ID = Hunter1UnitID, Type = UnitType.Hunters, GridCellX = -1, GridCellY = -1 };

        m_availableUnits.Clear();
        m_availableUnits.Add(Peasant0);
        m_availableUnits.Add(Peasant1);
        m_availableUnits.Add(Hunter0);
        m_availableUnits.Add(Hunter1);

        m_assignedUnits.Clear();
        // Starter placements use cells (0,0), (0,2), (1,0) and (1,2), none of which are among the
        // gated slot positions.
        m_assignedUnits.Add(new ArmyUnitConfig { ID = Peasant0.ID, SlotX = 0, SlotY = 0 });
        m_assignedUnits.Add(new ArmyUnitConfig { ID = Peasant1.ID, SlotX = 0, SlotY = 2 });
        m_assignedUnits.Add(new ArmyUnitConfig { ID = Hunter0.ID, SlotX = 1, SlotY = 0 });
        m_assignedUnits.Add(new ArmyUnitConfig { ID = Hunter1.ID, SlotX = 1, SlotY = 2 });

        m_assignedPowers.Clear();
        // Slotted and owned SlayThemAll entries are separate objects, so SetPowerRank, which edits
        // the owned list, does not change the slotted copy's rank.
        m_assignedPowers.Add(new PowerConfig { Type = PowerType.None });
        m_assignedPowers.Add(new PowerConfig { Type = PowerType.SlayThemAll, Rank = 1});

        m_availablePowers.Clear();
        m_availablePowers.Add(new PowerConfig { Type = PowerType.SlayThemAll, Rank = 1});

        Dirty = true;
    }

    /// <summary>
    /// Delegates to the static serializer, which writes "x" only for a null config.
    /// </summary>
    public string Serialize()
    {
        return MilitaryConfig.Serialize(this);
    }

    public bool HasUnit(UnitType unitType)
    {
        foreach (Unit item in m_availableUnits)
        {
            if (item.Type == unitType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search returning the first unit with that ID, or null; with duplicate IDs the later
    /// ones are never found.
    /// </summary>
    public Unit GetUnit(int id)
    {
        foreach (Unit item in m_availableUnits)
        {
            if (item.ID == id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Placements whose ID does not resolve are skipped, as are artillery units.
    /// </summary>
    public int GetAssignedSoldierUnitsCount()
    {
        int retval = 0;

        foreach (ArmyUnitConfig item in m_assignedUnits)
        {
            Unit unitToCheck = GetUnit(item.ID);
            if (unitToCheck != null && unitToCheck.IsArtillery == false)
            {
                ++retval;
            }
        }

        return retval;
    }

    /// <summary>
    /// Adds half a point per slotted power that isn't None to the unit strengths, after raising
    /// each weak unit to 65% of the strongest, then floors and caps at 26.
    /// </summary>
    public int GetArmyRank(BattleSystemSetup battleSystemSettings)
    {
        int result = 0;

        // power count
        foreach (PowerConfig item in m_assignedPowers)
        {
            // Placeholder slots holding None do not count toward rank.
            if (item.Type != PowerType.None)
            {
                ++result;
            }
        }

        // unit count
        List<float> unitStrengths = new List<float>();
        // Starts at 1, so with only weak or no units the floor is 0.65.
        float maxUnitStrength = 1;

        foreach (ArmyUnitConfig item in m_assignedUnits)
        {
            Unit unitToCheck = GetUnit(item.ID);
            if (unitToCheck != null)
            {
                float strength = unitToCheck.GetStrength(battleSystemSettings);
                maxUnitStrength = Math.Max(strength, maxUnitStrength);
                unitStrengths.Add(strength);
            }
        }

        // Two real powers contribute 1.0 here. Integer division is avoided by dividing by 2f.
        float floatResult = result / 2f;

        foreach (float item in unitStrengths)
        {
            // Strengths 4, 1 and 2 give max 4 and floor 2.6, adding 4 + 2.6 + 2.6 = 9.2; with two
            // powers the total 10.2 floors to 10.
            floatResult += Math.Max(0.65f * maxUnitStrength, item);
        }

        int intResult = (int)Math.Floor(floatResult);

        return Math.Min(26, intResult);
    }

    /// <summary>
    /// Counts only placements that resolve to a roster unit; the second counter includes artillery
    /// too, so equality means every resolved unit is artillery.
    /// </summary>
    public bool IsArtilleryAssignedOnly()
    {
        int artilleryUnits = 0;
        int assingedSoldierUnits = 0;

        foreach (ArmyUnitConfig config in m_assignedUnits)
        {
            Unit unitToCheck = GetUnit(config.ID);
            if (unitToCheck != null)
            {
                if (UnitTypeInfo.IsArtillery(unitToCheck.Type))
                {
                    ++artilleryUnits;
                }

                ++assingedSoldierUnits;
            }
        }

        // Also true when no placements resolve, since both counts are then 0.
        return artilleryUnits == assingedSoldierUnits;
    }

    /// <summary>
    /// Placements that don't resolve are ignored rather than reported.
    /// </summary>
    public bool IsAnyAssignedUnitDisconnected()
    {
        foreach (ArmyUnitConfig config in m_assignedUnits)
        {
            Unit unitToCheck = GetUnit(config.ID);
            if (unitToCheck != null)
            {
                if (unitToCheck.IsDisconnected)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Compares both coordinates with each of the four gated positions in turn.
    /// </summary>
    public static GatedContentType GetGatedContentTypeForSlot(Vector2D slotPosition)
    {
        if (slotPosition.x == ms_slot6Position.x && slotPosition.y == ms_slot6Position.y)
        {
            return GatedContentType.ArmySlot6;
        }
        else if (slotPosition.x == ms_slot7Position.x && slotPosition.y == ms_slot7Position.y)
        {
            return GatedContentType.ArmySlot7;
        }
        else if (slotPosition.x == ms_slot8Position.x && slotPosition.y == ms_slot8Position.y)
        {
            return GatedContentType.ArmySlot8;
        }
        else if (slotPosition.x == ms_slot9Position.x && slotPosition.y == ms_slot9Position.y)
        {
            return GatedContentType.ArmySlot9;
        }

        // Count serves as the result for any position that is not gated.
        return GatedContentType.Count;
    }

    /// <summary>
    /// A false flag means that slot is still locked, so only the slots whose flags are false end up
    /// in the result.
    /// </summary>
    public static HashSet<ArmyUnitConfig> GetLockedSlotsForGatedContent(bool slot6, bool slot7, bool slot8, bool slot9)
    {
        HashSet<ArmyUnitConfig> lockedSlots = new HashSet<ArmyUnitConfig>();

        if (!slot6)
        {
            AddLockedSlot(lockedSlots, ms_slot6Position);
        }

        if (!slot7)
        {
            AddLockedSlot(lockedSlots, ms_slot7Position);
        }

        if (!slot8)
        {
            AddLockedSlot(lockedSlots, ms_slot8Position);
        }

        if (!slot9)
        {
            AddLockedSlot(lockedSlots, ms_slot9Position);
        }

        return lockedSlots;
    }

    /// <summary>
    /// Builds a placeholder placement with ID 0 at the slot's coordinates, truncated to int.
    /// </summary>
    private static void AddLockedSlot(HashSet<ArmyUnitConfig> lockedSlots, Vector2D slotPosition)
    {
        // ArmyUnitConfig does not override equality here, so the set compares by reference and
        // each call adds a new entry.
        lockedSlots.Add(
            new ArmyUnitConfig 
            { 
                ID = 0,
                SlotX = (int)(float)slotPosition.x,
                SlotY = (int)(float)slotPosition.y
            });
    }

    /// <summary>
    /// Counts integer values from 0 up to Count minus 1 other than None, so the result is one less
    /// than (int)Count when None lies in that range.
    /// </summary>
    public int PowerTypeCount()
    {
        int count = 0;
        for (int i = 0; i < (int)PowerType.Count; ++i)
        {
            PowerType type = (PowerType)i;
            if (type != PowerType.None && type != PowerType.Count)
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the first owned power of that type, or null if the type is not owned.
    /// </summary>
    public PowerConfig GetUnlockedPower(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerType == powerConfig.Type)
            {
                return powerConfig;
            }
        }

        return null;
    }

    public bool IsPowerUnlocked(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerType == powerConfig.Type)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasAssignedPower(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_assignedPowers)
        {
            if (powerType == powerConfig.Type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Updates the owned entry only; returns false when the type is not owned, yet still raises
    /// Dirty.
    /// </summary>
    public bool SetPowerRank(PowerType powerType, int rank)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerType == powerConfig.Type)
            {
                powerConfig.Rank = rank;
                Dirty = true;
                return true;
            }
        }

        Dirty = true;
        return false;
    }

    /// <summary>
    /// Reads from the owned list; 0 means either rank 0 or not owned.
    /// </summary>
    public int GetPowerRank(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerType == powerConfig.Type)
            {
                return powerConfig.Rank;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 when the type is not owned.
    /// </summary>
    public int GetPowerCooldownBonus(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_availablePowers)
        {
            if (powerType == powerConfig.Type)
            {
                return powerConfig.PowerCooldownBonus;
            }
        }

        return 0;
    }

    /// <summary>
    /// Reads the slotted entry's own Rank, which can differ from the owned entry's rank after
    /// SetPowerRank.
    /// </summary>
    public int GetAssignedPowerRank(PowerType powerType)
    {
        foreach (PowerConfig powerConfig in m_assignedPowers)
        {
            if (powerType == powerConfig.Type)
            {
                return powerConfig.Rank;
            }
        }

        return 0;
    }

    /// <summary>
    /// Counts placements whose unit's first positively ranked skill matches the given one.
    /// </summary>
    public int GetAssignedUnitCountWithSkill(SkillType skill, BattleSystemSetup battleSystemSettings, int unitIDToIgnore = -1)
    {
        int count = 0;
        foreach (ArmyUnitConfig item in m_assignedUnits)
        {
            // The default -1 skips nothing as long as no placement carries ID -1.
            if (item.ID == unitIDToIgnore)
            {
                continue;
            }

            Unit unit = GetUnit(item.ID);
            // Each non-ignored placement must resolve to a roster unit here.
            if (unit.GetActiveSkillType(battleSystemSettings) == skill)
            {
                ++count;
            }
        }

        return count;
    }

//--- Pipeline serialization -------------------------------------------------

    public static string Serialize(MilitaryConfig o)
    {
        string result;

        // Top-level layout: marker, advisor, cooldown reduction, AI tier, then five
        // length-prefixed lists, each nested object inlined as its own comma-separated tokens.
        if (o == null) return "x";
        result = "v,";
        result += o.m_advisor + ",";
        result += o.m_powerCooldownReductionPercent + ",";
        result += o.m_aiTier + ",";

        if (o.m_availableUnits == null) result += "-1,";
        else
        {
            result += o.m_availableUnits.Count + ",";
            foreach (Unit unit in o.m_availableUnits)
            {
                // Nested output contains only numbers, bools and enum names, so it holds no extra
                // commas and splits back cleanly at the top level.
                result += Unit.Serialize(unit) + ",";
            }
        }

        if (o.m_assignedPowers == null) result += "-1,";
        else
        {
            result += o.m_assignedPowers.Count + ",";
            foreach (PowerConfig power in o.m_assignedPowers)
            {
                result += PowerConfig.Serialize(power) + ",";
            }
        }

        if (o.m_assignedUnits == null) result += "-1,";
        else
        {
            result += o.m_assignedUnits.Count + ",";
            foreach (ArmyUnitConfig armyUnit in o.m_assignedUnits)
            {
                result += ArmyUnitConfig.Serialize(armyUnit) + ",";
            }
        }

        if (o.m_availablePowers == null) result += "-1,";
        else
        {
            result += o.m_availablePowers.Count + ",";
            foreach (PowerConfig power in o.m_availablePowers)
            {
                result += PowerConfig.Serialize(power) + ",";
            }
        }

        if (o.m_masteries == null) result += "-1,";
        else
        {
            result += o.m_masteries.Count + ",";
            foreach (MasterType mastery in o.m_masteries)
            {
                result += mastery + ",";
            }
        }

        return result.Substring(0, result.Length - 1);
    }

    /// <summary>
    /// Splits the whole string on commas and reads it in one pass, starting at index 0.
    /// </summary>
    public static MilitaryConfig Deserialize(string s)
    {
        // Trim removes surrounding whitespace before the split, so it doesn't end up in the first
        // or last token.
        string[] words = s.Trim().Split(new char[] { ',' });
        int i = 0;
        return Deserialize(words, ref i);
    }

    public static MilitaryConfig Deserialize(string[] words, ref int i)
    {
        // Reads fields in the same order Serialize writes them; each nested Deserialize advances
        // the shared index past exactly its own tokens.
        if (words[i++] == "x") return null;

        var o = new MilitaryConfig();

        o.m_advisor = bool.Parse(words[i++]);
        o.m_powerCooldownReductionPercent = int.Parse(words[i++]);
        o.m_aiTier = int.Parse(words[i++]);

        int availableUnitCount = int.Parse(words[i++]);
        // A count of -1 keeps the constructor's empty list, so a null list round-trips as an empty
        // one.
        if (availableUnitCount >= 0)
        {
            o.m_availableUnits = new List<Unit>(availableUnitCount);
            for (int j = 0; j < availableUnitCount; j++)
            {
                // A nested "x" token adds a null entry, which GetUnit would then dereference
                // during its search.
                o.m_availableUnits.Add(Unit.Deserialize(words, ref i));
            }
        }

        int assignedPowerCount = int.Parse(words[i++]);
        if (assignedPowerCount >= 0)
        {
            o.m_assignedPowers = new List<PowerConfig>(assignedPowerCount);
            for (int j = 0; j < assignedPowerCount; j++)
            {
                o.m_assignedPowers.Add(PowerConfig.Deserialize(words, ref i));
            }
        }

        int assignedUnitCount = int.Parse(words[i++]);
        if (assignedUnitCount >= 0)
        {
            o.m_assignedUnits = new List<ArmyUnitConfig>(assignedUnitCount);
            for (int j = 0; j < assignedUnitCount; j++)
            {
                o.m_assignedUnits.Add(ArmyUnitConfig.Deserialize(words, ref i));
            }
        }

        int availablePowerCount = int.Parse(words[i++]);
        if (availablePowerCount >= 0)
        {
            o.m_availablePowers = new List<PowerConfig>(availablePowerCount);
            for (int j = 0; j < availablePowerCount; j++)
            {
                o.m_availablePowers.Add(PowerConfig.Deserialize(words, ref i));
            }
        }

        int masteryCount = int.Parse(words[i++]);
        if (masteryCount >= 0)
        {
            o.m_masteries = new List<MasterType>(masteryCount);
            for (int j = 0; j < masteryCount; j++)
            {
                o.m_masteries.Add((MasterType)Enum.Parse(typeof(MasterType), words[i++]));
            }
        }

        return o;
    }
}
