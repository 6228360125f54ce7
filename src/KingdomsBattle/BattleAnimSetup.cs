namespace KingdomsBattle
{
	/// <summary>
	/// The soldiers' animation groups, by BattleAnimGroupType. Text form: "x" for null, otherwise
	/// "v", the group count and each group (see BattleAnimGroup).
	/// </summary>
	public class BattleAnimSetup
	{
		public BattleAnimGroup[] Groups = new BattleAnimGroup[0];

		public static string Serialize(BattleAnimSetup o)
		{
			if (o == null) return "x";
			var r = "v," + o.Groups.Length;
			foreach (BattleAnimGroup g in o.Groups) r += "," + BattleAnimGroup.Serialize(g);
			return r;
		}

		public static BattleAnimSetup Deserialize(string s)
		{
			var words = s.Trim().Split(',');
			var i = 0;
			if (words[i++] == "x") return null;
			var o = new BattleAnimSetup { Groups = new BattleAnimGroup[int.Parse(words[i++])] };
			for (int j = 0; j < o.Groups.Length; j++) o.Groups[j] = BattleAnimGroup.Deserialize(words, ref i);
			return o;
		}

		/// <summary>
		/// Null for a group the setup does not hold (and for None).
		/// </summary>
		public BattleAnimGroup GetGroup(BattleAnimGroupType groupType)
		{
			return (int)groupType < Groups.Length ? Groups[(int)groupType] : null;
		}
	}
}
