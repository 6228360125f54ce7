/*
 * Tracks which gated content types are unlocked as one flag per enum value, plus a list of
 * recently unlocked types, both restorable from text through the reading constructor. Master,
 * gold-cost, unit and cell types are translated to content types before lookup.
 * GatedContentType.Count doubles as the array size and as the "no gated content" answer from the
 * mappings. Unlock requirements come from the honour level rewards in the shared RealmState. The
 * base Unlock and Serialize leave the state untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm {
    public class GatedContent {
        /// <summary> Constructor </summary>
        protected GatedContent(RealmState realmState) {
            m_realmState = realmState; 
        }

        /// <summary> Reading constructor </summary>
        protected GatedContent(TextReader reader, RealmState realmState) {
            // The reader must be positioned at a count of unlocked types. That count is followed
            // by that many content-type names, each of which sets its flag, and then by the
            // last-unlocked data.
            m_realmState = realmState;

            // A fresh array replaces the initialised field, so any type not named in the text
            // stays locked.
            m_unlockedContent = new bool[(int)GatedContentType.Count];
            int unlockedCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < unlockedCount; ++i) {
                var contentType = (GatedContentType)Enum.Parse(typeof(GatedContentType), ParsingHelpers.ReadWord(reader));
                m_unlockedContent[(int)contentType] = true;
            }

            m_lastUnlocked = new List<GatedContentType>();
            int lastUnlockedCount;
            // The first word decides the format. An integer is a count of names that follow.
            // Anything else is a single content-type name from the older format, in which Count
            // meant nothing was recorded and so is not queued.
            string lastUnlockedFirst = ParsingHelpers.ReadWord(reader);
            //support legacy save format only serializing 1 last unlocked item (made it harder to re-add multiple items to the queue)
            if (int.TryParse(lastUnlockedFirst, out lastUnlockedCount)) {
                for (int i = 0; i < lastUnlockedCount; ++i) {
                    m_lastUnlocked.Add( (GatedContentType)Enum.Parse(typeof(GatedContentType), ParsingHelpers.ReadWord(reader)) );
                }
            } else {
                var contentType = (GatedContentType)Enum.Parse(typeof(GatedContentType), lastUnlockedFirst);
                if (contentType != GatedContentType.Count) {
                    m_lastUnlocked.Add( contentType );
                }
            }

        }

        #region Query

        /// <summary>
        /// Types that cannot be unlocked always report locked, whatever their stored flag says.
        /// </summary>
        public bool IsUnlocked(GatedContentType contentType) {
            if (!GatedContentTypeInfo.CanBeUnlocked(contentType))
                return false;
            return m_unlockedContent[(int)contentType];
        }

        /// <summary>
        /// Returns the honour requirement for a content type and puts the 1-based level in value.
        /// Masters uses the first level that rewards any master. Other types are searched for in
        /// HonorLevelRewards, so a reward found at index 2 gives value 3. None with value 0 means
        /// no level grants the type.
        /// </summary>
        public LocalizedStringID UnlockRequirementsInfo(GatedContentType contentType, out int value) {
            if (contentType == GatedContentType.Masters) {
                value = FirstMasterUnlockLevel + 1; // starts at level 0
                return LocalizedStringID.Unlock_Requirement_Honour;
            }

            // Levels that are null or have no content rewards are skipped rather than stopping the
            // search.
            var level =  m_realmState.BattleSystemSettings.HonorLevelRewards;
            for (int i = 0; i < level.Length; ++i) {
                if ( level[i] != null && null != level[i].ContentRewards) {
                    foreach( var reward in level[i].ContentRewards) {
                        if(reward == contentType) {
                            value = i+1;
                            return LocalizedStringID.Unlock_Requirement_Honour;
                        }
                    }
                }
            }
            value =  0;
            return LocalizedStringID.None;
        }
        // full text of what is locked
        public virtual string UnlockRequirementsText(GatedContentType contentType) {
            return null;
        }

        /// <summary>
        /// Casts the indices 0 to 14 to MasterType and counts the unlocked ones. Each cast value
        /// goes through MasterToContentType, which throws for any value it does not list.
        /// </summary>
        public int UnlockedMastersCount {
            get {
                int count = 0;
                for (int i = 0; i < 15; ++i) {
                    if (IsUnlocked((MasterType)i))
                        ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by callers alter the queue held here.
        /// </summary>
        public List<GatedContentType> LastUnlocked {
            get {
            	return m_lastUnlocked;
            }
        }

        #endregion

        public bool IsUnlocked(MasterType masterType) {
            return IsUnlocked(MasterToContentType(masterType));
        }

        /// <summary>
        /// A cost with no gated content counts as locked. This differs from units and cells below,
        /// where having no mapping means the item is freely available.
        /// </summary>
        public bool IsUnlocked(GoldCostType costType) {
            GatedContentType t = GoldCostToContentType(costType);
            return t != GatedContentType.Count && IsUnlocked(t);
        }

        /// <summary>
        /// Count from the mapping means the unit is not gated, so it is treated as unlocked.
        /// </summary>
        public bool IsUnlocked(UnitType unitType) {
            GatedContentType t = UnitToContentType(unitType);
            if(t == GatedContentType.Count)
                return true;
            return IsUnlocked(t);
        }

        /// <summary>
        /// Cells with no content mapping, such as any cell not listed in CellToContentType, are
        /// always available.
        /// </summary>
        public bool IsUnlocked(GridCellType cellType) {
            GatedContentType t = CellToContentType(cellType);
            if (t == GatedContentType.Count)
                return true;
            return IsUnlocked(t);
        }


        #region Change

        /// <summary>
        /// Goes through the virtual Unlock, so overrides also handle master unlocks. Masters
        /// without a mapping throw here.
        /// </summary>
        public void Unlock(MasterType masterType) {
            Unlock(MasterToContentType(masterType));
        }

        /// <summary>
        /// The base implementation changes no flags and adds nothing to the last-unlocked list.
        /// </summary>
        public virtual void Unlock(GatedContentType contentType) {
        } 

        #endregion


        /// <summary>
        /// The base writes nothing. The reading constructor takes an unlocked count and names,
        /// followed by a last-unlocked count and names.
        /// </summary>
        public virtual void Serialize(TextWriter writer, bool serverSave) {

        }


        #region Util

        /// <summary>
        /// Maps purchasable portrait and crest items to the content that gates them.
        /// Portrait_Hat_Female_01 and Portrait_Helmet_Male_01 both map to SkullCap. Any cost not
        /// listed returns the Count sentinel.
        /// </summary>
        public static GatedContentType GoldCostToContentType(GoldCostType costType) {
            switch (costType) {
                case GoldCostType.Portrait_Hat_Female_01: return GatedContentType.SkullCap;
                case GoldCostType.Portrait_Helmet_Male_01: return GatedContentType.SkullCap;
                case GoldCostType.Portrait_Face_Male_08: return GatedContentType.PortraitFaceMale08;
                case GoldCostType.Portrait_Face_Male_09: return GatedContentType.PortraitFaceMale09;
                case GoldCostType.Portrait_Face_Female_12: return GatedContentType.PortraitFaceFemale12;
                case GoldCostType.Portrait_Face_Female_13: return GatedContentType.PortraitFaceFemale13;
                case GoldCostType.Portrait_Helmet_Male_04: return GatedContentType.PortraitHelmetMale04;
                case GoldCostType.Portrait_Helmet_Male_05: return GatedContentType.PortraitHelmetMale05;
                case GoldCostType.Portrait_Helmet_Male_07: return GatedContentType.PortraitHelmetMale07;
                case GoldCostType.Portrait_Clothes_Male_03: return GatedContentType.PortraitClothesMale03;
                case GoldCostType.Portrait_Clothes_Male_06: return GatedContentType.PortraitClothesMale06;
                case GoldCostType.Portrait_Clothes_Male_12: return GatedContentType.PortraitClothesMale12;
                case GoldCostType.Portrait_Hat_Female_05: return GatedContentType.PortraitHatFemale05;
                case GoldCostType.Portrait_Hat_Female_07: return GatedContentType.PortraitHatFemale07;
                case GoldCostType.Portrait_Clothes_Female_11: return GatedContentType.PortraitClothesFemale11;
                case GoldCostType.Portrait_Clothes_Female_12: return GatedContentType.PortraitClothesFemale12;
                case GoldCostType.Portrait_Clothes_Female_18: return GatedContentType.PortraitClothesFemale18;

                case GoldCostType.CR_Crest_01: return GatedContentType.AcornCrest01;
                case GoldCostType.CR_Crest_03: return GatedContentType.ArrowsCrest03;
                case GoldCostType.CR_Crest_04: return GatedContentType.AxesCrest04;
                case GoldCostType.CR_Crest_06: return GatedContentType.BearStandingCrest06;
                case GoldCostType.CR_Crest_08: return GatedContentType.BeaverCrest08;
                case GoldCostType.CR_Crest_11: return GatedContentType.CastleCrest11;
                case GoldCostType.CR_Crest_17: return GatedContentType.CrossedSwordsCrest17;
                case GoldCostType.CR_Crest_18: return GatedContentType.CrowCrest18;
                case GoldCostType.CR_Crest_20: return GatedContentType.DragonStandingCrest20;
                case GoldCostType.CR_Crest_24: return GatedContentType.KeyCrest24;
                case GoldCostType.CR_Crest_25: return GatedContentType.KeysCrest25;
                case GoldCostType.CR_Crest_28: return GatedContentType.MacesCrest28;
                case GoldCostType.CR_Crest_29: return GatedContentType.RoseCrest29;
                case GoldCostType.CR_Crest_31: return GatedContentType.StagCrest31;
                case GoldCostType.CR_Crest_34: return GatedContentType.SwanCrest34;
                case GoldCostType.CR_Crest_36: return GatedContentType.WolfStandingCrest36;
                case GoldCostType.CR_Crest_38: return GatedContentType.WolfhoundCrest38;
                case GoldCostType.CR_Colour_07: return GatedContentType.CrestColor07;
                case GoldCostType.CR_Colour_08: return GatedContentType.CrestColor08;
                case GoldCostType.CR_Colour_04: return GatedContentType.CrestColor04;
            }
            return GatedContentType.Count;
        }

        /// <summary>
        /// Cells not listed return Count, which IsUnlocked(GridCellType) treats as not gated.
        /// </summary>
        public GatedContentType CellToContentType(GridCellType cell) {
            switch (cell) {
                case GridCellType.Base: return GatedContentType.Castle;
                case GridCellType.Tavern: return GatedContentType.Tavern;
                case GridCellType.Market: return GatedContentType.Market;
                case GridCellType.Slums: return GatedContentType.Slums;
                case GridCellType.Mansions: return GatedContentType.Mansions;
                case GridCellType.SheepFarm: return GatedContentType.SheepFarm;
                case GridCellType.CattleFarm: return GatedContentType.CattleFarm;
                case GridCellType.ArcheryRange: return GatedContentType.ArcheryRange;
                case GridCellType.Stables: return GatedContentType.Stable;
                case GridCellType.KnightsQuarters: return GatedContentType.KnightsManor;
                case GridCellType.Workshop: return GatedContentType.Workshop;
                case GridCellType.Harbour: return GatedContentType.Harbour;
            }
            return GatedContentType.Count;
        }
        /// <summary>
        /// Reverses CellToContentType for the twelve listed pairs; any other content gives
        /// GridCellType.None.
        /// </summary>
        public static GridCellType ContentTypeToCell(GatedContentType content) {
            switch (content) {
                case GatedContentType.Castle       : return GridCellType.Base;
                case GatedContentType.Tavern       : return GridCellType.Tavern;
                case GatedContentType.Market       : return GridCellType.Market;
                case GatedContentType.Slums        : return GridCellType.Slums;
                case GatedContentType.Mansions     : return GridCellType.Mansions;
                case GatedContentType.SheepFarm    : return GridCellType.SheepFarm;
                case GatedContentType.CattleFarm   : return GridCellType.CattleFarm;
                case GatedContentType.ArcheryRange : return GridCellType.ArcheryRange;
                case GatedContentType.Stable       : return GridCellType.Stables;
                case GatedContentType.KnightsManor : return GridCellType.KnightsQuarters;
                case GatedContentType.Workshop     : return GridCellType.Workshop;
                case GatedContentType.Harbour      : return GridCellType.Harbour;
            }
            return GridCellType.None;
        }

        /// <summary>
        /// Every unit maps to Count, so IsUnlocked(UnitType) returns true for any unit.
        /// </summary>
        public GatedContentType UnitToContentType(UnitType unitType) {
            return GatedContentType.Count;
        }

        
        /// <summary>
        /// Unlike the other mappings, this throws for an unlisted master, including
        /// MasterType.None, instead of returning a sentinel.
        /// </summary>
        public static GatedContentType MasterToContentType(MasterType masterType) {
            switch (masterType) {
                case MasterType.Overseer                : return GatedContentType.MasterOverseer;
                case MasterType.Priest                  : return GatedContentType.MasterPriest;
                case MasterType.OldSeaCaptain           : return GatedContentType.MasterSeaCaptain;
                case MasterType.RecruitingSergeant      : return GatedContentType.MasterRecruitingSergeant;
                case MasterType.Surveyor                : return GatedContentType.MasterSurveyor;
                case MasterType.FrenchCarpenter         : return GatedContentType.MasterFrenchCarpenter;
                case MasterType.Ferryman                : return GatedContentType.MasterFerryman;
                case MasterType.MasterBrewer            : return GatedContentType.MasterBrewer;
                case MasterType.PictWarchief            : return GatedContentType.MasterPictWarchief;
                case MasterType.Gambler                 : return GatedContentType.MasterGambler;
                case MasterType.KnightInstructor        : return GatedContentType.MasterKnightInstructor;
                case MasterType.IrrigationMaster        : return GatedContentType.MasterIrrigator;
                case MasterType.Bishop                  : return GatedContentType.MasterBishop;
                case MasterType.Hunter                  : return GatedContentType.MasterHunter;
                case MasterType.Shepherd                : return GatedContentType.MasterShepherd;
                default: throw new ArgumentOutOfRangeException( "MasterToContentType: " + masterType);
            }
        }
        /// <summary>
        /// Reverses MasterToContentType. Content that is not a master returns MasterType.None
        /// instead of throwing.
        /// </summary>
        public static MasterType ContentToMasterType(GatedContentType contentType) {
            switch (contentType) {
                case GatedContentType.MasterOverseer                : return MasterType.Overseer;
                case GatedContentType.MasterPriest                  : return MasterType.Priest;
                case GatedContentType.MasterSeaCaptain              : return MasterType.OldSeaCaptain;
                case GatedContentType.MasterRecruitingSergeant      : return MasterType.RecruitingSergeant;
                case GatedContentType.MasterSurveyor                : return MasterType.Surveyor;
                case GatedContentType.MasterFrenchCarpenter         : return MasterType.FrenchCarpenter;
                case GatedContentType.MasterFerryman                : return MasterType.Ferryman;
                case GatedContentType.MasterBrewer                  : return MasterType.MasterBrewer;
                case GatedContentType.MasterPictWarchief            : return MasterType.PictWarchief;
                case GatedContentType.MasterGambler                 : return MasterType.Gambler;
                case GatedContentType.MasterKnightInstructor        : return MasterType.KnightInstructor;
                case GatedContentType.MasterIrrigator               : return MasterType.IrrigationMaster;
                case GatedContentType.MasterBishop                  : return MasterType.Bishop;
                case GatedContentType.MasterHunter                  : return MasterType.Hunter;
                case GatedContentType.MasterShepherd                : return MasterType.Shepherd;
            }
            return MasterType.None;
        }

        #endregion

        /// <summary>
        /// Gives the 0-based index of the first honour level whose rewards include a content type
        /// whose enum name starts with "Master". The match is by name, so any type with that prefix
        /// counts. The result is 0 when nothing matches, which cannot be told apart from a match at
        /// the first level.
        /// </summary>
        protected int FirstMasterUnlockLevel {
            get {
                var level = m_realmState.BattleSystemSettings.HonorLevelRewards;
                for (int i = 0; i < level.Length; ++i) {
                    if( level[i] != null && null != level[i].ContentRewards ) {
                        foreach( var reward in level[i].ContentRewards) {
                            if( reward.ToString().StartsWith("Master") ) {
                                return i;
                            }
                        }
                    }
                }
                return 0;
            }
        }

        protected readonly RealmState m_realmState;
        /// <summary>
        /// Recently unlocked content types, in the order read. The reading constructor replaces
        /// this instance with its own list.
        /// </summary>
        protected readonly List<GatedContentType> m_lastUnlocked = new List<GatedContentType>();
        /// <summary>
        /// Holds one flag per content type, indexed by its int value. The array is sized by the
        /// Count sentinel, so Count itself has no slot.
        /// </summary>
        protected readonly bool[] m_unlockedContent = new bool[(int)GatedContentType.Count];
    }
}
