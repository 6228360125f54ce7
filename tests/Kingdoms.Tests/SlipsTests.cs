/*
 * Checks one behaviour per test against fixed expected values, across battle experience, quest
 * objectives, friend lists, HTTP helpers, the stats tracker, localisation, the army config and the
 * tutorial. Each case is built from bare objects rather than a loaded scene. Two nested subclasses
 * supply a realm with an empty military config and a tutorial that reads nothing.
 */
using System.IO;
using System.Text;
using KingdomsBattle;
using KingdomsClient;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// Slips of the first commit that gave a wrong result, mended in place.
    /// </summary>
    public class SlipsTests
    {
        [Fact]
        public void AWinCountsOnlyTheVictoryOfItsOwnDifficulty()
        {
            // The simulation is only a source of a military config and a left army. Both
            // experience calls below take the same arguments except the difficulty, so any
            // difference in the counts comes from the difficulty alone.
            BattleSimulation simulation = BattleTests.CreateSimulation(7, false, false);
            MilitaryConfig config = simulation.GetMilitaryConfig(true);
            BattleSystemSetup settings = BattleSystemSetup.Deserialize(BattleTests.ms_setup[4]);

            ArmyExperience challenging = BattleStats.CalculateExperience(true, false, false, DifficultyType.Challenging, config,
                simulation.Battlefield.LeftArmy, 0, 0, false, false, false, 1, settings);
            ArmyExperience brutal = BattleStats.CalculateExperience(true, false, false, DifficultyType.Brutal, config,
                simulation.Battlefield.LeftArmy, 0, 0, false, false, false, 1, settings);

            // A Challenging win must add exactly one MediumVictory and no HardVictory, and a
            // Brutal win the reverse, so neither difficulty is also credited with the other's
            // victory.
            Assert.Equal(1, challenging.ExperienceCounts[(int)ExperienceType.MediumVictory]);
            Assert.Equal(0, challenging.ExperienceCounts[(int)ExperienceType.HardVictory]);
            Assert.Equal(0, brutal.ExperienceCounts[(int)ExperienceType.MediumVictory]);
            Assert.Equal(1, brutal.ExperienceCounts[(int)ExperienceType.HardVictory]);
        }

        [Fact]
        public void AUnitOfRankObjectiveReadsTheRankThatARankUpgradeRaises()
        {
            // UnitRealm gives the realm its own MilitaryConfig, so the unit added here is the only
            // one the objective can find.
            var realm = new UnitRealm();
            var unit = new MilitaryConfig.Unit { Type = UnitType.Swordsmen, TierIndex = 0 };
            realm.MilitaryConfig.AddUnitToAvailableUnits(unit);
            var objective = new QuestObjectiveHaveUnitOfRank("", 1);
            var state = new ActiveQuestObjective(objective, null, 0);

            // The same objective, state and kind of action are used twice, and only the unit's
            // RankIndex changes between them. The test expects false while the unit sits at
            // RankIndex 0 and true once that same unit object is raised to 1.
            Assert.False(objective.HandleGameAction(new GameActionUnitRankUpgrade(), realm, state, null));
            unit.RankIndex = 1;
            Assert.True(objective.HandleGameAction(new GameActionUnitRankUpgrade(), realm, state, null));
        }

        [Fact]
        public void AFriendListWithAnEmptySlotStillFindsItsFriends()
        {
            // The first slot was sent as "x".
            FriendsDetails friends = FriendsDetails.Deserialize("v,2,x,v,7,Bob,x,x,10,x,Offline");

            // The serialized list's first slot is empty; the lookup by 7 must still reach the
            // entry that follows it.
            Assert.Equal("Bob", friends.GetFriendName(7));
        }

        [Fact]
        public void UrlEncodingEscapesUtf8BytesAndADownloadKeepsAllItsContent()
        {
            // The string's last character is U+00E9, whose UTF-8 bytes are C3 A9, so each of those
            // bytes must be escaped on its own.
            Assert.Equal("caf%C3%A9", HttpHelpers.UrlEncode("caf\u00e9"));

            // 300 × 1024 single-byte characters, so the whole length must come back and nothing be
            // cut off at a buffer boundary.
            string text = new string('a', 300 * 1024);
            Assert.Equal(text.Length, HttpHelpers.DownloadContent(new MemoryStream(Encoding.UTF8.GetBytes(text))).Length);
            // The bytes FE FF open a big-endian UTF-16 stream, so the two following byte pairs
            // decode to "Hi", and the test expects the byte order mark kept as its U+FEFF
            // character.
            Assert.Equal("\uFEFFHi", HttpHelpers.DownloadContent(new MemoryStream(new byte[] { 0xfe, 0xff, 0, (byte)'H', 0, (byte)'i' })));
        }

        [Fact]
        public void AnAdvisorsPercentGivesTheExactBonus()
        {
            // Worked case: 20 percent of the 50 points in slot 0 gives exactly 10 bonus points.
            var experience = new ArmyExperience { HasAssociatedMilitaryAdvisor = true, MilitaryAdvisorBonusPercent = 20 };
            experience.ExperiencePoints[0] = 50;

            Assert.Equal(10, experience.AdvisorBonusExperiencePoints);
        }

        [Fact]
        public void ANewTrackerRecordsTheRankOfItsFirstDuelWins()
        {
            var tracker = new BattleStatsTracker();
            CompletedBattleInfo duel = CompletedBattleInfo.DeserializeForClient(new StringReader("v,Duel,Duel,PVP,True,False,Normal,False,False,False,10,2,0,x\n"));
            // The same duel is recorded twice with a rank of 12 each time, the second argument
            // changing from 0 to 1. The serialized output must then end with the pair "12 2"
            // written twice.
            tracker.UpdateCompletedBattleDetails(null, duel, new PVPRank(12, 0), null);
            tracker.UpdateCompletedBattleDetails(null, duel, new PVPRank(12, 1), null);
            var stats = new StringWriter();
            tracker.Serialize(stats);

            Assert.EndsWith(" 12 2 12 2 ", stats.ToString());
        }

        [Fact]
        public void ALanguageWithoutItsOwnTableShowsTheEnglishText()
        {
            var english = new LanguageManager(Language.English, null);
            var french = new LanguageManager(Language.French, null);

            // A French manager with no table of its own must give the same text as the English one
            // for the same ID.
            Assert.Equal(english.GetLocalizedString(LocalizedStringID.Grass_Name), french.GetLocalizedString(LocalizedStringID.Grass_Name));
        }

        [Fact]
        public void ChangingOrRemovingAPowerMarksTheArmyForSaving()
        {
            var config = new MilitaryConfig();
            config.AddPowerToAvailablePowers(new MilitaryConfig.PowerConfig { Type = PowerType.ShieldWall, Rank = 2 });
            config.AddPowerToAssignedPowers(new MilitaryConfig.PowerConfig { Type = PowerType.ShieldWall, Rank = 2 });

            // Dirty is cleared before each call, so each assertion proves that this call on its
            // own set the flag.
            config.Dirty = false;
            // The power is in both lists at rank 2, so moving it to rank 3 is a real change and
            // must report true.
            Assert.True(config.SetPowerRank(PowerType.ShieldWall, 3));
            Assert.True(config.Dirty);
            config.Dirty = false;
            config.RemovePowerFromAssignedPowers(PowerType.ShieldWall);
            Assert.True(config.Dirty);
            config.Dirty = false;
            config.RemovePowerFromAvailablePowers(PowerType.ShieldWall);
            Assert.True(config.Dirty);
        }

        [Fact]
        public void ATutorialWithNoSectionYetHasNoFlowingAdvisorPanel()
        {
            // IdleTutorial's Initialise starts no section, so there is no next advisor panel that
            // could flow.
            Assert.False(new IdleTutorial().NextAdvisorPanelIsFlowing);
        }

        /// <summary>
        /// A tutorial built on a null argument whose Initialise returns Continue and reads nothing
        /// from the reader.
        /// </summary>
        private class IdleTutorial : SharedRealmTutorial
        {
            public IdleTutorial() : base(null) {}

            public override TutorialState Initialise(TextReader reader)
            {
                return TutorialState.Continue;
            }
        }

        /// <summary>
        /// A TestRealm whose MilitaryConfig is a fresh empty one, so units can be added before an
        /// objective reads them.
        /// </summary>
        private class UnitRealm : TestRealm
        {
            public UnitRealm()
            {
                MilitaryConfig = new MilitaryConfig();
            }
        }
    }
}
