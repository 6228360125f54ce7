/*
 * Holds the game's tuning tables and turns them to and from one comma-separated text. The outer
 * Serialize and Deserialize walk the fields in one fixed order. For each nested setup they call
 * that setup's own Serialize or Deserialize, all sharing one word array and one index passed by
 * ref, so each reader consumes exactly the words its writer produced. The query methods below read
 * these tables and work with MilitaryConfig.Unit to give stat values, upgrade costs and upgrade
 * permission, equipment buffs and battle rewards. Many of them clamp a rank or upgrade index to
 * the last entry where a table runs short.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's tuning for units, missions, experience, rewards, masters, crafting and healing,
/// shared by the realm and the battle. Its text form follows the battle setups: "x" for null,
/// otherwise "v" and every field in a fixed order, comma separated; arrays are written as their
/// length (-1 for null) followed by the entries.
/// </summary>
[System.Serializable]
public class BattleSystemSetup
{
	#region Nested types

	/// <summary>
	/// Written and read by name in the text form, so renaming a value makes stored setups fail to
	/// parse.
	/// </summary>
	public enum SourceType { Free = 0, Gold, Crafted, Mercenary }

	/// <summary>
	/// The answer of CanUnitUpgradeStat and CanUnitUpgradeSkill, which between them return six of
	/// these; Possible means no check failed.
	/// </summary>
	public enum CanUpgradeMessageType
	{
		Possible = 0,
		InsufficientExperience,
		NeedToUpgradeRank,
		NeedToCompleteUpgradesBeforeUpgradingDifferentSKill,
		NeedToReachMinimumStatUpgrades,
		AlreadySpentPointsOnAnotherSkill,
		Detached,
		NeedToLevelUpBuilding,
		MaxedOut,
		CantUpgrade,
	}

	public enum PlayerGoldRewardTypes { None = 0, RegistrationGold }

	/// <summary>
	/// A fixed enemy army; its text form writes the twelve cells of UnitTypes and UnitTiers row by
	/// row, each cell as its type name and then its tier.
	/// </summary>
	[System.Serializable]
	public class MissionSetup
	{
		public string Name;
		public string NameStringID;
		public int ArmyRank;
		public BattlefieldType Battlefield;
		public ResourceType ResourceReward;
		public CrestConfig CrestConfig;
		/// <summary>
		/// [row, column]: rows 0 to 2 are the formation, row 3 the reinforcement of each column.
		/// </summary>
		public UnitType[,] UnitTypes = new UnitType[4, 3];
		/// <summary>
		/// The tier of the unit in the matching UnitTypes cell, with the same [row, column] layout.
		/// </summary>
		public int[,] UnitTiers = new int[4, 3];

		/// <summary>
		/// Every piece ends with a comma and the last one is cut off. A Name or NameStringID
		/// holding a comma would split into extra words and shift every later read.
		/// </summary>
		public static string Serialize(MissionSetup o)
		{
			if (o == null) return "x";
			var r = "v" + Comma + o.Name + Comma + o.NameStringID + Comma + o.ArmyRank + Comma + o.Battlefield + Comma + o.ResourceReward + Comma;
			// The crest is written as a "v" word and then its whole text as one word, so
			// Deserialize reads a marker word and then exactly one more.
			r += (o.CrestConfig == null ? "x" : "v" + Comma + CrestConfig.Serialize(o.CrestConfig).Replace(',', ';')) + Comma;
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 3; col++)
					r += o.UnitTypes[row, col] + Comma + o.UnitTiers[row, col] + Comma;
			// Cuts the comma the last cell left behind, e.g. "...,type,2," ends as "...,type,2".
			return r.Substring(0, r.Length - 1);
		}

		/// <summary>
		/// Reads from i and leaves i on the first word after the mission; the marker "x" gives null
		/// and consumes only that one word.
		/// </summary>
		public static MissionSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new MissionSetup();
			o.Name = words[i++];
			o.NameStringID = words[i++];
			o.ArmyRank = int.Parse(words[i++]);
			o.Battlefield = ReadEnum<BattlefieldType>(words, ref i);
			o.ResourceReward = ReadEnum<ResourceType>(words, ref i);
			// The crest's own comma list is kept in one word, its commas written as ';'.
			if (words[i++] != "x") o.CrestConfig = CrestConfig.Deserialize(words[i++].Replace(';', ','));
			// Cells are read in the same row-major order, type then tier, that Serialize wrote
			// them.
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 3; col++)
				{
					o.UnitTypes[row, col] = ReadEnum<UnitType>(words, ref i);
					o.UnitTiers[row, col] = int.Parse(words[i++]);
				}
			return o;
		}
	}

	/// <summary>
	/// One unit type at one tier; GetUnitSetup returns the first entry with both that type and that
	/// tier.
	/// </summary>
	[System.Serializable]
	public class UnitSetup
	{
		[System.Serializable]
		public class SkillSetup
		{
			public SkillType Type;
			/// <summary>
			/// The rank the skill starts at; CanUnitUpgradeSkill adds the unit's own upgrades to it
			/// before comparing with the top rank.
			/// </summary>
			public int BaseRank;
		}

		public UnitType Type;
		public int Tier;
		public SourceType Source;
		public bool Unique;
		public int PurchaseCost;
		public int Attack;
		public int Defence;
		public int Charge;
		public int RangeAttack;
		public ArmourType Armour;
		public ContactWeaponType ContactWeapon;
		public RangeWeaponType RangeWeapon;
		public ShieldType Shield;
		public MeleeType MeleeType;
		/// <summary>
		/// The position in this array is the skill index that GetSkillIndex returns and
		/// MilitaryConfig.Unit.GetSkillRank takes.
		/// </summary>
		public SkillSetup[] Skills = new SkillSetup[0];
		/// <summary>
		/// Total stat upgrades that close each of the three strength bands.
		/// </summary>
		public int[] UpgradeLimits = new int[3];
		/// <summary>
		/// Highest upgrade level of each stat, per rank: [rank, StatType].
		/// </summary>
		public int[,] StatLimits = new int[1, (int)StatType.Count];
		/// <summary>
		/// One count for every rank, unlike SoldiersPerFigurine.
		/// </summary>
		public int FigurineCount;
		/// <summary>
		/// Soldiers each figurine stands for, per rank.
		/// </summary>
		public int[] SoldiersPerFigurine = new int[1];
		/// <summary>
		/// The unit's tabs in display order; GetEquipmentItemType(unitType, tab, row) indexes this
		/// array by tab.
		/// </summary>
		public EquipmentType[] EquipmentTabs = new EquipmentType[0];
		/// <summary>
		/// Artillery only: seconds between shots (in msec) and the blast radius (in cm).
		/// </summary>
		public int ReloadTimeMsec;
		public int DamageRadiusCm;

		/// <summary>
		/// Unlike MissionSetup, this builds no trailing comma, so nothing is cut off; Skills is
		/// written as its count and then a type, base rank pair per skill.
		/// </summary>
		public static string Serialize(UnitSetup o)
		{
			if (o == null) return "x";
			var r = "v" + Comma + o.Type + Comma + o.Tier + Comma + o.Source + Comma + o.Unique + Comma + o.PurchaseCost + Comma;
			r += o.Attack + Comma + o.Defence + Comma + o.Charge + Comma + o.RangeAttack + Comma;
			r += o.Armour + Comma + o.ContactWeapon + Comma + o.RangeWeapon + Comma + o.Shield + Comma + o.MeleeType + Comma;
			// Skills, StatLimits and EquipmentTabs must not be null here, since their lengths are
			// read directly. UpgradeLimits and SoldiersPerFigurine go through WriteInts, so a null
			// survives as -1 and reads back as null.
			r += o.Skills.Length + Comma;
			foreach (SkillSetup skill in o.Skills) r += skill.Type + Comma + skill.BaseRank + Comma;
			r += WriteInts(o.UpgradeLimits) + Comma + WriteInts2D(o.StatLimits) + Comma + o.FigurineCount + Comma + WriteInts(o.SoldiersPerFigurine) + Comma;
			r += WriteEnums(o.EquipmentTabs) + Comma + o.ReloadTimeMsec + Comma + o.DamageRadiusCm;
			return r;
		}

		/// <summary>
		/// Reads the words in exactly the order Serialize wrote them; a field added to one must be
		/// added to the other at the same place.
		/// </summary>
		public static UnitSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new UnitSetup();
			o.Type = ReadEnum<UnitType>(words, ref i);
			o.Tier = int.Parse(words[i++]);
			o.Source = ReadEnum<SourceType>(words, ref i);
			// bool.Parse accepts the "True" and "False" that bool's ToString writes.
			o.Unique = bool.Parse(words[i++]);
			o.PurchaseCost = int.Parse(words[i++]);
			o.Attack = int.Parse(words[i++]);
			o.Defence = int.Parse(words[i++]);
			o.Charge = int.Parse(words[i++]);
			o.RangeAttack = int.Parse(words[i++]);
			o.Armour = ReadEnum<ArmourType>(words, ref i);
			o.ContactWeapon = ReadEnum<ContactWeaponType>(words, ref i);
			o.RangeWeapon = ReadEnum<RangeWeaponType>(words, ref i);
			o.Shield = ReadEnum<ShieldType>(words, ref i);
			o.MeleeType = ReadEnum<MeleeType>(words, ref i);
			// The count word sizes the array, then each skill takes two words.
			o.Skills = new SkillSetup[int.Parse(words[i++])];
			for (int j = 0; j < o.Skills.Length; j++)
				o.Skills[j] = new SkillSetup { Type = ReadEnum<SkillType>(words, ref i), BaseRank = int.Parse(words[i++]) };
			o.UpgradeLimits = ReadInts(words, ref i);
			// The shape comes from the text, so the [1, StatType.Count] default holds only for a
			// setup that was never read.
			o.StatLimits = ReadInts2D(words, ref i);
			o.FigurineCount = int.Parse(words[i++]);
			o.SoldiersPerFigurine = ReadInts(words, ref i);
			o.EquipmentTabs = ReadEnums<EquipmentType>(words, ref i);
			o.ReloadTimeMsec = int.Parse(words[i++]);
			o.DamageRadiusCm = int.Parse(words[i++]);
			return o;
		}
	}

	/// <summary>
	/// One battle power: its effect value (a percent), how long it lasts and its cooldown, per
	/// rank.
	/// </summary>
	[System.Serializable]
	public class PowerSetup
	{
		public PowerType Type;
		public int[] Values = new int[0];
		public int[] DurationsMsec = new int[0];
		public int[] CooldownsMsec = new int[0];

		/// <summary>
		/// Three int lists follow the type, each as its count and then its values, e.g. Values [10,
		/// 20] writes "2,10,20".
		/// </summary>
		public static string Serialize(PowerSetup o)
		{
			if (o == null) return "x";
			return "v" + Comma + o.Type + Comma + WriteInts(o.Values) + Comma + WriteInts(o.DurationsMsec) + Comma + WriteInts(o.CooldownsMsec);
		}

		public static PowerSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			// Object initializer members run in written order, so the four reads consume words in
			// the order Serialize wrote them.
			return new PowerSetup { Type = ReadEnum<PowerType>(words, ref i), Values = ReadInts(words, ref i), DurationsMsec = ReadInts(words, ref i), CooldownsMsec = ReadInts(words, ref i) };
		}
	}

	/// <summary>
	/// One master type's effect and the building kinds it may take.
	/// </summary>
	[System.Serializable]
	public class MasterDetails
	{
		[System.Serializable]
		public class ObjectiveSetup
		{
			public int ObjectiveValue;
		}

		public MasterType MasterType;
		public MasterEffectType EffectType;
		public int EffectValue;
		public GridCellType[] LegalBuildings = new GridCellType[0];
		public ObjectiveSetup Objective = new ObjectiveSetup();

		/// <summary>
		/// True only when the cell type is listed; an empty LegalBuildings allows no building.
		/// </summary>
		public bool CanOccupyBuilding(GridCellType cellType)
		{
			return Array.IndexOf(LegalBuildings, cellType) >= 0;
		}

		public static string Serialize(MasterDetails o)
		{
			if (o == null) return "x";
			// Objective is written as its one value, so Objective must not be null here.
			return "v" + Comma + o.MasterType + Comma + o.EffectType + Comma + o.EffectValue + Comma + WriteEnums(o.LegalBuildings) + Comma + o.Objective.ObjectiveValue;
		}

		public static MasterDetails Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new MasterDetails { MasterType = ReadEnum<MasterType>(words, ref i), EffectType = ReadEnum<MasterEffectType>(words, ref i), EffectValue = int.Parse(words[i++]) };
			o.LegalBuildings = ReadEnums<GridCellType>(words, ref i);
			// Keeps the ObjectiveSetup the field initializer made and only sets its value.
			o.Objective.ObjectiveValue = int.Parse(words[i++]);
			return o;
		}
	}

	/// <summary>
	/// Heal costs: two ints and then RecruitedUnitCostValue as a count-prefixed list.
	/// </summary>
	[System.Serializable]
	public class HealSetup
	{
		public int HealCostForSingleUnit;
		public int MilitiaCostValue;
		public int[] RecruitedUnitCostValue = new int[0];

		public static string Serialize(HealSetup o)
		{
			if (o == null) return "x";
			return "v" + Comma + o.HealCostForSingleUnit + Comma + o.MilitiaCostValue + Comma + WriteInts(o.RecruitedUnitCostValue);
		}

		public static HealSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			return new HealSetup { HealCostForSingleUnit = int.Parse(words[i++]), MilitiaCostValue = int.Parse(words[i++]), RecruitedUnitCostValue = ReadInts(words, ref i) };
		}
	}

	[System.Serializable]
	public class QuestSetup
	{
		public string NameStringID;
		public int CompletionReward;
		public string[] MissionNames = new string[0];
		public int[] MissionRepeats = new int[0];

		public static string Serialize(QuestSetup o)
		{
			if (o == null) return "x";
			// MissionNames is written as its count and then one word per name, so a name holding a
			// comma would split into two words.
			var r = "v" + Comma + o.NameStringID + Comma + o.CompletionReward + Comma + o.MissionNames.Length;
			foreach (string name in o.MissionNames) r += Comma + name;
			return r + Comma + WriteInts(o.MissionRepeats);
		}

		public static QuestSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new QuestSetup { NameStringID = words[i++], CompletionReward = int.Parse(words[i++]) };
			o.MissionNames = new string[int.Parse(words[i++])];
			for (int j = 0; j < o.MissionNames.Length; j++) o.MissionNames[j] = words[i++];
			o.MissionRepeats = ReadInts(words, ref i);
			return o;
		}
	}

	/// <summary>
	/// Percent multipliers of realm timers, each indexed by season.
	/// </summary>
	[System.Serializable]
	public class SeasonModifiersSetup
	{
		public int[] ConstructionTimeModifiers = new int[0];
		public int[] CropGrowthTimeModifiers = new int[0];
		public int[] TreeGrowthTimeModifiers = new int[0];
		public int[] GrassGrowthTimeModifiers = new int[0];
		public int[] QuarryCollectionTimeModifiers = new int[0];
		public int[] TavernProductionTimeModifiers = new int[0];
		public int[] BlacksmithProductionTimeModifiers = new int[0];
		public int[] ButcherCattleModifiers = new int[0];

		/// <summary>
		/// Eight count-prefixed lists in fixed order; Deserialize's initializer reads them back in
		/// the same order.
		/// </summary>
		public static string Serialize(SeasonModifiersSetup o)
		{
			if (o == null) return "x";
			return "v" + Comma + WriteInts(o.ConstructionTimeModifiers) + Comma + WriteInts(o.CropGrowthTimeModifiers) + Comma + WriteInts(o.TreeGrowthTimeModifiers) + Comma + WriteInts(o.GrassGrowthTimeModifiers) + Comma
				+ WriteInts(o.QuarryCollectionTimeModifiers) + Comma + WriteInts(o.TavernProductionTimeModifiers) + Comma + WriteInts(o.BlacksmithProductionTimeModifiers) + Comma + WriteInts(o.ButcherCattleModifiers);
		}

		public static SeasonModifiersSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			return new SeasonModifiersSetup
			{
				ConstructionTimeModifiers = ReadInts(words, ref i), CropGrowthTimeModifiers = ReadInts(words, ref i), TreeGrowthTimeModifiers = ReadInts(words, ref i), GrassGrowthTimeModifiers = ReadInts(words, ref i),
				QuarryCollectionTimeModifiers = ReadInts(words, ref i), TavernProductionTimeModifiers = ReadInts(words, ref i), BlacksmithProductionTimeModifiers = ReadInts(words, ref i), ButcherCattleModifiers = ReadInts(words, ref i)
			};
		}
	}

	/// <summary>
	/// Crafting costs and odds; each Craft is written inline as six words.
	/// </summary>
	[System.Serializable]
	public class CraftingSetup
	{
		[System.Serializable]
		public class Craft
		{
			public CraftingItemType Type;
			public float GoldCostMulitplier;
			public int CraftingMaterialCount;
			public int Quality1;
			public int Quality2;
			public int Quality3;
		}

		[System.Serializable]
		public class Entry
		{
			public int Value;
		}

		/// <summary>
		/// Indexed by CraftingItemType.
		/// </summary>
		public Craft[] Crafts = new Craft[0];
		/// <summary>
		/// Percent of the gold cost, indexed by CraftingManager.CraftingType.
		/// </summary>
		public Entry[] CraftingChanceValues = new Entry[0];
		/// <summary>
		/// Three rising totals of the stage results: below the first fails, then Normal, Good, Perfect.
		/// </summary>
		public Entry[] CraftResultBoundaries = new Entry[0];
		public ResourceType[] StageResources = new ResourceType[0];
		public int Gold;
		public int ProductionTime;
		public int CraftsmanSpeedup;

		public static string Serialize(CraftingSetup o)
		{
			if (o == null) return "x";
			var r = "v" + Comma + o.Crafts.Length + Comma;
			// The float goes through the invariant culture, so it always uses '.' and never a
			// decimal comma that Split would cut into two words.
			foreach (Craft c in o.Crafts)
				r += c.Type + Comma + c.GoldCostMulitplier.ToString(System.Globalization.CultureInfo.InvariantCulture) + Comma + c.CraftingMaterialCount + Comma + c.Quality1 + Comma + c.Quality2 + Comma + c.Quality3 + Comma;
			r += WriteEntries(o.CraftingChanceValues) + Comma + WriteEntries(o.CraftResultBoundaries) + Comma + WriteEnums(o.StageResources) + Comma;
			return r + o.Gold + Comma + o.ProductionTime + Comma + o.CraftsmanSpeedup;
		}

		public static CraftingSetup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new CraftingSetup();
			o.Crafts = new Craft[int.Parse(words[i++])];
			for (int j = 0; j < o.Crafts.Length; j++)
				o.Crafts[j] = new Craft { Type = ReadEnum<CraftingItemType>(words, ref i), GoldCostMulitplier = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture),
					CraftingMaterialCount = int.Parse(words[i++]), Quality1 = int.Parse(words[i++]), Quality2 = int.Parse(words[i++]), Quality3 = int.Parse(words[i++]) };
			o.CraftingChanceValues = ReadEntries(words, ref i);
			o.CraftResultBoundaries = ReadEntries(words, ref i);
			o.StageResources = ReadEnums<ResourceType>(words, ref i);
			o.Gold = int.Parse(words[i++]);
			o.ProductionTime = int.Parse(words[i++]);
			o.CraftsmanSpeedup = int.Parse(words[i++]);
			return o;
		}

		/// <summary>
		/// Writes the entries as a plain int list, e.g. values 10 and 20 write "2,10,20".
		/// </summary>
		private static string WriteEntries(Entry[] a)
		{
			var values = new int[a.Length];
			for (int j = 0; j < a.Length; j++) values[j] = a[j].Value;
			return WriteInts(values);
		}

		/// <summary>
		/// Wraps each int of the list in a new Entry.
		/// </summary>
		private static Entry[] ReadEntries(string[] words, ref int i)
		{
			int[] values = ReadInts(words, ref i);
			var a = new Entry[values.Length];
			for (int j = 0; j < a.Length; j++) a[j] = new Entry { Value = values[j] };
			return a;
		}
	}

	/// <summary>
	/// ContentRewards alone may be null in the text form: it is written as -1 and read back as
	/// null.
	/// </summary>
	[System.Serializable]
	public class HonorLevelReward
	{
		public int RequiredHonor;
		public GatedContentType[] ContentRewards;
	}

	/// <summary>
	/// Written as its GoldAmount only, one word each, at the very end of the text.
	/// </summary>
	[System.Serializable]
	public class ShopPackage
	{
		public int GoldAmount;
	}

	#endregion

	public const int DemolishRefundDefaultAmount = 50;
	/// <summary>
	/// Stat upgrades a unit needs per rank before its next rank upgrade.
	/// </summary>
	public const int StatUpgradesPerRank = 2;

	// --- experience and upgrades
	public int[] ExperiencePoints = new int[(int)ExperienceType.Count];
	public int ExperienceCap;
	/// <summary>
	/// Indexed by the rank being reached, so GetUpgradeRankExperienceCost never reads entry 0.
	/// </summary>
	public int[] RankExperienceCost = new int[0];
	public int[] StatExperienceCost = new int[0];
	public int[] SkillExperienceCost = new int[0];
	/// <summary>
	/// [SkillType, rank]: the column count is the rank count, and its last column is the top rank
	/// CanUnitUpgradeSkill allows.
	/// </summary>
	public int[,] SkillValues = new int[(int)SkillType.Count, 1];
	public int[,] SkillDurations = new int[(int)SkillType.Count, 1];
	// --- units, missions and powers
	public UnitSetup[] Units = new UnitSetup[0];
	/// <summary>
	/// GetMission looks here before SpecialMissions, so a name in both returns this entry.
	/// </summary>
	public MissionSetup[] Missions = new MissionSetup[0];
	public MissionSetup[] SpecialMissions = new MissionSetup[0];
	/// <summary>
	/// GetPowerType reads this array by position, GetPowerSetup by type.
	/// </summary>
	public PowerSetup[] Powers = new PowerSetup[0];
	/// <summary>
	/// Enemy rank minus own rank at which each harder difficulty starts (Normal, Challenging, ...).
	/// </summary>
	public int[] DifficultyRankSteps = new int[0];
	// --- battle rules (percent values)
	public int KillChanceBasePercent;
	/// <summary>
	/// Added once per point of attack over defence, and taken once per point under, in
	/// GetKillChance.
	/// </summary>
	public int KillChancePerStatPercent;
	public int KillChanceMinPercent;
	public int KillChanceMaxPercent;
	public int FrightenedAliveFractionPercent;
	public int FleeChancePercent;
	public int FlamingArrowsBonusPercent;
	public int FieldBlacksmithBonusPercent;
	// --- equipment and consumables, indexed by item / consumable type
	public int[] EquipmentValues = new int[0];
	public int[] EquipmentCosts = new int[0];
	/// <summary>
	/// Indexed by the ConsumableType value, with no fallback past the end.
	/// </summary>
	public int[] ConsumableCosts = new int[0];
	// --- realm
	public MasterDetails[] MasterTypeDetails = new MasterDetails[0];
	public HealSetup HealSettings;
	public QuestSetup[] Quests = new QuestSetup[0];
	public SeasonModifiersSetup SeasonModifiers;
	public CraftingSetup CraftingSettings;
	public HonorLevelReward[] HonorLevelRewards = new HonorLevelReward[0];
	/// <summary>
	/// The one honor reward CalcHonorRewardForRealmQuest gives for any quest.
	/// </summary>
	public int RealmQuestHonorReward;
	/// <summary>
	/// Entry 0 is rank 1; GetSilverReward clamps ranks to the first and last entries.
	/// </summary>
	public int[] SilverRewardsPerRank = new int[0];
	/// <summary>
	/// Indexed by DifficultyType value; 100 keeps the rank's silver unchanged.
	/// </summary>
	public int[] SilverRewardDifficultyPercent = new int[0];
	public int[] PVPSilverRewards = new int[0];
	public int[] HOTDGoldRewards = new int[0];
	/// <summary>
	/// Indexed by AdvisorEffectType value.
	/// </summary>
	public int[] AdvisorEffectPercentages = new int[0];
	public int[] AdvisorDurations = new int[0];
	public int[] GoldAwardedToPlayers = new int[0];
	/// <summary>
	/// Indexed by GoldCostType value; types past the end cost 0.
	/// </summary>
	public int[] GoldCosts = new int[0];
	public ShopPackage[] ShopPackages = new ShopPackage[0];

	#region Serialization

	/// <summary>
	/// The single separator of the text form; nested crest text swaps its commas for ';' to stay
	/// one word.
	/// </summary>
	const string Comma = ",";

	/// <summary>
	/// Every list of setups is written as its count and then each setup, which may itself be "x".
	/// Each piece ends with a comma except the last ShopPackages word, so the text has no trailing
	/// comma.
	/// </summary>
	public static string Serialize(BattleSystemSetup o)
	{
		if (o == null) return "x";
		var r = "v" + Comma + WriteInts(o.ExperiencePoints) + Comma + o.ExperienceCap + Comma + WriteInts(o.RankExperienceCost) + Comma + WriteInts(o.StatExperienceCost) + Comma + WriteInts(o.SkillExperienceCost) + Comma;
		r += WriteInts2D(o.SkillValues) + Comma + WriteInts2D(o.SkillDurations) + Comma;
		// The outer arrays must not be null, since Length is read; their entries may be null and
		// are written as "x".
		r += o.Units.Length + Comma; foreach (UnitSetup u in o.Units) r += UnitSetup.Serialize(u) + Comma;
		r += o.Missions.Length + Comma; foreach (MissionSetup m in o.Missions) r += MissionSetup.Serialize(m) + Comma;
		r += o.SpecialMissions.Length + Comma; foreach (MissionSetup m in o.SpecialMissions) r += MissionSetup.Serialize(m) + Comma;
		r += o.Powers.Length + Comma; foreach (PowerSetup p in o.Powers) r += PowerSetup.Serialize(p) + Comma;
		r += WriteInts(o.DifficultyRankSteps) + Comma;
		r += o.KillChanceBasePercent + Comma + o.KillChancePerStatPercent + Comma + o.KillChanceMinPercent + Comma + o.KillChanceMaxPercent + Comma;
		r += o.FrightenedAliveFractionPercent + Comma + o.FleeChancePercent + Comma + o.FlamingArrowsBonusPercent + Comma + o.FieldBlacksmithBonusPercent + Comma;
		r += WriteInts(o.EquipmentValues) + Comma + WriteInts(o.EquipmentCosts) + Comma + WriteInts(o.ConsumableCosts) + Comma;
		r += o.MasterTypeDetails.Length + Comma; foreach (MasterDetails m in o.MasterTypeDetails) r += MasterDetails.Serialize(m) + Comma;
		r += HealSetup.Serialize(o.HealSettings) + Comma;
		r += o.Quests.Length + Comma; foreach (QuestSetup q in o.Quests) r += QuestSetup.Serialize(q) + Comma;
		r += SeasonModifiersSetup.Serialize(o.SeasonModifiers) + Comma + CraftingSetup.Serialize(o.CraftingSettings) + Comma;
		r += o.HonorLevelRewards.Length + Comma;
		// A null ContentRewards writes -1, which ReadEnums turns back into null.
		foreach (HonorLevelReward h in o.HonorLevelRewards) r += h.RequiredHonor + Comma + (h.ContentRewards == null ? "-1" : WriteEnums(h.ContentRewards)) + Comma;
		r += o.RealmQuestHonorReward + Comma + WriteInts(o.SilverRewardsPerRank) + Comma + WriteInts(o.SilverRewardDifficultyPercent) + Comma + WriteInts(o.PVPSilverRewards) + Comma;
		r += WriteInts(o.HOTDGoldRewards) + Comma + WriteInts(o.AdvisorEffectPercentages) + Comma + WriteInts(o.AdvisorDurations) + Comma + WriteInts(o.GoldAwardedToPlayers) + Comma + WriteInts(o.GoldCosts) + Comma;
		// ShopPackages come last; each amount gets a leading comma, so nothing trails.
		r += o.ShopPackages.Length; foreach (ShopPackage s in o.ShopPackages) r += Comma + s.GoldAmount;
		return r;
	}

	/// <summary>
	/// Splits the whole text on commas and reads from word 0. Words after a complete setup are left
	/// unread, and too few words throw IndexOutOfRangeException.
	/// </summary>
	public static BattleSystemSetup Deserialize(string s)
	{
		var words = s.Trim().Split(',');
		var i = 0;
		return Deserialize(words, ref i);
	}

	/// <summary>
	/// Each read moves i past its words. A malformed word throws from int.Parse, Enum.Parse or
	/// bool.Parse with i partway through, and no setup is returned.
	/// </summary>
	public static BattleSystemSetup Deserialize(string[] words, ref int i)
	{
		if (words[i++] == "x") return null;
		var o = new BattleSystemSetup();
		o.ExperiencePoints = ReadInts(words, ref i);
		o.ExperienceCap = int.Parse(words[i++]);
		o.RankExperienceCost = ReadInts(words, ref i);
		o.StatExperienceCost = ReadInts(words, ref i);
		o.SkillExperienceCost = ReadInts(words, ref i);
		o.SkillValues = ReadInts2D(words, ref i);
		o.SkillDurations = ReadInts2D(words, ref i);
		// Each count word sizes its array before the loop reads that many setups.
		o.Units = new UnitSetup[int.Parse(words[i++])];
		for (int j = 0; j < o.Units.Length; j++) o.Units[j] = UnitSetup.Deserialize(words, ref i);
		o.Missions = new MissionSetup[int.Parse(words[i++])];
		for (int j = 0; j < o.Missions.Length; j++) o.Missions[j] = MissionSetup.Deserialize(words, ref i);
		o.SpecialMissions = new MissionSetup[int.Parse(words[i++])];
		for (int j = 0; j < o.SpecialMissions.Length; j++) o.SpecialMissions[j] = MissionSetup.Deserialize(words, ref i);
		o.Powers = new PowerSetup[int.Parse(words[i++])];
		for (int j = 0; j < o.Powers.Length; j++) o.Powers[j] = PowerSetup.Deserialize(words, ref i);
		o.DifficultyRankSteps = ReadInts(words, ref i);
		o.KillChanceBasePercent = int.Parse(words[i++]);
		o.KillChancePerStatPercent = int.Parse(words[i++]);
		o.KillChanceMinPercent = int.Parse(words[i++]);
		o.KillChanceMaxPercent = int.Parse(words[i++]);
		o.FrightenedAliveFractionPercent = int.Parse(words[i++]);
		o.FleeChancePercent = int.Parse(words[i++]);
		o.FlamingArrowsBonusPercent = int.Parse(words[i++]);
		o.FieldBlacksmithBonusPercent = int.Parse(words[i++]);
		o.EquipmentValues = ReadInts(words, ref i);
		o.EquipmentCosts = ReadInts(words, ref i);
		o.ConsumableCosts = ReadInts(words, ref i);
		o.MasterTypeDetails = new MasterDetails[int.Parse(words[i++])];
		for (int j = 0; j < o.MasterTypeDetails.Length; j++) o.MasterTypeDetails[j] = MasterDetails.Deserialize(words, ref i);
		o.HealSettings = HealSetup.Deserialize(words, ref i);
		o.Quests = new QuestSetup[int.Parse(words[i++])];
		for (int j = 0; j < o.Quests.Length; j++) o.Quests[j] = QuestSetup.Deserialize(words, ref i);
		o.SeasonModifiers = SeasonModifiersSetup.Deserialize(words, ref i);
		o.CraftingSettings = CraftingSetup.Deserialize(words, ref i);
		o.HonorLevelRewards = new HonorLevelReward[int.Parse(words[i++])];
		for (int j = 0; j < o.HonorLevelRewards.Length; j++)
			o.HonorLevelRewards[j] = new HonorLevelReward { RequiredHonor = int.Parse(words[i++]), ContentRewards = ReadEnums<GatedContentType>(words, ref i) };
		o.RealmQuestHonorReward = int.Parse(words[i++]);
		o.SilverRewardsPerRank = ReadInts(words, ref i);
		o.SilverRewardDifficultyPercent = ReadInts(words, ref i);
		o.PVPSilverRewards = ReadInts(words, ref i);
		o.HOTDGoldRewards = ReadInts(words, ref i);
		o.AdvisorEffectPercentages = ReadInts(words, ref i);
		o.AdvisorDurations = ReadInts(words, ref i);
		o.GoldAwardedToPlayers = ReadInts(words, ref i);
		o.GoldCosts = ReadInts(words, ref i);
		o.ShopPackages = new ShopPackage[int.Parse(words[i++])];
		for (int j = 0; j < o.ShopPackages.Length; j++) o.ShopPackages[j] = new ShopPackage { GoldAmount = int.Parse(words[i++]) };
		return o;
	}

	/// <summary>
	/// Writes the count and then the values, e.g. [3, 7] gives "2,3,7"; null gives "-1".
	/// </summary>
	private static string WriteInts(int[] a)
	{
		if (a == null) return "-1";
		var r = a.Length.ToString();
		foreach (int v in a) r += Comma + v;
		return r;
	}

	/// <summary>
	/// Any negative count, not only -1, reads as null; a count of 0 gives an empty array.
	/// </summary>
	private static int[] ReadInts(string[] words, ref int i)
	{
		int n = int.Parse(words[i++]);
		if (n < 0) return null;
		var a = new int[n];
		for (int j = 0; j < n; j++) a[j] = int.Parse(words[i++]);
		return a;
	}

	/// <summary>
	/// Writes both lengths and then all values. foreach walks a 2D array with the last index
	/// fastest, e.g. {{1,2},{3,4}} gives "2,2,1,2,3,4". There is no null form, so a must not be
	/// null.
	/// </summary>
	private static string WriteInts2D(int[,] a)
	{
		var r = a.GetLength(0) + Comma + a.GetLength(1);
		foreach (int v in a) r += Comma + v;
		return r;
	}

	private static int[,] ReadInts2D(string[] words, ref int i)
	{
		// Arguments are evaluated left to right, so the first word is the row count and the second
		// the column count.
		var a = new int[int.Parse(words[i++]), int.Parse(words[i++])];
		// Fills with y inner, the order foreach wrote, so the example reads back as {{1,2},{3,4}}.
		for (int x = 0; x < a.GetLength(0); x++)
			for (int y = 0; y < a.GetLength(1); y++)
				a[x, y] = int.Parse(words[i++]);
		return a;
	}

	/// <summary>
	/// Values go out as their names via ToString; a number with no name is written as digits, which
	/// Enum.Parse also accepts.
	/// </summary>
	private static string WriteEnums<T>(T[] a)
	{
		var r = a.Length.ToString();
		foreach (T v in a) r += Comma + v;
		return r;
	}

	/// <summary>
	/// A negative count reads as null, matching the -1 written for a null ContentRewards.
	/// </summary>
	private static T[] ReadEnums<T>(string[] words, ref int i) where T : struct
	{
		int n = int.Parse(words[i++]);
		if (n < 0) return null;
		var a = new T[n];
		for (int j = 0; j < n; j++) a[j] = ReadEnum<T>(words, ref i);
		return a;
	}

	private static T ReadEnum<T>(string[] words, ref int i) where T : struct
	{
		// Enum.Parse here is case sensitive and throws on a name the enum lacks, so renaming an
		// enum value makes older text unreadable.
		return (T)Enum.Parse(typeof(T), words[i++]);
	}

	#endregion

	#region Missions and rewards

	/// <summary>
	/// Looks in Missions, then SpecialMissions; null when no mission has the name.
	/// </summary>
	public MissionSetup GetMission(string missionName)
	{
		foreach (MissionSetup mission in Missions)
			if (mission.Name == missionName) return mission;
		foreach (MissionSetup mission in SpecialMissions)
			if (mission.Name == missionName) return mission;
		return null;
	}

	/// <summary>
	/// Each entry of DifficultyRankSteps that the rank difference reaches makes the battle one
	/// difficulty harder, starting from Easy.
	/// </summary>
	public DifficultyType GetMissionDifficulty(int yourArmyRank, int enemyArmyRank)
	{
		// E.g. steps [2, 5], own rank 3, enemy rank 8: the difference 5 reaches both steps, so
		// difficulty is 2. A difference of 4 stops at the second step, giving 1.
		int difference = enemyArmyRank - yourArmyRank;
		int difficulty = 0;
		// The loop stops at the first step not reached, so the steps are meant to rise.
		while (difficulty < DifficultyRankSteps.Length && difference >= DifficultyRankSteps[difficulty])
			difficulty++;
		// The clamp keeps a longer step table from naming a value past the last difficulty.
		return (DifficultyType)Math.Min(difficulty, (int)DifficultyType.Count - 1);
	}

	/// <summary>
	/// The silver of the army's rank (ranks start at 1; past the table the last entry), scaled by
	/// the difficulty's percent.
	/// </summary>
	public int GetSilverReward(int armyRank, DifficultyType difficulty)
	{
		// An empty table pays nothing rather than indexing.
		if (SilverRewardsPerRank.Length == 0) return 0;
		// E.g. table [10, 20, 30]: rank 5 reads index min(4, 2) = 2, so 30; rank 0 clamps to index
		// 0.
		int perRank = SilverRewardsPerRank[Math.Max(0, Math.Min(armyRank - 1, SilverRewardsPerRank.Length - 1))];
		// Integer division rounds down, e.g. 30 * 150 / 100 = 45 but 25 * 150 / 100 = 37.
		return perRank * SilverRewardDifficultyPercent[(int)difficulty] / 100;
	}

	public int CalcHonorRewardForRealmQuest(string questName)
	{
		// questName is not read, so every quest pays the same.
		return RealmQuestHonorReward;
	}

	/// <summary>
	/// First blood doubles experience in the first won battle of the day: not in friendly duels,
	/// nor in Easy battles.
	/// </summary>
	public static bool CanApplyFirstBloodToBattle(BattleType battleType, DifficultyType difficulty, bool friendly)
	{
		// PVP qualifies at any difficulty: an Easy PVP battle gets first blood, an Easy non-PVP
		// battle does not.
		return !friendly && (battleType == BattleType.PVP || difficulty != DifficultyType.Easy);
	}

	/// <summary>
	/// The percent chance that a blow (or shot, or charge) with the attack value kills a soldier
	/// with the defence value: the base, moved by each point of difference, kept within min and max.
	/// </summary>
	public int GetKillChance(int attack, int defence)
	{
		// E.g. base 50, 5 per point, min 5, max 95: attack 12 against defence 4 gives 50 + 8 * 5 =
		// 90. Attack 20 gives 130, which is cut to 95.
		return Math.Max(KillChanceMinPercent, Math.Min(KillChanceMaxPercent, KillChanceBasePercent + (attack - defence) * KillChancePerStatPercent));
	}

	public int GetAdvisorEffectPercent(AdvisorEffectType effectType)
	{
		// An effect past the table throws IndexOutOfRangeException.
		return AdvisorEffectPercentages[(int)effectType];
	}

	public int GetGoldCost(GoldCostType costType)
	{
		// Types past the end of GoldCosts cost 0 instead of throwing.
		return (int)costType < GoldCosts.Length ? GoldCosts[(int)costType] : 0;
	}

	public int GetConsumableCost(ConsumableType consumableType)
	{
		return ConsumableCosts[(int)consumableType];
	}

	public PowerType GetPowerType(int index)
	{
		// Reads by position in Powers, not by type.
		return Powers[index].Type;
	}

	public PowerSetup GetPowerSetup(PowerType powerType)
	{
		// The first setup of the type is returned.
		foreach (PowerSetup power in Powers)
			if (power.Type == powerType) return power;
		return null;
	}

	public MasterDetails GetMasterDetailsByType(MasterType masterType)
	{
		foreach (MasterDetails details in MasterTypeDetails)
			if (details.MasterType == masterType) return details;
		return null;
	}

	public MasterDetails GetMasterDetailsByEffect(MasterEffectType effectType)
	{
		// When several masters share an effect, the first in MasterTypeDetails is returned.
		foreach (MasterDetails details in MasterTypeDetails)
			if (details.EffectType == effectType) return details;
		return null;
	}

	#endregion

	#region Units

	/// <summary>
	/// The setup of the type at the tier; null when there is none.
	/// </summary>
	public UnitSetup GetUnitSetup(UnitType unitType, int tier = 0)
	{
		// Returns the first entry matching both type and tier.
		foreach (UnitSetup setup in Units)
			if (setup.Type == unitType && setup.Tier == tier) return setup;
		return null;
	}

	public void GetUnitSoldierCount(UnitType unitType, int rankIndex, out int soldiersPerFigurine, out int figurineCount)
	{
		// Reads the tier 0 setup whatever tier the unit has.
		UnitSetup setup = GetUnitSetup(unitType);
		figurineCount = setup.FigurineCount;
		// Ranks past the list read its last entry, e.g. three entries and rankIndex 5 read entry
		// 2.
		soldiersPerFigurine = setup.SoldiersPerFigurine[Math.Min(rankIndex, setup.SoldiersPerFigurine.Length - 1)];
	}

	public int GetUpgradeLimit(UnitType unitType, int tier, int index)
	{
		return GetUnitSetup(unitType, tier).UpgradeLimits[index];
	}

	public int GetStatLimit(UnitType unitType, int tier, int rankIndex, StatType statType)
	{
		int[,] limits = GetUnitSetup(unitType, tier).StatLimits;
		// Ranks past the table read its last row.
		return limits[Math.Min(rankIndex, limits.GetLength(0) - 1), (int)statType];
	}

	/// <summary>
	/// The base value of the unit's own type and tier plus the buff total the unit carries.
	/// </summary>
	public int GetFinalAttackValue(MilitaryConfig.Unit unit) { return GetUnitSetup(unit.Type, unit.TierIndex).Attack + unit.AttackBuffTotal; }
	public int GetFinalDefenceValue(MilitaryConfig.Unit unit) { return GetUnitSetup(unit.Type, unit.TierIndex).Defence + unit.DefenceBuffTotal; }
	public int GetFinalChargeValue(MilitaryConfig.Unit unit) { return GetUnitSetup(unit.Type, unit.TierIndex).Charge + unit.ChargeBuffTotal; }
	public int GetFinalRangeAttackValue(MilitaryConfig.Unit unit) { return GetUnitSetup(unit.Type, unit.TierIndex).RangeAttack + unit.RangeAttackBuffTotal; }

	/// <summary>
	/// The experience the next rank costs: RankExperienceCost[rank + 1], or -1 at the top rank.
	/// </summary>
	public int GetUpgradeRankExperienceCost(int rankIndex)
	{
		// E.g. a table of length 4: rankIndex 2 costs entry 3, and rankIndex 3 returns -1.
		return rankIndex + 1 < RankExperienceCost.Length ? RankExperienceCost[rankIndex + 1] : -1;
	}

	/// <summary>
	/// The cost grows with the upgrades the stat already has; past the table the last cost holds.
	/// </summary>
	public int GetUpgradeStatExperienceCost(MilitaryConfig.Unit unit, StatType statType)
	{
		// E.g. costs [100, 200, 400]: the third upgrade of a stat with two costs 400, and so does
		// any later one.
		return StatExperienceCost[Math.Min(GetStatUpgrades(unit, statType), StatExperienceCost.Length - 1)];
	}

	public int GetUpgradeSkillExperienceCost(MilitaryConfig.Unit unit)
	{
		// The ranks of skill slots 0 to 2 are summed, so the cost follows every rank spent, not
		// just the chosen skill's.
		int ranks = unit.GetSkillRank(0) + unit.GetSkillRank(1) + unit.GetSkillRank(2);
		return SkillExperienceCost[Math.Min(ranks, SkillExperienceCost.Length - 1)];
	}

	public CanUpgradeMessageType CanUnitUpgradeStat(MilitaryConfig.Unit unit, StatType statType)
	{
		UnitSetup setup = GetUnitSetup(unit.Type, unit.TierIndex);
		int upgrades = GetStatUpgrades(unit, statType);
		// The last row of StatLimits is the top rank, so reaching its limit means no rank allows
		// more. It is checked first so the answer is MaxedOut rather than NeedToUpgradeRank.
		if (upgrades >= setup.StatLimits[setup.StatLimits.GetLength(0) - 1, (int)statType]) return CanUpgradeMessageType.MaxedOut;
		if (upgrades >= GetStatLimit(unit.Type, unit.TierIndex, unit.RankIndex, statType)) return CanUpgradeMessageType.NeedToUpgradeRank;
		// Experience is checked last, so a unit blocked by a limit is told about the limit, not
		// the cost.
		if (unit.Experience < GetUpgradeStatExperienceCost(unit, statType)) return CanUpgradeMessageType.InsufficientExperience;
		return CanUpgradeMessageType.Possible;
	}

	/// <summary>
	/// Only one of a unit's skills can be ranked up: once points are in one, the others are
	/// locked.
	/// </summary>
	public CanUpgradeMessageType CanUnitUpgradeSkill(MilitaryConfig.Unit unit, int skillIndex)
	{
		UnitSetup setup = GetUnitSetup(unit.Type, unit.TierIndex);
		// A slot index past the setup's skills cannot be ranked.
		if (skillIndex >= setup.Skills.Length) return CanUpgradeMessageType.CantUpgrade;
		for (int i = 0; i < setup.Skills.Length; i++)
			if (i != skillIndex && unit.GetSkillRank(i) > 0) return CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill;
		// E.g. SkillValues with 5 columns: base rank 1 plus 3 upgrades reaches 4, the last column,
		// so the skill is maxed out.
		if (setup.Skills[skillIndex].BaseRank + unit.GetSkillRank(skillIndex) >= SkillValues.GetLength(1) - 1) return CanUpgradeMessageType.MaxedOut;
		if (unit.Experience < GetUpgradeSkillExperienceCost(unit)) return CanUpgradeMessageType.InsufficientExperience;
		return CanUpgradeMessageType.Possible;
	}

	/// <summary>
	/// Stat upgrades still missing before the unit may rank up: StatUpgradesPerRank for each rank
	/// up to the next.
	/// </summary>
	public static int MinimumStatBeforeUpgradingRank(MilitaryConfig.Unit unit)
	{
		int total = unit.AttackBuffUpgrade + unit.DefenceBuffUpgrade + unit.RangeAttackBuffUpgrade + unit.ChargeBuffUpgrade;
		// E.g. rank index 1 with 3 upgrades in total: (1 + 1) * 2 - 3 = 1 upgrade still missing; a
		// surplus gives 0.
		return Math.Max(0, (unit.RankIndex + 1) * StatUpgradesPerRank - total);
	}

	public int GetSkillIndex(UnitType unitType, int tier, SkillType skillType)
	{
		UnitSetup.SkillSetup[] skills = GetUnitSetup(unitType, tier).Skills;
		for (int i = 0; i < skills.Length; i++)
			if (skills[i].Type == skillType) return i;
		// -1 when the setup has no such skill; GetSkillRank turns -1 into rank 0.
		return -1;
	}

	public int GetSkillRank(UnitType unitType, int tier, int skillIndex)
	{
		// Gives the setup's base rank, not the rank the unit has upgraded to.
		return skillIndex < 0 ? 0 : GetUnitSetup(unitType, tier).Skills[skillIndex].BaseRank;
	}

	/// <summary>
	/// Ranks past the table read its last column.
	/// </summary>
	public int GetSkillValue(SkillType skillType, int rank)
	{
		// E.g. with 4 rank columns, rank 6 reads column 3.
		return SkillValues[(int)skillType, Math.Min(rank, SkillValues.GetLength(1) - 1)];
	}

	public int GetSkillDuration(SkillType skillType, int rank)
	{
		return SkillDurations[(int)skillType, Math.Min(rank, SkillDurations.GetLength(1) - 1)];
	}

	private static int GetStatUpgrades(MilitaryConfig.Unit unit, StatType statType)
	{
		switch (statType)
		{
		case StatType.Attack: return unit.AttackBuffUpgrade;
		case StatType.Defence: return unit.DefenceBuffUpgrade;
		case StatType.RangeAttack: return unit.RangeAttackBuffUpgrade;
		case StatType.Charge: return unit.ChargeBuffUpgrade;
		}
		// Stats other than the four give 0 upgrades.
		return 0;
	}

	#endregion

	#region Equipment

	/// <summary>
	/// The order is the medal tab's row order and the index IsMedalInUse passes on.
	/// </summary>
	private static readonly EquipmentItemType[] ms_medals = { EquipmentItemType.StDavidMedal, EquipmentItemType.StGeorgeMedal, EquipmentItemType.StAndrewMedal, EquipmentItemType.StEustaceMedal };

	public EquipmentType[] GetEquipmentTabs(UnitType unitType)
	{
		return GetUnitSetup(unitType).EquipmentTabs;
	}

	/// <summary>
	/// The item in the row of a unit type's tab: gear rows 0-2 are tiers 1-3 (a row past them is
	/// None), the medal tab's rows are its medals.
	/// </summary>
	public EquipmentItemType GetEquipmentItemType(UnitType unitType, int tab, int row)
	{
		// tab must be below the length of the unit type's EquipmentTabs.
		EquipmentType equipmentType = GetEquipmentTabs(unitType)[tab];
		if (equipmentType == EquipmentType.Medal) return GetEquipmentItemType(equipmentType, row);
		// Row 0 of an armour tab gives T0SuperiorArmour + 1, so a tier 0 gear item never shows on
		// a tab.
		return row < 3 ? GetEquipmentItemType(equipmentType, row + 1) : EquipmentItemType.None;
	}

	/// <summary>
	/// Gear items come in blocks of four tiers (armour, shield, weapon, range weapon), then the
	/// medals.
	/// </summary>
	public static EquipmentItemType GetEquipmentItemType(EquipmentType equipmentType, int tier)
	{
		switch (equipmentType)
		{
		// Adding the tier to the kind's T0 value relies on that kind's four tiers sitting next to
		// each other in EquipmentItemType.
		case EquipmentType.Armour: return EquipmentItemType.T0SuperiorArmour + tier;
		case EquipmentType.Shield: return EquipmentItemType.T0SuperiorShield + tier;
		case EquipmentType.Weapon: return EquipmentItemType.T0SuperiorWeapon + tier;
		case EquipmentType.RangeWeapon: return EquipmentItemType.T0SuperiorRangeWeapon + tier;
		// Here tier is the medal row; a row past the four medals throws.
		case EquipmentType.Medal: return ms_medals[tier];
		}
		return EquipmentItemType.None;
	}

	public static EquipmentType GetEquipmentTypeFromItem(EquipmentItemType itemType)
	{
		// Checks run from the highest block down, so each needs only the block's first value; this
		// needs the enum order armour, shield, weapon, range weapon, medals.
		if (itemType == EquipmentItemType.None) return EquipmentType.None;
		if (itemType >= EquipmentItemType.StDavidMedal) return EquipmentType.Medal;
		if (itemType >= EquipmentItemType.T0SuperiorRangeWeapon) return EquipmentType.RangeWeapon;
		if (itemType >= EquipmentItemType.T0SuperiorWeapon) return EquipmentType.Weapon;
		if (itemType >= EquipmentItemType.T0SuperiorShield) return EquipmentType.Shield;
		return EquipmentType.Armour;
	}

	/// <summary>
	/// A is better when it is gear of the same kind at a higher tier, or when B is nothing.
	/// </summary>
	public static bool IsEquipmentABetterThanB(EquipmentItemType a, EquipmentItemType b)
	{
		if (a == EquipmentItemType.None) return false;
		if (b == EquipmentItemType.None) return true;
		// The kinds must match before tiers compare, e.g. a tier 3 shield is not better than a
		// tier 1 weapon.
		return GetEquipmentTypeFromItem(a) == GetEquipmentTypeFromItem(b) && a > b;
	}

	/// <summary>
	/// A medal is paid for once the unit holds it, and in use while its equipped flag is on.
	/// </summary>
	public static bool IsMedalPaidFor(MilitaryConfig.Unit unit, EquipmentItemType medal)
	{
		return unit.HasEquipmentItem(medal);
	}

	public static bool IsMedalInUse(MilitaryConfig.Unit unit, EquipmentItemType medal)
	{
		// The medal's place in ms_medals is the index passed on; an item that is no medal passes
		// -1.
		return unit.IsMedalEquipped(Array.IndexOf(ms_medals, medal));
	}

	public int GetEquipmentValue(EquipmentItemType itemType)
	{
		return EquipmentValues[(int)itemType];
	}

	public int GetEquipmentCost(EquipmentItemType itemType)
	{
		return EquipmentCosts[(int)itemType];
	}

	public int GetEquipmentAttackBuff(MilitaryConfig.Unit unit) { return GetEquipmentBuff(unit, EquipmentType.Weapon, EquipmentType.Weapon); }
	/// <summary>
	/// Defence counts shields and armour alike.
	/// </summary>
	public int GetEquipmentDefenceBuff(MilitaryConfig.Unit unit) { return GetEquipmentBuff(unit, EquipmentType.Shield, EquipmentType.Armour); }
	public int GetEquipmentRangeAttackBuff(MilitaryConfig.Unit unit) { return GetEquipmentBuff(unit, EquipmentType.RangeWeapon, EquipmentType.RangeWeapon); }

	/// <summary>
	/// Sums the values of the items in the unit's six slots that are of either kind.
	/// </summary>
	private int GetEquipmentBuff(MilitaryConfig.Unit unit, EquipmentType kindA, EquipmentType kindB)
	{
		int buff = 0;
		// Reads slots 0 to 5; an empty slot is None, which matches no kind passed here and adds
		// nothing.
		for (int tab = 0; tab < 6; tab++)
		{
			EquipmentItemType item = unit.GetEquipmentItemTypeForSlot(tab);
			EquipmentType kind = GetEquipmentTypeFromItem(item);
			if (kind == kindA || kind == kindB) buff += GetEquipmentValue(item);
		}
		return buff;
	}

	#endregion
}
