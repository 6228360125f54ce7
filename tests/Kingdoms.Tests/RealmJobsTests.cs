/*
 * Exercises realm rules through the shared realm classes, one small scenario per test, mostly on
 * the 8 × 8 test realm. JobsRealm extends TestRealm with a JobsGrid whose cells are JobsCells, so
 * Build can turn any cell into a finished structure. That structure is a TestStructure, which
 * reads its constructable, collector, producer and town building states from text. Costs, gold
 * costs, battle settings and gated content come from the realm's own fields, and cell actions are
 * fed in as strings through its reader wrappers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// One test for each realm job of gaps/realm.md that RealmTests leaves out, through the shared
    /// realm code. The 8 × 8 test realm's unlocked cells are x 1–6, y 3–6; row 2 is soft-locked,
    /// the rest hard-locked.
    /// </summary>
    public class RealmJobsTests
    {
        /// <summary>
        /// Wood starts 50 below the limit of 100000 the assertions show: 99950 + 100 would be
        /// 100050, so it stops at 100000 and Wood is the only capped resource. Gold passes that
        /// number untouched, and the negative stone addition leaves stone at 10.
        /// </summary>
        [Fact]
        public void ResourcesAreTakenWhollyOrNotAtAllAndCommonOnesStopAtTheirLimit()
        {
            var realm = new TestRealm();
            realm.SetPlayerResource(ResourceType.Wood, 99950);
            realm.SetPlayerResource(ResourceType.Stone, 10);

            realm.AddPlayerResource(ResourceType.Wood, 100);
            realm.AddPlayerResource(ResourceType.Gold, 200000);
            realm.AddPlayerResource(ResourceType.Stone, -5);

            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Wood));
            Assert.Equal(200000, realm.GetResourceAmount(ResourceType.Gold));
            Assert.Equal(10, realm.GetResourceAmount(ResourceType.Stone));
            Assert.Equal(new[] { ResourceType.Wood }, realm.CappedResources);

            // One stone short: nothing is taken.
            Assert.False(realm.TryDeductPlayerResources(new ConstructionCost { Wood = 20, Stone = 11 }));
            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Wood));
            // With exactly the 10 stone held the deduction succeeds: wood 100000 − 20 = 99980 and
            // stone falls to 0.
            Assert.True(realm.TryDeductPlayerResources(new ConstructionCost { Wood = 20, Stone = 10 }));
            Assert.Equal(99980, realm.GetResourceAmount(ResourceType.Wood));
            Assert.Equal(0, realm.GetResourceAmount(ResourceType.Stone));
        }

        [Fact]
        public void NaturalResourcesSpawnOnFreeCellsWhoseNeighboursAreAllUnlocked()
        {
            var realm = new JobsRealm();
            // Rows 3 and 6 border locked rows 2 and 7, so only rows 4 and 5 can offer six unlocked
            // neighbours.
            realm.Build(3, 4, GridCellType.Farm);
            realm.Build(4, 5, GridCellType.NaturalFood);
            var manager = new TestResourceManager(realm);

            // x 2–5 of rows 4 and 5 have six unlocked neighbours; the farm and the food are not free.
            Assert.Equal(new[] { "2,4", "2,5", "3,5", "4,4", "5,4", "5,5" }, Names(manager.GetSpawnLocations()));
            // The natural food already standing counts as active, not as a spawn place.
            Assert.Equal(new[] { "4,5" }, Names(manager.GetActiveLocations()));
            // 2 + one open region.
            Assert.Equal(3, manager.CurrentSpawnLimit);
        }

        [Fact]
        public void DemolishingRefundsHalfOfWhatWasPaidAndAnUpgradeWaitsForItsPrice()
        {
            var realm = new JobsRealm();
            // Costs for the quarry are 100 to construct, 60 to upgrade from tier 0 and 80 to
            // upgrade from tier 1, so a tier-2 quarry has paid all three.
            realm.Costs[GridCellType.Quarry] = new[] { Stone(100), Stone(60), Stone(80) };
            var topQuarry = realm.Build(3, 4, GridCellType.Quarry, 2);
            var quarry = realm.Build(5, 4, GridCellType.Quarry, 1);

            // (100 + 60 + 80) / 2.
            Assert.Equal(120, realm.GetDemolishRefund(topQuarry).Stone);
            Assert.False(topQuarry.IsUpgradableType);

            // The tier-1 quarry's next upgrade costs Costs[2], 80 stone: 79 is one short, 80 is
            // enough.
            realm.SetPlayerResource(ResourceType.Stone, 79);
            Assert.False(realm.IsStructureInUpgradableState(quarry));
            realm.SetPlayerResource(ResourceType.Stone, 80);
            Assert.True(realm.IsStructureInUpgradableState(quarry));
        }

        [Fact]
        public void AFarmHarvestsRipeCropsInItsRangeOneAtATimePerTierButARushNeedsNoFreeSlot()
        {
            var realm = new JobsRealm();
            // The crop texts differ only in their first number, and that difference is what keeps
            // (3, 5) growing while the others are ripe.
            var farm = realm.Build(3, 4, GridCellType.Farm, collector: "1 Food None");
            realm.Build(4, 4, GridCellType.Crop, producer: "3 3 Food 0");
            realm.Build(2, 4, GridCellType.Crop, producer: "3 3 Food 0");
            realm.Build(3, 5, GridCellType.Crop, producer: "1 3 Food 0");
            realm.Build(3, 6, GridCellType.Crop, producer: "3 3 Food 0");

            // (3, 5) is still growing; (3, 6) lies two steps away.
            Assert.Equal(new[] { "2,4", "4,4" }, Names(farm.Structure.GetCapabilityAreaCells(true).Keys));
            // Before any action the farm has one collection slot free.
            Assert.Equal(1, farm.Structure.AvailableCollectionCount);

            // An exclusive Collecting action read from text takes that slot; its text names (4,
            // 4).
            realm.ReadExclusiveActions("1 Collecting 4 4 3 4 False Single 1 30 0 0 None");

            Assert.Equal(0, farm.Structure.AvailableCollectionCount);
            Assert.False(farm.Structure.CanBeginCollecting(false));
            Assert.True(farm.Structure.CanBeginCollecting(true));
            // The crop at (4, 4), already being collected, is left out of the cells a rush may
            // harvest.
            Assert.Equal(new[] { "2,4" }, Names(farm.Structure.CapabilityActionCells(StructureCapability.RushedHarvest)));
        }

        [Fact]
        public void AVendorKeepsItsLastPlaceForTheSkilledWorkerAndIsStaffedOnceItComes()
        {
            var realm = new JobsRealm();
            // Tier 0 needs 1 skilled worker, so 5 − 1 = 4 workers.
            var smith = realm.Build(3, 4, GridCellType.Blacksmith, townBuilding: "-1 -1 Buildable False 0 1 2 3 0");
            // fresh and halfLived differ only in one field, 1 against 0.5.
            const string fresh = "WorkerLifetime 3 4 -1 -1 False Single 1 600 0 0 None ";
            const string halfLived = "WorkerLifetime 3 4 -1 -1 False Single 0.5 600 0 0 None ";
            const string skilled = "SkilledWorkerLifetime 3 4 -1 -1 False Single 1 600 0 0 None ";

            // In each list the number after the leading 1 matches how many actions follow: 3, 4,
            // then 5. Three workers of the four required leave room for another.
            realm.ReadNonExclusiveActions("1 3 " + fresh + fresh + halfLived);
            Assert.Equal(4, smith.WorkersRequired);
            Assert.True(smith.CanAssignWorker);

            realm.ReadNonExclusiveActions("1 4 " + fresh + fresh + fresh + halfLived);
            // Four ordinary workers fill their places, so only the skilled place stays open.
            Assert.False(smith.CanAssignWorker);
            Assert.True(smith.CanAssignSkilledWorker);
            Assert.False(smith.IsFullyStaffed);
            // While the skilled place is empty, the half-lived worker is not reported as
            // replaceable.
            Assert.False(smith.HasReplaceableWorkers);

            realm.ReadNonExclusiveActions("1 5 " + fresh + fresh + fresh + halfLived + skilled);
            Assert.True(smith.IsFullyStaffed);
            // The half-lived worker is past a quarter of its life.
            Assert.True(smith.HasReplaceableWorkers);
        }

        [Fact]
        public void CraftingCostsFollowTheItemsPriceAndTheStageResultsGiveItsQuality()
        {
            var crafting = new TestCraftingManager();
            crafting.SetBattleSystemSettings(new BattleSystemSetup
            {
                Units = new[] { new BattleSystemSetup.UnitSetup { Type = UnitType.Swordsmen, PurchaseCost = 200 } },
                CraftingSettings = new BattleSystemSetup.CraftingSetup
                {
                    Crafts = new[] { Craft(CraftingItemType.Troopsequipments), Craft(CraftingItemType.Medals),
                        new BattleSystemSetup.CraftingSetup.Craft { Type = CraftingItemType.MilitaryUnit, GoldCostMulitplier = 1.5f, CraftingMaterialCount = 7 } },
                    CraftingChanceValues = Entries(50, 100),
                    CraftResultBoundaries = Entries(1, 2, 3),
                    StageResources = new[] { ResourceType.Food, ResourceType.Wood, ResourceType.Stone, ResourceType.Silver, ResourceType.Gold },
                    Gold = 40
                }
            });

            ResourceType type0, type1;
            int cost0, cost1;
            crafting.GetCraftingCost(CraftingManager.CraftingType.Craft, CraftingItemType.MilitaryUnit, (int)UnitType.Swordsmen, 6, out type0, out cost0, out type1, out cost1);

            // Stage 6 pays in stage 4's resource: 200 × 1.5 × 50 %; 7 materials × 50 %, truncated.
            Assert.Equal(ResourceType.Gold, type0);
            Assert.Equal(150, cost0);
            Assert.Equal(ResourceType.CraftingMaterial, type1);
            Assert.Equal(3, cost1);

            // Any cell of a TestRealm can carry the item; GetCraftingItem reads it back for that
            // cell.
            var cell = new TestRealm().Grid.GetCell(3, 4);
            crafting.SetCraftingItemToCell(cell, CraftingItemType.MilitaryUnit, (int)UnitType.Swordsmen);
            var item = crafting.GetCraftingItem(cell);
            // The two stage results add up to the 2.5 that picks the quality.
            item.StageResults[0] = 1f;
            item.StageResults[1] = 1.5f;

            Assert.True(crafting.IsCraftingUnit(UnitType.Swordsmen));
            // 2.5 lies between the second and third boundaries.
            Assert.Equal(CraftingQualityType.Good, crafting.GetCraftingQuality(item));
            // Good sells for 80 gold under these settings; Failed has no selling value and throws.
            Assert.Equal(80, crafting.GetGoldSellingValue(CraftingQualityType.Good));
            Assert.Throws<ArgumentOutOfRangeException>(() => crafting.GetGoldSellingValue(CraftingQualityType.Failed));
        }

        [Fact]
        public void AMasterGoesOnlyOnItsBuildingsAndAFarmLimitMasterLeavesFarmsUnlimited()
        {
            var realm = new JobsRealm();
            // Both masters list farms as their only legal building.
            realm.Settings.MasterTypeDetails = new[]
            {
                new BattleSystemSetup.MasterDetails { MasterType = MasterType.Overseer, EffectType = MasterEffectType.IncreasedBuildingRank, LegalBuildings = new[] { GridCellType.Farm } },
                new BattleSystemSetup.MasterDetails { MasterType = MasterType.IrrigationMaster, EffectType = MasterEffectType.IncreaseFarmLimit, EffectValue = 2, LegalBuildings = new[] { GridCellType.Farm } },
            };
            var farm = realm.Build(3, 4, GridCellType.Farm);
            var topFarm = realm.Build(5, 4, GridCellType.Farm, 2);

            // Not on grass, and no overseer at tier 2: both are ignored.
            realm.Grid.GetCell(4, 4).AssignedMasterType = MasterType.IrrigationMaster;
            topFarm.AssignedMasterType = MasterType.Overseer;
            Assert.Empty(realm.AssignedMasters);

            farm.AssignedMasterType = MasterType.IrrigationMaster;
            // On the tier-0 farm the irrigation master is found there, and its farm-limit effect
            // becomes a global one.
            Assert.Same(farm, realm.MastersAssignedCell(MasterType.IrrigationMaster));
            Assert.Equal(new[] { MasterEffectType.IncreaseFarmLimit }, realm.ActiveGlobalMasterEffects);
            Assert.Equal(int.MaxValue, realm.GetCellTypeLimit(GridCellType.Farm));

            realm.SetPlayerResource(ResourceType.Wood, 20);
            // With the limit lifted, another farm on (3, 5) can be built once 20 wood is held.
            Assert.True(PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Grid.GetCell(3, 5), GridCellType.Farm).CanPerform);

            // Taking the master off leaves no master assigned and so no effect in force.
            farm.AssignedMasterType = MasterType.None;
            Assert.Empty(realm.AssignedMasters);
        }

        [Fact]
        public void GatedContentFromTheServerUnlocksWhatItNamesAndNothingThatCannotBeUnlocked()
        {
            var realm = new TestRealm();
            // In this text 3 counts the gated names that follow it and 1 counts the last-unlocked
            // list after them.
            var content = new ReadGatedContent("3 Tavern MasterPriest Cathedral 1 Tavern", realm);

            Assert.True(content.IsUnlocked(GridCellType.Tavern));
            Assert.False(content.IsUnlocked(GridCellType.Market));
            // Farm is not in the list and still reads as unlocked.
            Assert.True(content.IsUnlocked(GridCellType.Farm));
            // MasterPriest unlocks the Priest master, the one master counted.
            Assert.True(content.IsUnlocked(MasterType.Priest));
            Assert.Equal(1, content.UnlockedMastersCount);
            // Cathedral is named yet stays locked.
            Assert.False(content.IsUnlocked(GatedContentType.Cathedral));
            Assert.Equal(new[] { GatedContentType.Tavern }, content.LastUnlocked);
            // The older form names one type; Count stands for none.
            Assert.Empty(new ReadGatedContent("0 Count", realm).LastUnlocked);
            // Made before the server's list arrives: everything locked, up to the last type.
            Assert.False(new TestGatedContent(realm).IsUnlocked(GatedContentType.HotdGeneralDuelTopFemale));
        }

        [Fact]
        public void ACrestEmblemIsFreeBoughtOrBehindTheGateItsGoldCostNames()
        {
            var realm = new JobsRealm();
            // Crest 01 costs 77 and crest 02 costs 50; GetGoldCost gives 0 for other crest types.
            realm.GoldCosts[GoldCostType.CR_Crest_01] = 77;
            realm.GoldCosts[GoldCostType.CR_Crest_02] = 50;
            var avatar = new AvatarSettings(realm);
            int cost;
            GatedContentType gate;

            // A cost of 77 is the gate of emblem 0.
            Assert.False(avatar.IsCrestAttributeUnlocked(realm, CrestAttributeType.Emblem, 0, out cost, out gate));
            Assert.Equal(GatedContentType.AcornCrest01, gate);
            // A gated emblem reports a cost of −1 along with the gate that must open first.
            Assert.Equal(-1, cost);

            Assert.False(avatar.IsCrestAttributeUnlocked(realm, CrestAttributeType.Emblem, 1, out cost, out gate));
            Assert.Equal(50, cost);
            avatar.BuyCrestAttribute(CrestAttributeType.Emblem, 1);
            Assert.True(avatar.IsCrestAttributeUnlocked(realm, CrestAttributeType.Emblem, 1, out cost, out gate));
            Assert.True(avatar.IsCrestAttributeUnlocked(realm, CrestAttributeType.Emblem, 2, out cost, out gate));

            // Gated content naming AcornCrest01 unlocks emblem 0, which then reports a cost of 0.
            var unlocked = new JobsRealm("1 AcornCrest01 0");
            unlocked.GoldCosts[GoldCostType.CR_Crest_01] = 77;
            Assert.True(new AvatarSettings(unlocked).IsCrestAttributeUnlocked(unlocked, CrestAttributeType.Emblem, 0, out cost, out gate));
            Assert.Equal(0, cost);
        }

        [Fact]
        public void AnArmyTakesKnownUnitsOnceEachOnFreeSlotsOfThreeByThreeAndOnlyUnlockedPowers()
        {
            var config = new MilitaryConfig();
            var military = new ServerMilitary(new BattleSystemSetup
            {
                Units = new[]
                {
                    new BattleSystemSetup.UnitSetup { Type = UnitType.Levies, Source = BattleSystemSetup.SourceType.Free },
                    new BattleSystemSetup.UnitSetup { Type = UnitType.Swordsmen, Source = BattleSystemSetup.SourceType.Gold },
                }
            }, config);
            // IDs are handed out from 1 in the order units are added. The levies stand on the grid
            // at (3, 4), while the swordsmen, given (−1, −1), are reported disconnected.
            var levies = military.AddUnit(UnitType.Levies, 0, 3, 4);
            var swordsmen = military.AddUnit(UnitType.Swordsmen, 0, -1, -1);
            List<MilitaryConfig.ArmyUnitConfig> added;

            Assert.Equal(new[] { 1, 2 }, new[] { levies.ID, swordsmen.ID });
            Assert.True(swordsmen.IsDisconnected);
            // Free levies may stand in several slots.
            Assert.True(military.TrySetArmyConfig(new[] { Slot(1, 0, 0), Slot(1, 1, 0), Slot(2, 2, 2) }, out added));
            Assert.Equal(3, added.Count);

            // Refused in turn: non-free swordsmen in two slots, slot column 3 outside 0–2, two
            // units in slot (0, 0), and unknown ID 9.
            Assert.False(military.TrySetArmyConfig(new[] { Slot(2, 0, 0), Slot(2, 0, 1) }, out added));
            Assert.False(military.TrySetArmyConfig(new[] { Slot(2, 3, 0) }, out added));
            Assert.False(military.TrySetArmyConfig(new[] { Slot(1, 0, 0), Slot(2, 0, 0) }, out added));
            Assert.False(military.TrySetArmyConfig(new[] { Slot(9, 0, 0) }, out added));
            // A refused configuration adds nothing, and config keeps the three units of the last
            // accepted one.
            Assert.Empty(added);
            Assert.Equal(3, config.GetAssignedUnits().Count);

            // ShieldWall at rank 2 is the only available power.
            config.AddPowerToAvailablePowers(new MilitaryConfig.PowerConfig { Type = PowerType.ShieldWall, Rank = 2 });
            List<MilitaryConfig.PowerConfig> powersAdded;
            // WarCry is not among the available powers and is refused.
            Assert.False(military.TrySetPowerConfig(Powers(PowerType.WarCry), out powersAdded));
            Assert.True(military.TrySetPowerConfig(Powers(PowerType.ShieldWall), out powersAdded));
            // The requested power carries no rank; the rank of 2 comes from the available power.
            Assert.Equal(2, powersAdded.Single().Rank);
            Assert.Equal(PowerType.ShieldWall, military.PowersConfig.Single().Type);
        }

        [Fact]
        public void TutorialReportsEveryStepInOrderAndSplitsIntoSectionsAtItsRestorePoints()
        {
            var commands = TutorialCommandSequence.Commands;

            // The metrics commands carry step IDs 0 to 120 in command order, with no gap or
            // repeat.
            Assert.Equal(Enumerable.Range(0, 121).Select(i => "TutB_TutorialStep_" + i), commands.OfType<SendMetrics>().Select(m => m.ID));
            // Ten commands (prep, camera, story, avatar, their metrics) come before the first restore point.
            Assert.Equal(10, SharedRealmTutorial.GetSectionLength(0));
            var starts = SharedRealmTutorial.GetSectionsStarts();
            // The section lengths cover every command exactly once, and an index one past the last
            // section gives length 0.
            Assert.Equal(commands.Length, Enumerable.Range(0, starts.Count).Sum(SharedRealmTutorial.GetSectionLength));
            Assert.Equal(0, SharedRealmTutorial.GetSectionLength(starts.Count));

            // The blacksmith prepared first is the one the player is later asked to select.
            var prepared = (PrepBlacksmith)commands[0];
            var selected = commands.OfType<WaitCellSelected>().Single(c => c.AdvisorText == "Advisor_Action_SelectBlacksmith");
            // The positions are compared as "x,y" text, so both coordinates must match.
            Assert.Equal(prepared.X + "," + prepared.Y, selected.X + "," + selected.Y);
            // A command type of None has no command to create and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => TutorialCommand.Create(TutorialCommandType.None));
        }

        [Fact]
        public void CellsInRangeCountHexStepsAndLeaveOutHardLockedCellsUnlessAsked()
        {
            var realm = new TestRealm();
            var grid = realm.Grid;
            var cell = grid.GetCell(3, 3);
            // Two steps around (3, 3) reach 6 cells at one step and 12 at two, 18 in all without
            // the centre.
            var inRange = cell.GetCellsInRange(2);

            // The 18 cells within two steps, less the three in hard-locked row 1.
            Assert.Equal(15, inRange.Count);
            Assert.Equal(6, inRange.Count(p => p.Value == 1));
            // (1, 2) lies in soft-locked row 2 and still counts, at two steps.
            Assert.Equal(2, inRange[grid.GetCell(1, 2)]);
            // Asking for hard-locked cells as well gives all 18.
            Assert.Equal(18, cell.GetCellsInRange(2, true).Count);
            Assert.Equal(4, cell.DistanceTo(grid.GetCell(5, 6)));
            Assert.Equal(4, cell.DistanceTo(grid.GetCell(6, 1)));

            // Manual locks override the realm's own. Hard-locking (4, 3) drops one of the six
            // neighbours, leaving 5, and soft-locked (3, 2) then reads as Unlocked.
            grid.SetManualCellLock(grid.GetCell(4, 3), GridCellLockingType.HardLocked);
            grid.SetManualCellLock(grid.GetCell(3, 2), GridCellLockingType.Unlocked);
            Assert.Equal(5, cell.GetCellsInRange(1).Count);
            Assert.Equal(GridCellLockingType.Unlocked, grid.GetCell(3, 2).LockType);
        }

        [Fact]
        public void FirstPurchaseBonusIsThirtyPercentRoundedHalfToEven()
        {
            // 30 % of 25 is 7.5, and half-to-even rounding takes it to the even neighbour, 8.
            var shop = new TWBShop();

            // 7.5 rounds to 8.
            Assert.Equal(8, shop.BonusAmount(ShopItemType.GoldPack0, 25));
            Assert.Equal(0, shop.BonusAmount(ShopItemType.None, 25));
        }

        [Fact]
        public void GiftTextKeepsACommaInTheNameAndAMissingElement()
        {
            var gift = new Gift
            {
                GifterName = "Ann, the Bold",
                GifterValue = 5,
                Elements = new[] { new Gift.GiftElement { Type = GiftElementType.Gold, Value = 30 }, null }
            };

            var text = Gift.Serialize(gift);
            var copy = Gift.Deserialize(text);

            // The text holds v, the name with its comma turned into a semicolon, the value and the
            // element count 2. After them come v with type and value for the gold element, and x
            // for the missing one.
            Assert.Equal("v,Ann; the Bold,5,2,v,Gold,30,x", text);
            // Reading the text back turns the semicolon into a comma again.
            Assert.Equal("Ann, the Bold", copy.GifterName);
            Assert.Equal(5, copy.GifterValue);
            Assert.Equal(GiftElementType.Gold, copy.Elements[0].Type);
            Assert.Equal(30, copy.Elements[0].Value);
            Assert.Null(copy.Elements[1]);
            // A count of −1 reads back as no element array.
            Assert.Null(Gift.Deserialize("v,Bo,1,-1").Elements);
            // A count of 5 with only one element marker fails with FormatException.
            Assert.Throws<FormatException>(() => Gift.Deserialize("v,Bo,1,5,x"));
        }

        private static string[] Names(IEnumerable<GridCell> cells)
        {
            // Ordinal sorting makes comparisons independent of the order cells come back in.
            // Coordinates stay single digits on the 8 × 8 grid, so "2,4" sorts before "4,4" as the
            // numbers would.
            return cells.Select(c => c.X + "," + c.Y).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        private static ConstructionCost Stone(int amount)
        {
            return new ConstructionCost { Stone = amount };
        }

        private static BattleSystemSetup.CraftingSetup.Craft Craft(CraftingItemType type)
        {
            return new BattleSystemSetup.CraftingSetup.Craft { Type = type };
        }

        private static BattleSystemSetup.CraftingSetup.Entry[] Entries(params int[] values)
        {
            return values.Select(v => new BattleSystemSetup.CraftingSetup.Entry { Value = v }).ToArray();
        }

        private static MilitaryConfig.ArmyUnitConfig Slot(int id, int x, int y)
        {
            return new MilitaryConfig.ArmyUnitConfig { ID = id, SlotX = x, SlotY = y };
        }

        private static Dictionary<MilitaryConfig.PowerConfig, HashSet<MasterEffectType>> Powers(PowerType type)
        {
            return new Dictionary<MilitaryConfig.PowerConfig, HashSet<MasterEffectType>> { { new MilitaryConfig.PowerConfig { Type = type }, new HashSet<MasterEffectType>() } };
        }

        /// <summary>
        /// The test realm with cells that can be built on, costs by type ([0] to construct, [t + 1]
        /// to upgrade from tier t), gold costs, settings and gated content read from text.
        /// </summary>
        private class JobsRealm : TestRealm
        {
            /// <summary>
            /// Hides TestRealm's Grid with the JobsGrid; HexGrid returns it, so the shared realm
            /// code reaches the same cells Build changes.
            /// </summary>
            public new readonly JobsGrid Grid;
            public readonly Dictionary<GridCellType, ConstructionCost[]> Costs = new Dictionary<GridCellType, ConstructionCost[]>();
            public readonly Dictionary<GoldCostType, int> GoldCosts = new Dictionary<GoldCostType, int>();
            public readonly BattleSystemSetup Settings = new BattleSystemSetup();

            public JobsRealm(string gatedContent = "0 0")
            {
                // The region grid is made first because JobsGrid takes it, and RealmState links
                // the grid back to this realm.
                m_regionGrid = new TestRegionGrid();
                Grid = new JobsGrid(m_regionGrid) { RealmState = this };
                // With the default "0 0" no gated content is listed.
                m_gatedContent = new ReadGatedContent(gatedContent, this);
            }

            public override HexGrid HexGrid { get { return Grid; } }
            public override BattleSystemSetup BattleSystemSettings { get { return Settings; } }
            public override BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type) { return Settings.GetMasterDetailsByType(type); }
            /// <summary>
            /// Types not entered in GoldCosts cost 0.
            /// </summary>
            public override int GetGoldCost(GoldCostType costType) { int cost; return GoldCosts.TryGetValue(costType, out cost) ? cost : 0; }

            public override ConstructionCost GetConstructionCost(GridCellType cellType)
            {
                ConstructionCost[] costs;
                // A type without an entry falls back to TestRealm's cost.
                return Costs.TryGetValue(cellType, out costs) ? costs[0] : base.GetConstructionCost(cellType);
            }

            public override ConstructionCost GetUpgradeCost(GridCellType cellType, int tier)
            {
                ConstructionCost[] costs;
                // Past the end of the list, or for a type without an entry, the upgrade costs
                // nothing. For [100, 60, 80], tier 1 gives 80 and tier 2 an empty cost.
                return Costs.TryGetValue(cellType, out costs) && tier + 1 < costs.Length ? costs[tier + 1] : new ConstructionCost();
            }

            /// <summary>
            /// Makes the cell a finished structure of the type at the tier, with the given state
            /// texts (the *State classes' own formats).
            /// </summary>
            public GridCell Build(int x, int y, GridCellType type, int tier = 0, string collector = null, string producer = null, string townBuilding = null)
            {
                // The cast holds because JobsGrid creates every cell as a JobsCell.
                var cell = (JobsCell)Grid.GetCell(x, y);
                cell.Become(type);
                // The structure is replaced outright; Build deducts no resources and waits no
                // construction time.
                cell.Structure = new TestStructure(this, cell, tier, collector, producer, townBuilding);
                return cell;
            }

            /// <summary>
            /// These let tests hand the realm's protected readers a plain string.
            /// </summary>
            public void ReadExclusiveActions(string text) { InitialiseExclusiveCellActions(new StringReader(text)); }
            public void ReadNonExclusiveActions(string text) { InitialiseNonExclusiveCellActions(new StringReader(text)); }
        }

        private class JobsGrid : TestGrid
        {
            public JobsGrid(RegionGrid regionGrid) : base(regionGrid)
            {
            }

            protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
            {
                return new JobsCell(x, y, grid);
            }
        }

        private class JobsCell : TestCell
        {
            public JobsCell(int x, int y, HexGrid grid) : base(x, y, grid)
            {
            }

            public void Become(GridCellType type)
            {
                CellType = type;
            }
        }

        private class TestStructure : SharedStructure
        {
            public TestStructure(RealmState realmState, GridCell cell, int tier, string collector, string producer, string townBuilding) : base(realmState, cell)
            {
                m_constructableState = new ConstructableState();
                // Only the tier varies in this constructable text; its other fields are fixed.
                m_constructableState.Initialise(realmState, new StringReader(tier + " 0 0 False"), null);
                // Each optional state is made only when its text is given, so the structure has
                // just the states the test asks for.
                if (collector != null)
                {
                    m_collectorState = new CollectorState();
                    m_collectorState.Initialise(realmState, cell, new StringReader(collector), null);
                }
                if (producer != null)
                {
                    m_producerState = new ProducerState();
                    m_producerState.Initialise(cell, new StringReader(producer), null);
                }
                if (townBuilding != null)
                {
                    m_townBuildingState = new TownBuildingState();
                    m_townBuildingState.Initialise(realmState, cell, new StringReader(townBuilding), null);
                }
            }

            public override int UpgradeSeconds(int tier) { return 0; }
            /// <summary>
            /// Upgrade prices come from the realm, so JobsRealm.Costs decides them.
            /// </summary>
            public override ConstructionCost UpgradeCost(int tier) { return RealmState.GetUpgradeCost(GridCell.CellType, tier); }
            /// <summary>
            /// The states are already set in the constructor, so nothing is read here.
            /// </summary>
            public override bool InitialiseStates(RealmState realmState, GridCell cell, TextReader reader) { return true; }
        }

        private class ReadGatedContent : GatedContent
        {
            public ReadGatedContent(string text, RealmState realmState) : base(new StringReader(text), realmState)
            {
            }
        }

        private class TestResourceManager : NaturalResourceManager
        {
            public TestResourceManager(RealmState realmState) : base(realmState)
            {
            }
        }

        private class TestCraftingManager : CraftingManager
        {
            /// <summary>
            /// No craft stage starts here; the call always reports false.
            /// </summary>
            public override bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex) { return false; }
            /// <summary>
            /// An item is stored under its cell, and a later item for the same cell replaces the
            /// earlier one.
            /// </summary>
            protected override void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem) { ActiveCraftingItems[gridCell] = craftingItem; }
            protected override void ClearAllCraftingItems() { ActiveCraftingItems.Clear(); }
        }
    }
}
