/*
 * Fills the end-of-battle experience panel from an ArmyExperience. Show sets the title from the
 * outcome and builds two newline-joined strings in step through AddLine, so each name lines up
 * with its points in the two side-by-side labels; then it sets the total and shows the panel. A
 * surrendered or easy battle gets one explanatory line in place of the breakdown. The labels are
 * found once in the constructor, and the close button forwards to the victory phase.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel listing the experience the battle earned: one line per experience type that
	/// counted ("Names" and "Points" labels side by side), the advisor and first blood bonuses,
	/// and the total. "CloseButton" tells the victory phase that the player is done.
	/// </summary>
	public class StatisticsBattlePanel : BattlePanel
	{
		private readonly UILabel m_titleLabel;
		private readonly UILabel m_namesLabel;
		private readonly UILabel m_pointsLabel;
		private readonly UILabel m_totalLabel;

		public StatisticsBattlePanel(ClientBattleVictoryPhase victoryPhase, GameObject panelObject) : base(panelObject)
		{
			// The experience heading is fixed text, so it is set once and not kept, while the
			// title changes with the outcome in Show.
			InitialiseLabel("ExperienceTitle", LocalizedStringID.Experience_Title);
			m_titleLabel = InitialiseLabel("Title");
			m_namesLabel = InitialiseLabel("Names");
			m_pointsLabel = InitialiseLabel("Points");
			m_totalLabel = InitialiseLabel("Total");
			InitialiseButton("CloseButton", button => victoryPhase.OnStatPanelCloseButtonClicked());
		}

		public void Show(bool won, ArmyExperience experience, int advisorEffectPercent)
		{
			m_titleLabel.text = LanguageManager.GetLocalizedString(won ? LocalizedStringID.Battle_Victory : LocalizedStringID.Battle_Defeat);

			string names = string.Empty;
			string points = string.Empty;
			// Surrender is checked before easy difficulty. Both cases leave the points column
			// empty, so only the total label carries a number.
			if (experience.Surrendered)
			{
				names = LanguageManager.GetLocalizedString(LocalizedStringID.Experience_NoEXP_Surrendered);
			}
			else if (experience.Difficulty == DifficultyType.Easy)
			{
				names = LanguageManager.GetLocalizedString(LocalizedStringID.Experience_NoEXP_EasyBattle);
			}
			else
			{
				// ExperienceCounts and ExperiencePoints are indexed by the same ExperienceType
				// value; types with a zero count get no line.
				for (int i = 0; i < (int)ExperienceType.Count; i++)
				{
					if (experience.ExperienceCounts[i] > 0)
					{
						string name = LanguageManager.GetLocalizedString(ExperienceStringID((ExperienceType)i, experience.Difficulty));
						// Counted lines such as units killed show how many.
						AddLine(ref names, ref points, experience.ExperienceCounts[i] > 1 ? name + " x" + experience.ExperienceCounts[i] : name, experience.ExperiencePoints[i]);
					}
				}
				// The advisor line appears whenever an advisor is attached, even with a zero
				// bonus, while first blood needs positive points.
				if (experience.HasAssociatedMilitaryAdvisor)
				{
					AddLine(ref names, ref points, LanguageManager.GetLocalizedString(LocalizedStringID.Experience_MilitaryAdvisor) + " +" + advisorEffectPercent + "%", experience.AdvisorBonusExperiencePoints);
				}
				if (experience.FirstBloodBonusExperiencePoints > 0)
				{
					AddLine(ref names, ref points, LanguageManager.GetLocalizedString(LocalizedStringID.Experience_First_Blood), experience.FirstBloodBonusExperiencePoints);
				}
			}

			m_namesLabel.text = names;
			m_pointsLabel.text = points;
			m_totalLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Experience_Total) + " " + experience.TotalExperiencePoints;
			base.Show();
		}

		private static void AddLine(ref string names, ref string points, string name, int value)
		{
			// The separator goes only between entries: the first call gives "A", the second
			// "A\nB". Names and points always gain a line together, which keeps row k of both
			// labels matched.
			names += (names.Length > 0 ? "\n" : string.Empty) + name;
			points += (points.Length > 0 ? "\n" : string.Empty) + value;
		}

		/// <summary>
		/// The three victory types all read as the victory of the battle's difficulty.
		/// </summary>
		private static LocalizedStringID ExperienceStringID(ExperienceType type, DifficultyType difficulty)
		{
			switch (type)
			{
				case ExperienceType.EasyVictory:
				case ExperienceType.MediumVictory:
				case ExperienceType.HardVictory:
					// Offsets from the easy victory string by the difficulty's integer value, so
					// the text follows the battle's difficulty rather than the victory type. This
					// counts on the victory IDs following one another in DifficultyType order.
					return LocalizedStringID.Experience_Victory_Easy + (int)difficulty;
				case ExperienceType.EnemyUnitKilled: return LocalizedStringID.Experience_EnemyUnitsKilled;
				case ExperienceType.NoUnitsLost: return LocalizedStringID.Experience_NoUnitsLost;
				case ExperienceType.EnemyFled: return LocalizedStringID.Experience_OpponentFled;
				case ExperienceType.HumanOpponent: return LocalizedStringID.Experience_HumanOpponent;
				// Any type not listed falls back to the defeat string.
				default: return LocalizedStringID.Battle_Defeat;
			}
		}
	}
}
