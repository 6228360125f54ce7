namespace KingdomsBattle {

/// <summary>
/// Settings of the computer player, in msec and percent. The text form is that of the other
/// simulation setups: "x" for null, otherwise "v" and every field in order.
/// </summary>
[System.Serializable]
public class BattleSimulationAISetup {
	#region Serialization

	const string Comma = ",";

	public static string Serialize(BattleSimulationAISetup o) {
		if (o == null) return "x";
		var r = "v" + Comma;
		r += o.ThinkIntervalMsec + Comma;
		r += o.PowerUseChancePercent + Comma;
		r += o.ChargeBoostChancePercent + Comma;
		r += o.ArtilleryFireChancePercent + Comma;
		return r.Substring(0, r.Length - 1);
	}

	public static BattleSimulationAISetup Deserialize(string s) {
		var words = s.Trim().Split(',');
		var i = 0;
		return Deserialize(words, ref i);
	}

	public static BattleSimulationAISetup Deserialize(string[] words, ref int i) {
		if (words[i++] == "x") return null;
		var o = new BattleSimulationAISetup();
		o.ThinkIntervalMsec = int.Parse(words[i++]);
		o.PowerUseChancePercent = int.Parse(words[i++]);
		o.ChargeBoostChancePercent = int.Parse(words[i++]);
		o.ArtilleryFireChancePercent = int.Parse(words[i++]);
		return o;
	}

	#endregion

	public int ThinkIntervalMsec = 1000; // the AI looks at the battle this often
	public int PowerUseChancePercent = 20; // chance per look to use a ready power
	public int ChargeBoostChancePercent = 50; // chance per look to boost a charge in its perfect window
	public int ArtilleryFireChancePercent = 50; // chance per look to fire a ready artillery

	public Fixed32 ThinkInterval { get { return (Fixed32)ThinkIntervalMsec / Fixed32.OneThousand; } }
}

} // eof namespace KingdomsBattle
