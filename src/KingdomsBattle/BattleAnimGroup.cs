namespace KingdomsBattle
{
	/// <summary>
	/// The animations of one group (a weapon's attacks, a locomotion set...), by animation
	/// category; categories the group does not cover are null.
	/// </summary>
	public class BattleAnimGroup
	{
		/// <summary>
		/// The clips that can play for a category, with their lengths in msec.
		/// </summary>
		public class Category
		{
			public string[] Animations;
			public int[] LengthsMsec;
		}

		public Category[] Categories = new Category[(int)BattleAnimCategoryType.Count];

		/// <summary>
		/// "x" for null; otherwise "v", then per category "x" or "v", the clip count and each clip's
		/// name and length.
		/// </summary>
		public static string Serialize(BattleAnimGroup o)
		{
			if (o == null) return "x";
			var r = "v";
			foreach (Category c in o.Categories)
			{
				if (c == null) { r += ",x"; continue; }
				r += ",v," + c.Animations.Length;
				for (int j = 0; j < c.Animations.Length; j++) r += "," + c.Animations[j] + "," + c.LengthsMsec[j];
			}
			return r;
		}

		public static BattleAnimGroup Deserialize(string[] words, ref int i)
		{
			if (words[i++] == "x") return null;
			var o = new BattleAnimGroup();
			for (int k = 0; k < o.Categories.Length; k++)
			{
				if (words[i++] == "x") continue;
				int n = int.Parse(words[i++]);
				var c = new Category { Animations = new string[n], LengthsMsec = new int[n] };
				for (int j = 0; j < n; j++)
				{
					c.Animations[j] = words[i++];
					c.LengthsMsec[j] = int.Parse(words[i++]);
				}
				o.Categories[k] = c;
			}
			return o;
		}
	}
}
