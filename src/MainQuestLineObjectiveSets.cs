/*
 * Defines the game's main quest line as a fixed table of quest objective sets, built once by a
 * static field initializer and then only read. Every entry comes from one
 * QuestObjectivesSet.Create call that takes an id string, the Unordered flow type, an array
 * holding exactly one QuestObjective, and an IconType. The objective inside each set is created
 * with the same id string as the set around it. The first group, Kings_Path1 through Kings_Path5,
 * adds a reward array with a single Gold reward of 20 to every entry. The second group,
 * Realm_Level2 through Realm_Level59, passes no reward argument, and the Create overload for those
 * calls takes the icon directly.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// A static class has no instances, so the table can only be reached as
/// MainQuestLineObjectiveSets.ObjectivesSets. It is built the first time the type is used, because
/// the runtime runs static field initializers at that point. The class holds no other state and no
/// methods that change the table.
/// </summary>
public static class MainQuestLineObjectiveSets
{

    /// <summary>
    /// The array order is the listing order: all Kings path entries by path and quest number, then
    /// the Realm entries by level. Levels 2 to 24 have three quests each, levels 25 to 59 have two
    /// each, and level 38 has one. Because the field is readonly, the array reference cannot be
    /// reassigned, but its elements can still be replaced. After the objective type, the arguments
    /// vary: a bare count, a DifficultyType with a count, a GridCellType with or without a count, a
    /// resource amount with a ResourceType and an optional GridCellType, or a count followed by one
    /// or two BattleTypes (Realm_Level45_Quest1 passes 3 with both Raiders and Invaders). The
    /// Create overload chosen by those argument types decides what each value means. To keep a new
    /// entry consistent, give the set and its objective the same id string.
    /// </summary>
    public static readonly QuestObjectivesSet[] ObjectivesSets = new QuestObjectivesSet[]{

    // Kings Path

    QuestObjectivesSet.Create("Kings_Path1_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path1_Quest1", (QuestObjectiveType.HaveOpenedRegion), 1) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.EnemyTower)),
    QuestObjectivesSet.Create("Kings_Path1_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path1_Quest2", (QuestObjectiveType.HaveReachedLevel), 5) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Honour)),

    QuestObjectivesSet.Create("Kings_Path2_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path2_Quest1", (QuestObjectiveType.HaveOpenedRegion), 2) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.EnemyTower)),
    QuestObjectivesSet.Create("Kings_Path2_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path2_Quest2", (QuestObjectiveType.HaveReachedLevel), 20) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Honour)),
    QuestObjectivesSet.Create("Kings_Path2_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path2_Quest3", (QuestObjectiveType.HaveCompletedBattleQuests), 3) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Kings_Path3_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path3_Quest1", (QuestObjectiveType.HaveOpenedRegion), 3) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.EnemyTower)),
    QuestObjectivesSet.Create("Kings_Path3_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path3_Quest2", (QuestObjectiveType.HaveCompletedBattleQuests), 6) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Kings_Path3_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path3_Quest3", (QuestObjectiveType.HaveReachedLevel), 40) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Honour)),

    QuestObjectivesSet.Create("Kings_Path4_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path4_Quest1", (QuestObjectiveType.HaveOpenedRegion), 5) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.EnemyTower)),
    QuestObjectivesSet.Create("Kings_Path4_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path4_Quest2", (QuestObjectiveType.HaveCompletedBattleQuests), 7) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Kings_Path4_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path4_Quest3", (QuestObjectiveType.HaveReachedLevel), 60) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Honour)),

    QuestObjectivesSet.Create("Kings_Path5_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path5_Quest1", (QuestObjectiveType.HaveCompletedAllMasterDemands)) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Masters)),
    QuestObjectivesSet.Create("Kings_Path5_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Kings_Path5_Quest2", (QuestObjectiveType.HaveReachedPVPRank), 1) }, new KingdomsRealm.QuestReward[] { new KingdomsRealm.QuestReward(KingdomsRealm.QuestRewardType.Gold, 20) }, (IconType.Battle)),

    // Realm Levels

    QuestObjectivesSet.Create("Realm_Level2_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level2_Quest1", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Normal, 1) }, (IconType.NormalBattle)),
    QuestObjectivesSet.Create("Realm_Level2_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level2_Quest2", (QuestObjectiveType.HarvestCrops), 1) }, (IconType.Harvesting)),
    QuestObjectivesSet.Create("Realm_Level2_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level2_Quest3", (QuestObjectiveType.HaveActiveBuildings), GridCellType.Blacksmith, 3) }, (IconType.Smithing)),

    QuestObjectivesSet.Create("Realm_Level3_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level3_Quest1", (QuestObjectiveType.RecruitUnitFrom), GridCellType.ArcheryRange) }, (IconType.ArcheryRange)),
    QuestObjectivesSet.Create("Realm_Level3_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level3_Quest2", (QuestObjectiveType.FellTrees), 1) }, (IconType.Felling)),
    QuestObjectivesSet.Create("Realm_Level3_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level3_Quest3", (QuestObjectiveType.HaveBuildings), GridCellType.Church, 3) }, (IconType.Church)),

    QuestObjectivesSet.Create("Realm_Level4_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level4_Quest1", (QuestObjectiveType.HaveBuildings), GridCellType.Slums, 3) }, (IconType.Slums)),
    QuestObjectivesSet.Create("Realm_Level4_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level4_Quest2", (QuestObjectiveType.CollectResources), 60, (ResourceType.Stone), GridCellType.StoneDeposit) }, (IconType.Mining)),
    QuestObjectivesSet.Create("Realm_Level4_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level4_Quest3", (QuestObjectiveType.RecruitWorkers), 1) }, (IconType.WorkerSlashSkilled)),

    QuestObjectivesSet.Create("Realm_Level5_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level5_Quest1", (QuestObjectiveType.RecruitUnitFrom), GridCellType.Stables) }, (IconType.Stables)),
    QuestObjectivesSet.Create("Realm_Level5_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level5_Quest2", (QuestObjectiveType.BuyBattleConsumable), 1) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level5_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level5_Quest3", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Normal, 3) }, (IconType.NormalBattle)),

    QuestObjectivesSet.Create("Realm_Level6_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level6_Quest1", (QuestObjectiveType.HaveOpenedRegion), 1) }, (IconType.RegionGrasswell)),
    QuestObjectivesSet.Create("Realm_Level6_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level6_Quest2", (QuestObjectiveType.HaveUnitsInArmy), 6) }, (IconType.Soldier)),
    QuestObjectivesSet.Create("Realm_Level6_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level6_Quest3", (QuestObjectiveType.ChooseUnitSkill)) }, (IconType.Soldier)),

    QuestObjectivesSet.Create("Realm_Level7_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level7_Quest1", (QuestObjectiveType.HaveBuildings), GridCellType.Base, 2) }, (IconType.Base)),
    QuestObjectivesSet.Create("Realm_Level7_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level7_Quest2", (QuestObjectiveType.HaveConnectedTowns), 2) }, (IconType.Path)),
    QuestObjectivesSet.Create("Realm_Level7_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level7_Quest3", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Farm, 1) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level8_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level8_Quest1", (QuestObjectiveType.WinBattleQuest)) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level8_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level8_Quest2", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.WoodCutter, 1) }, (IconType.Upgrade)),
    QuestObjectivesSet.Create("Realm_Level8_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level8_Quest3", (QuestObjectiveType.CollectResources), 200, (ResourceType.Food), GridCellType.NaturalFood) }, (IconType.NaturalFood)),

    QuestObjectivesSet.Create("Realm_Level9_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level9_Quest1", (QuestObjectiveType.HaveBuildings), GridCellType.Mansions, 3) }, (IconType.Mansions)),
    QuestObjectivesSet.Create("Realm_Level9_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level9_Quest2", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Challenging, 1) }, (IconType.ChallengingBattle)),
    QuestObjectivesSet.Create("Realm_Level9_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level9_Quest3", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Quarry, 1) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level10_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level10_Quest1", (QuestObjectiveType.HaveActiveBuildings), GridCellType.Tavern, 2) }, (IconType.Tavern)),
    QuestObjectivesSet.Create("Realm_Level10_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level10_Quest2", (QuestObjectiveType.FindDeposits), GridCellType.StoneDeposit, 1) }, (IconType.StoneDeposit)),
    QuestObjectivesSet.Create("Realm_Level10_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level10_Quest3", (QuestObjectiveType.HaveWalls), 15) }, (IconType.WallBuild)),

    QuestObjectivesSet.Create("Realm_Level11_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level11_Quest1", (QuestObjectiveType.FillDam)) }, (IconType.Dam)),
    QuestObjectivesSet.Create("Realm_Level11_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level11_Quest2", (QuestObjectiveType.TrainWorkers)) }, (IconType.TrainWorker)),
    QuestObjectivesSet.Create("Realm_Level11_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level11_Quest3", (QuestObjectiveType.CollectResources), 200, (ResourceType.Wood), GridCellType.NaturalWood) }, (IconType.NaturalWood)),

    QuestObjectivesSet.Create("Realm_Level12_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level12_Quest1", (QuestObjectiveType.RecruitUnitFrom), GridCellType.Workshop) }, (IconType.Workshop)),
    QuestObjectivesSet.Create("Realm_Level12_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level12_Quest2", (QuestObjectiveType.SlayUnits), 25) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level12_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level12_Quest3", (QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType), DifficultyType.Normal, 5, BattleType.Mission) }, (IconType.NormalBattle)),

    QuestObjectivesSet.Create("Realm_Level13_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level13_Quest1", (QuestObjectiveType.DiscoverTomb)) }, (IconType.Tomb)),
    QuestObjectivesSet.Create("Realm_Level13_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level13_Quest2", (QuestObjectiveType.FindDeposits), GridCellType.CoalDeposit, 1) }, (IconType.CoalDeposit)),
    QuestObjectivesSet.Create("Realm_Level13_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level13_Quest3", (QuestObjectiveType.TrackHuntingPrey)) }, (IconType.Tracking)),

    QuestObjectivesSet.Create("Realm_Level14_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level14_Quest1", (QuestObjectiveType.RecruitUnitFrom), GridCellType.KnightsQuarters) }, (IconType.KnightsQuarters)),
    QuestObjectivesSet.Create("Realm_Level14_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level14_Quest2", (QuestObjectiveType.HarvestCrops), 15) }, (IconType.Harvesting)),
    QuestObjectivesSet.Create("Realm_Level14_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level14_Quest3", (QuestObjectiveType.ObtainBattleRewards), ResourceType.Silver, 250) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Realm_Level15_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level15_Quest1", (QuestObjectiveType.PlayDuel)) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level15_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level15_Quest2", (QuestObjectiveType.FindDeposits), GridCellType.SilverDeposit, 1) }, (IconType.SilverDeposit)),
    QuestObjectivesSet.Create("Realm_Level15_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level15_Quest3", (QuestObjectiveType.CollectResources), 200, (ResourceType.Stone), GridCellType.NaturalStone) }, (IconType.NaturalStone)),

    QuestObjectivesSet.Create("Realm_Level16_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level16_Quest1", (QuestObjectiveType.Construct), GridCellType.Harbour) }, (IconType.Harbour)),
    QuestObjectivesSet.Create("Realm_Level16_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level16_Quest2", (QuestObjectiveType.CollectResources), 100, (ResourceType.Food), GridCellType.Fish) }, (IconType.Fishing)),
    QuestObjectivesSet.Create("Realm_Level16_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level16_Quest3", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Challenging, 5) }, (IconType.ChallengingBattle)),

    QuestObjectivesSet.Create("Realm_Level17_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level17_Quest1", (QuestObjectiveType.HaveOpenedRegion), 2) }, (IconType.RegionWedgeford)),
    QuestObjectivesSet.Create("Realm_Level17_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level17_Quest2", (QuestObjectiveType.FellTrees), 15) }, (IconType.Felling)),
    QuestObjectivesSet.Create("Realm_Level17_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level17_Quest3", (QuestObjectiveType.WinNumberOfBattles), 1, BattleType.Invaders) }, (IconType.Invader)),

    QuestObjectivesSet.Create("Realm_Level18_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level18_Quest1", (QuestObjectiveType.PerformExchange), 1) }, (IconType.Exchange)),
    QuestObjectivesSet.Create("Realm_Level18_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level18_Quest2", (QuestObjectiveType.WinBattlesWithoutOrders), 1) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level18_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level18_Quest3", (QuestObjectiveType.WinNumberOfBattles), 1, BattleType.Raiders) }, (IconType.Raider)),

    QuestObjectivesSet.Create("Realm_Level19_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level19_Quest1", (QuestObjectiveType.Construct), GridCellType.CattleFarm) }, (IconType.Cattle)),
    QuestObjectivesSet.Create("Realm_Level19_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level19_Quest2", (QuestObjectiveType.HaveFullHerds), KingdomsRealm.MobileType.Cattle, 3) }, (IconType.CattleMax)),
    QuestObjectivesSet.Create("Realm_Level19_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level19_Quest3", (QuestObjectiveType.SkinCattle), 3) }, (IconType.Skinning)),

    QuestObjectivesSet.Create("Realm_Level20_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level20_Quest1", (QuestObjectiveType.Construct), GridCellType.SheepFarm) }, (IconType.Sheep)),
    QuestObjectivesSet.Create("Realm_Level20_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level20_Quest2", (QuestObjectiveType.HaveFullHerds), KingdomsRealm.MobileType.Sheep, 3) }, (IconType.SheepMax)),
    QuestObjectivesSet.Create("Realm_Level20_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level20_Quest3", (QuestObjectiveType.ShearSheep), 3) }, (IconType.Shearing)),

    QuestObjectivesSet.Create("Realm_Level21_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level21_Quest1", (QuestObjectiveType.CraftItems), 1) }, (IconType.CraftedItem)),
    QuestObjectivesSet.Create("Realm_Level21_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level21_Quest2", (QuestObjectiveType.HaveWalls), 30) }, (IconType.WallBuild)),
    QuestObjectivesSet.Create("Realm_Level21_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level21_Quest3", (QuestObjectiveType.CollectResources), 200, (ResourceType.Silver), GridCellType.NaturalSilver) }, (IconType.NaturalSilver)),

    QuestObjectivesSet.Create("Realm_Level22_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level22_Quest1", (QuestObjectiveType.FillArmy)) }, (IconType.Soldier)),
    QuestObjectivesSet.Create("Realm_Level22_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level22_Quest2", (QuestObjectiveType.HaveActiveBuildings), GridCellType.Market, 5) }, (IconType.Market)),
    QuestObjectivesSet.Create("Realm_Level22_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level22_Quest3", (QuestObjectiveType.SlayUnits), 75) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Realm_Level23_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level23_Quest1", (QuestObjectiveType.WinNumberOfBattles), 3, BattleType.PVP) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level23_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level23_Quest2", (QuestObjectiveType.PerformProspects), 5) }, (IconType.Prospect)),
    QuestObjectivesSet.Create("Realm_Level23_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level23_Quest3", (QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType), DifficultyType.Challenging, 3) }, (IconType.ChallengingBattle)),

    QuestObjectivesSet.Create("Realm_Level24_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level24_Quest1", (QuestObjectiveType.HaveBridgeOfLength), 3) }, (IconType.Bridge)),
    QuestObjectivesSet.Create("Realm_Level24_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level24_Quest2", (QuestObjectiveType.FindDeposits), GridCellType.GoldDeposit, 1) }, (IconType.GoldDeposit)),
    QuestObjectivesSet.Create("Realm_Level24_Quest3", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level24_Quest3", (QuestObjectiveType.RecruitWorkers), 25) }, (IconType.WorkerSlashSkilled)),

    QuestObjectivesSet.Create("Realm_Level25_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level25_Quest1", (QuestObjectiveType.CompleteMasterDemands), 1) }, (IconType.Masters)),
    QuestObjectivesSet.Create("Realm_Level25_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level25_Quest2", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Brutal, 3) }, (IconType.BrutalBattle)),

    QuestObjectivesSet.Create("Realm_Level26_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level26_Quest1", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.WoodCutter, 2) }, (IconType.Upgrade)),
    QuestObjectivesSet.Create("Realm_Level26_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level26_Quest2", (QuestObjectiveType.HaveBuildingsWithNeighboursBonus), 25) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Realm_Level27_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level27_Quest1", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Farm, 2) }, (IconType.Upgrade)),
    QuestObjectivesSet.Create("Realm_Level27_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level27_Quest2", (QuestObjectiveType.TrackHuntingPrey), 5) }, (IconType.Tracking)),

    QuestObjectivesSet.Create("Realm_Level28_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level28_Quest1", (QuestObjectiveType.HarvestCrops), 25) }, (IconType.Harvesting)),
    QuestObjectivesSet.Create("Realm_Level28_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level28_Quest2", (QuestObjectiveType.ButcherSheep), 6) }, (IconType.Butchering)),

    QuestObjectivesSet.Create("Realm_Level29_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level29_Quest1", (QuestObjectiveType.HaveOpenedRegion), 3) }, (IconType.RegionBrookshire)),
    QuestObjectivesSet.Create("Realm_Level29_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level29_Quest2", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Base, 1) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level30_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level30_Quest1", (QuestObjectiveType.SlayUnits), 125) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level30_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level30_Quest2", (QuestObjectiveType.FellTrees), 25) }, (IconType.Felling)),

    QuestObjectivesSet.Create("Realm_Level31_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level31_Quest1", (QuestObjectiveType.WinNumberOfBattles), 5, BattleType.PVP) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level31_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level31_Quest2", (QuestObjectiveType.TradeCattle), 6) }, (IconType.Trading)),

    QuestObjectivesSet.Create("Realm_Level32_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level32_Quest1", (QuestObjectiveType.HaveWalls), 60) }, (IconType.WallBuild)),
    QuestObjectivesSet.Create("Realm_Level32_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level32_Quest2", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Quarry, 2) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level33_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level33_Quest1", (QuestObjectiveType.HaveIrrigatedCells), GridCellType.Crop, 30) }, (IconType.Wheat)),
    QuestObjectivesSet.Create("Realm_Level33_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level33_Quest2", (QuestObjectiveType.UpgradeUnitRank), 2) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level34_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level34_Quest1", (QuestObjectiveType.WinBattlesWithoutKnights), 1) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level34_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level34_Quest2", (QuestObjectiveType.CollectResources), 500, (ResourceType.Food), GridCellType.NaturalFood) }, (IconType.NaturalFood)),

    QuestObjectivesSet.Create("Realm_Level35_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level35_Quest1", (QuestObjectiveType.ObtainBattleRewards), ResourceType.Silver, 500) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level35_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level35_Quest2", (QuestObjectiveType.HaveTownBuildingsOfRank), 1, (10)) }, (IconType.Building)),

    QuestObjectivesSet.Create("Realm_Level36_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level36_Quest1", (QuestObjectiveType.WinBattlesWithArtillery), 3) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level36_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level36_Quest2", (QuestObjectiveType.CollectResources), 500, (ResourceType.Wood), GridCellType.NaturalWood) }, (IconType.NaturalWood)),

    QuestObjectivesSet.Create("Realm_Level37_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level37_Quest1", (QuestObjectiveType.CollectResources), 500, (ResourceType.Food), GridCellType.Fish) }, (IconType.Fishing)),
    QuestObjectivesSet.Create("Realm_Level37_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level37_Quest2", (QuestObjectiveType.CollectResources), 10, (ResourceType.CraftingMaterial)) }, (IconType.CraftingMaterial)),

    QuestObjectivesSet.Create("Realm_Level38_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level38_Quest1", (QuestObjectiveType.PerformProspects), 15) }, (IconType.Prospect)),

    QuestObjectivesSet.Create("Realm_Level39_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level39_Quest1", (QuestObjectiveType.HarvestCrops), 50) }, (IconType.Harvesting)),
    QuestObjectivesSet.Create("Realm_Level39_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level39_Quest2", (QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType), DifficultyType.Challenging, 5) }, (IconType.ChallengingBattle)),

    QuestObjectivesSet.Create("Realm_Level40_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level40_Quest1", (QuestObjectiveType.HaveOpenedRegion), 4) }, (IconType.RegionLeythorpe)),
    QuestObjectivesSet.Create("Realm_Level40_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level40_Quest2", (QuestObjectiveType.HaveUnitWithSkillRank), 2) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level41_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level41_Quest1", (QuestObjectiveType.ShearSheep), 15) }, (IconType.Shearing)),
    QuestObjectivesSet.Create("Realm_Level41_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level41_Quest2", (QuestObjectiveType.CollectResources), 500, (ResourceType.Stone), GridCellType.NaturalStone) }, (IconType.NaturalStone)),

    QuestObjectivesSet.Create("Realm_Level42_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level42_Quest1", (QuestObjectiveType.TrackHuntingPreyLimitedAttempts), 5) }, (IconType.Tracking)),
    QuestObjectivesSet.Create("Realm_Level42_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level42_Quest2", (QuestObjectiveType.WinBattlesWithoutRanged), 1) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Realm_Level43_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level43_Quest1", (QuestObjectiveType.FellTrees), 50) }, (IconType.Felling)),
    QuestObjectivesSet.Create("Realm_Level43_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level43_Quest2", (QuestObjectiveType.PayRaiderInvaderTributes), 1) }, (IconType.Silver)),

    QuestObjectivesSet.Create("Realm_Level44_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level44_Quest1", (QuestObjectiveType.CollectResources), 500, (ResourceType.Silver), GridCellType.NaturalSilver) }, (IconType.NaturalSilver)),
    QuestObjectivesSet.Create("Realm_Level44_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level44_Quest2", (QuestObjectiveType.HaveWalls), 150) }, (IconType.WallBuild)),

    QuestObjectivesSet.Create("Realm_Level45_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level45_Quest1", (QuestObjectiveType.WinNumberOfBattles), 3, BattleType.Raiders, BattleType.Invaders) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level45_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level45_Quest2", (QuestObjectiveType.HaveIrrigatedCells), GridCellType.Tree, 50) }, (IconType.TreeSprout)),

    QuestObjectivesSet.Create("Realm_Level46_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level46_Quest1", (QuestObjectiveType.WinNumberOfBattles), 10, BattleType.PVP) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level46_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level46_Quest2", (QuestObjectiveType.TradeCattle), 9) }, (IconType.Trading)),

    QuestObjectivesSet.Create("Realm_Level47_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level47_Quest1", (QuestObjectiveType.WinBattlesWithoutCavalry), 1) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level47_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level47_Quest2", (QuestObjectiveType.CompleteMasterDemands), 5) }, (IconType.Masters)),

    QuestObjectivesSet.Create("Realm_Level48_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level48_Quest1", (QuestObjectiveType.SlayUnits), 200) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level48_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level48_Quest2", (QuestObjectiveType.WinMissionsOfDifficultyType), DifficultyType.Brutal, 6) }, (IconType.BrutalBattle)),

    QuestObjectivesSet.Create("Realm_Level49_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level49_Quest1", (QuestObjectiveType.CollectResources), 25, (ResourceType.CraftingMaterial)) }, (IconType.CraftingMaterial)),
    QuestObjectivesSet.Create("Realm_Level49_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level49_Quest2", (QuestObjectiveType.HaveBuildingsOfRank), GridCellType.Base, 2) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level50_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level50_Quest1", (QuestObjectiveType.CollectResources), 750, (ResourceType.Stone), GridCellType.StoneDeposit) }, (IconType.Stone)),
    QuestObjectivesSet.Create("Realm_Level50_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level50_Quest2", (QuestObjectiveType.PerformExchange), 2000) }, (IconType.Exchange)),

    QuestObjectivesSet.Create("Realm_Level51_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level51_Quest1", (QuestObjectiveType.HarvestCrops), 100) }, (IconType.Harvesting)),
    QuestObjectivesSet.Create("Realm_Level51_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level51_Quest2", (QuestObjectiveType.UpgradeUnitRank), 3) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level52_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level52_Quest1", (QuestObjectiveType.TrainWorkers), 15) }, (IconType.TrainWorker)),
    QuestObjectivesSet.Create("Realm_Level52_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level52_Quest2", (QuestObjectiveType.HaveUnitWithSkillRank), 3) }, (IconType.Upgrade)),

    QuestObjectivesSet.Create("Realm_Level53_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level53_Quest1", (QuestObjectiveType.HaveOpenedRegion), 5) }, (IconType.RegionAvamore)),
    QuestObjectivesSet.Create("Realm_Level53_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level53_Quest2", (QuestObjectiveType.TrackHuntingPrey), 10) }, (IconType.Tracking)),

    QuestObjectivesSet.Create("Realm_Level54_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level54_Quest1", (QuestObjectiveType.WinNumberOfBattles), 50, BattleType.PVP) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level54_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level54_Quest2", (QuestObjectiveType.TradeCattle), 15) }, (IconType.Trading)),

    QuestObjectivesSet.Create("Realm_Level55_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level55_Quest1", (QuestObjectiveType.FellTrees), 100) }, (IconType.Felling)),
    QuestObjectivesSet.Create("Realm_Level55_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level55_Quest2", (QuestObjectiveType.HaveTownBuildingsOfRank), 2, (25)) }, (IconType.Building)),

    QuestObjectivesSet.Create("Realm_Level56_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level56_Quest1", (QuestObjectiveType.HaveIrrigatedCells), GridCellType.Crop, 75) }, (IconType.Wheat)),
    QuestObjectivesSet.Create("Realm_Level56_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level56_Quest2", (QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType), DifficultyType.Challenging, 20) }, (IconType.ChallengingBattle)),

    QuestObjectivesSet.Create("Realm_Level57_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level57_Quest1", (QuestObjectiveType.HaveWalls), 250) }, (IconType.WallBuild)),
    QuestObjectivesSet.Create("Realm_Level57_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level57_Quest2", (QuestObjectiveType.FindDeposits), GridCellType.GoldDeposit, 10) }, (IconType.GoldDeposit)),

    QuestObjectivesSet.Create("Realm_Level58_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level58_Quest1", (QuestObjectiveType.SlayUnits), 500) }, (IconType.Battle)),
    QuestObjectivesSet.Create("Realm_Level58_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level58_Quest2", (QuestObjectiveType.WinNumberOfBattles), 25, BattleType.Raiders, BattleType.Invaders) }, (IconType.Battle)),

    QuestObjectivesSet.Create("Realm_Level59_Quest1", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level59_Quest1", (QuestObjectiveType.HaveTownBuildingsOfRank), 0, (125)) }, (IconType.Building)),
    QuestObjectivesSet.Create("Realm_Level59_Quest2", QuestObjectivesSetFlowType.Unordered, new QuestObjective[] { QuestObjective.Create("Realm_Level59_Quest2", (QuestObjectiveType.WinNumberOfBattles), 75) }, (IconType.Battle))
};

}
