/*
 * Static calculations for battle results. RewardBonusChance sums a medal value over units,
 * PvEBattleDifficulty derives difficulty from the two army ranks, and CalculateExperience fills an
 * ArmyExperience from the outcome. CalculateExperience also adds the resulting total to the
 * Experience of units in the passed MilitaryConfig, so every call awards experience again.
 */
using System;
using KingdomsBattle;

namespace KingdomsBattle
{
	public static class BattleStats
	{
		public static double RewardBonusChance(ArmyModel clientArmy, MilitaryConfig militaryConfig)
		{
			double result = 0;
			// Units without a config entry and artillery are skipped. Each medal value is divided
			// by 100, so two units holding 5 add 0.1.
			foreach(UnitModel unit in clientArmy.Units)
			{
				MilitaryConfig.Unit unitConfig = militaryConfig.GetUnit(unit.MilitaryConfigID);
				if (unitConfig == null) continue;
				if (!unit.IsArtillery)
					result += (float) (unit.GetEquipmentValue(EquipmentItemType.StAndrewMedal) / Fixed32.OneHundred);
			}
			return result;
		}

		public static DifficultyType PvEBattleDifficulty(int yourArmyRank, string missionName, BattleSystemSetup battleSystemSettings)
		{
			BattleSystemSetup.MissionSetup missionData = battleSystemSettings.GetMission(missionName);
			// Without mission data, the enemy is taken as two ranks below the player.
			int enemyRank = missionData == null ? yourArmyRank - 2 : missionData.ArmyRank;
			return battleSystemSettings.GetMissionDifficulty(yourArmyRank, enemyRank);
		}
		
		public static ArmyExperience CalculateExperience(bool clientWon, bool clientSurrendered, bool opponentSurrendered, DifficultyType difficulty, MilitaryConfig militaryConfig, ArmyModel clientArmy, int clientDeadUnitCount, int enemyDeadUnitCount, bool isDuelBattle, bool isTutorialBattle, bool initialFirstBlood, int unitXPMultiplier, BattleSystemSetup battleSystemSettings)
		{
			// A multiplier of 1 yields a 0% first-blood bonus, and 2 yields 100%.
			ArmyExperience result = new ArmyExperience()
			{
				Won = clientWon,
				Surrendered = clientSurrendered,
				MilitaryAdvisorBonusPercent = battleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Military),
				InitialFirstBlood = initialFirstBlood,
				FirstBloodBonusPercent = 100 * (unitXPMultiplier - 1),
				HasAssociatedMilitaryAdvisor = militaryConfig.Advisor,
				Difficulty = difficulty
			};
			// Counts and points stay zero when the difficulty value is 0 or the client
			// surrendered.
			if ((int) difficulty > 0 && !clientSurrendered)
			{
				// A win sets exactly one victory slot: Normal maps to Easy, Challenging to Medium,
				// and anything above to Hard. A loss sets Defeat instead.
				result.ExperienceCounts[(int) ExperienceType.EasyVictory] = clientWon && difficulty == DifficultyType.Normal ? 1 : 0;
				result.ExperienceCounts[(int) ExperienceType.MediumVictory] = clientWon && difficulty == DifficultyType.Challenging ? 1 : 0;
				result.ExperienceCounts[(int) ExperienceType.HardVictory] = clientWon && (int) difficulty > (int)DifficultyType.Challenging ? 1 : 0;
				result.ExperienceCounts[(int) ExperienceType.Defeat] = clientWon ? 0 : 1;
				result.ExperienceCounts[(int) ExperienceType.EnemyUnitKilled] = enemyDeadUnitCount;
				result.ExperienceCounts[(int) ExperienceType.NoUnitsLost] = clientDeadUnitCount == 0 ? 1 : 0;
				result.ExperienceCounts[(int) ExperienceType.HumanOpponent] = isDuelBattle ? 1 : 0;
				result.ExperienceCounts[(int) ExperienceType.EnemyFled] = opponentSurrendered ? 1 : 0;
	
				// Points per category are the configured value times the count; for example, 5
				// kills at 10 each give 50.
				for (int i = 0; i < result.ExperienceCounts.Length; i++)
					result.ExperiencePoints[i] = battleSystemSettings.ExperiencePoints[i] * result.ExperienceCounts[i];
			}

			if (isTutorialBattle && clientWon)
			{
				MilitaryConfig.Unit swordsmenConfig = null;
				foreach(UnitModel unit in clientArmy.Units)
				{
					MilitaryConfig.Unit unitConfig = militaryConfig.GetUnit(unit.MilitaryConfigID);
					if (unitConfig != null && unitConfig.Type == UnitType.Swordsmen)
					{
						swordsmenConfig = unitConfig;
						break; // indirectly assume only one swordsman will be present in the tutorial battle. If there's two we'll just take the first.
					}
				}
				
				if (swordsmenConfig != null)
				{
					// In a tutorial win, the victory slot that was set becomes worth one Attack
					// upgrade for the first swordsmen found, replacing the configured victory
					// points.
					int experienceCost = battleSystemSettings.GetUpgradeStatExperienceCost(swordsmenConfig, StatType.Attack);
					result.ExperiencePoints[(int) ExperienceType.EasyVictory] = result.ExperienceCounts[(int) ExperienceType.EasyVictory] * experienceCost;
					result.ExperiencePoints[(int) ExperienceType.MediumVictory] = result.ExperienceCounts[(int) ExperienceType.MediumVictory] * experienceCost;
					result.ExperiencePoints[(int) ExperienceType.HardVictory] = result.ExperienceCounts[(int) ExperienceType.HardVictory] * experienceCost;
				}
			}
			
			foreach(UnitModel unit in clientArmy.Units)
			{
				MilitaryConfig.Unit unitConfig = militaryConfig.GetUnit(unit.MilitaryConfigID);
				if (unit.IsReserve || unitConfig == null) continue;
				
				float xpMultiplierFromStGeorgeMedal = 1.0f + unit.GetEquipmentValue(EquipmentItemType.StGeorgeMedal) / 100.0f;
				float xpMultiplierFromMasters = 1.0f + (unitConfig.MasterEffectType == MasterEffectType.IncreaseUnitXPFromBattles ? battleSystemSettings.GetMasterDetailsByEffect(unitConfig.MasterEffectType).EffectValue / 100.0f : 0.0f);
				// Every non-reserve unit with a config gains the whole total, scaled by its medal
				// and master multipliers and rounded up, then capped. For example, a total of 100
				// with a medal value of 50 adds 150.
				unitConfig.Experience += (int)Math.Ceiling(result.TotalExperiencePoints * xpMultiplierFromStGeorgeMedal * xpMultiplierFromMasters);
				unitConfig.Experience = Math.Min(unitConfig.Experience, battleSystemSettings.ExperienceCap);
			}
			return result;
		}
	}
}
