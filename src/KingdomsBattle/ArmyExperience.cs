/*
 * Holds the experience a battle awards: per-category counts and points indexed by ExperienceType,
 * plus the flags and percentages behind the advisor and first-blood bonuses added on top of the
 * summed points. Serialize writes every field as comma-separated text, with each array preceded by
 * its length or -1. Deserialize reads the same order back through a shared word cursor, so the
 * record can sit inside a longer word list.
 */
using System;

namespace KingdomsBattle
{
	public class ArmyExperience
	{
		private const string Comma = ",";

		public DifficultyType Difficulty;
		public bool Won;
		public bool Surrendered;
		public int MilitaryAdvisorBonusPercent;
		public bool InitialFirstBlood;
		public int FirstBloodBonusPercent;

		public bool HasAssociatedMilitaryAdvisor;
		public int[] ExperienceCounts = new int[(int)ExperienceType.Count];
		public int[] ExperiencePoints = new int[(int)ExperienceType.Count];
				
		public int TotalExperiencePoints { get { return this.BaseExperiencePoints + this.FirstBloodBonusExperiencePoints + (this.HasAssociatedMilitaryAdvisor ? this.AdvisorBonusExperiencePoints : 0); }}
		/// <summary>
		/// The bonus is the rounded-up boosted total minus the base, so any fraction adds a whole
		/// point: base 7 at 10% gives ceil(7.7) - 7 = 1.
		/// </summary>
		public int AdvisorBonusExperiencePoints { get { if (this.HasAssociatedMilitaryAdvisor) { int basePoints = this.BaseExperiencePoints; decimal bonusPoints = basePoints * (1.0m + this.MilitaryAdvisorBonusPercent / 100.0m); return (int)Math.Ceiling(bonusPoints) - basePoints; } return 0; }}
		/// <summary>
		/// Computed on base plus advisor bonus, so the two compound: base 100, advisor 10% and
		/// first blood 100% give 10 + 110, a total of 220. There is no bonus on a loss.
		/// </summary>
		public int FirstBloodBonusExperiencePoints { get {if (this.FirstBloodBonusPercent == 0 || !this.Won) { return 0; } int basePoints = this.BaseExperiencePoints + this.AdvisorBonusExperiencePoints; decimal bonusPoints = basePoints * (1.0m + this.FirstBloodBonusPercent / 100.0m); return (int)Math.Ceiling(bonusPoints) - basePoints; }}
		private int BaseExperiencePoints { get { int result = 0; foreach(int expCount in this.ExperiencePoints) result += expCount; return result; }}
		
		public static string Serialize(ArmyExperience o)
		{
			// "x" stands for null, and Deserialize returns null when it reads it.
			if (o == null) return "x";
			string s = "v" + Comma;
			s += o.Difficulty + Comma;
			s += o.Won + Comma;
			s += o.Surrendered + Comma;
			s += o.MilitaryAdvisorBonusPercent + Comma;
			s += o.InitialFirstBlood + Comma;
			s += o.FirstBloodBonusPercent + Comma;
			s += o.HasAssociatedMilitaryAdvisor + Comma;
			if (o.ExperienceCounts == null) s += "-1" + Comma;
			else
			{
				s += o.ExperienceCounts.GetLength (0) + Comma;
				foreach(int expCount in o.ExperienceCounts)
					s += expCount + Comma;
			}
			
			if (o.ExperiencePoints == null) s += "-1" + Comma;
			else
			{
				s += o.ExperiencePoints.GetLength (0) + Comma;
				foreach(int expPts in o.ExperiencePoints)
					s += expPts + Comma;
			}
			
			return s.Substring(0, s.Length - 1);
		}

		public static ArmyExperience Deserialize(string s)
		{
			string[] words = s.Trim().Split(',');
			int index = 0;
			return Deserialize(words, ref index);
		}

		public static ArmyExperience Deserialize(string[] words, ref int i)
		{
			// Consumes the leading marker word. On return, i points just past the last word read;
			// a malformed or short list throws.
			if (words[i++] == "x") return null;

			ArmyExperience result = new ArmyExperience();
			result.Difficulty = (DifficultyType)Enum.Parse(typeof(DifficultyType), words[i++]);
			result.Won = Boolean.Parse(words[i++]);
			result.Surrendered = Boolean.Parse(words[i++]);
			result.MilitaryAdvisorBonusPercent = Int32.Parse(words[i++]);
			result.InitialFirstBlood = Boolean.Parse(words[i++]);
			result.FirstBloodBonusPercent = Int32.Parse(words[i++]);
			result.HasAssociatedMilitaryAdvisor = Boolean.Parse(words[i++]);
			int length = Int32.Parse(words[i++]);
			// A negative length leaves the array from the field initializer in place, so a null
			// array does not come back as null.
			if (length >= 0)
			{
				result.ExperienceCounts = new int[length];
				for(int j = 0; j < length; j++)
				{
					result.ExperienceCounts[j] = Int32.Parse(words[i++]);
				}
			}
			
			length = Int32.Parse(words[i++]);
			if (length >= 0)
			{
				result.ExperiencePoints = new int[length];
				for(int j = 0; j < length; j++)
				{
					result.ExperiencePoints[j] = Int32.Parse(words[i++]);
				}
			}
			return result;
		}
	}
}
