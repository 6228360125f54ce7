namespace KingdomsBattle {

/// <summary>
/// Charge settings, kept as plain integers in cm and percent. The text form is that of the other
/// simulation setups: "x" for null, otherwise "v" and every field in order.
/// </summary>
[System.Serializable]
public class BattleSimulationChargeSetup {
	#region Serialization

	const string Comma = ",";

	public static string Serialize(BattleSimulationChargeSetup o) {
		if (o == null) return "x";
		var r = "v" + Comma;
		r += o.ChargeStartDistanceCm + Comma;
		r += o.PerfectBoostWindowPercent + Comma;
		r += o.AverageBoostWindowPercent + Comma;
		r += o.PerfectBoostPercent + Comma;
		r += o.AverageBoostPercent + Comma;
		r += o.MissedBoostPercent + Comma;
		r += o.CavalryChargeBonusPercent + Comma;
		return r.Substring(0, r.Length - 1);
	}

	public static BattleSimulationChargeSetup Deserialize(string s) {
		var words = s.Trim().Split(',');
		var i = 0;
		return Deserialize(words, ref i);
	}

	public static BattleSimulationChargeSetup Deserialize(string[] words, ref int i) {
		if (words[i++] == "x") return null;
		var o = new BattleSimulationChargeSetup();
		o.ChargeStartDistanceCm = int.Parse(words[i++]);
		o.PerfectBoostWindowPercent = int.Parse(words[i++]);
		o.AverageBoostWindowPercent = int.Parse(words[i++]);
		o.PerfectBoostPercent = int.Parse(words[i++]);
		o.AverageBoostPercent = int.Parse(words[i++]);
		o.MissedBoostPercent = int.Parse(words[i++]);
		o.CavalryChargeBonusPercent = int.Parse(words[i++]);
		return o;
	}

	#endregion

	public int ChargeStartDistanceCm = 1500; // a melee unit this close to its enemy starts running
	public int PerfectBoostWindowPercent = 20; // boost pressed in the last 20% of the run is perfect
	public int AverageBoostWindowPercent = 50; // in the last 50% average, earlier missed
	public int PerfectBoostPercent = 50; // charge value bonus of each quality
	public int AverageBoostPercent = 25;
	public int MissedBoostPercent = 0;
	public int CavalryChargeBonusPercent = 50; // cavalry hits harder when charging

	public Fixed32 ChargeStartDistance { get { return (Fixed32)ChargeStartDistanceCm / Fixed32.OneHundred; } }

	/// <summary>
	/// The quality of a boost pressed with the given fraction (0 to 1) of the run still ahead.
	/// </summary>
	public ChargeQualityType GetBoostQuality(Fixed32 remainingFraction) {
		if (remainingFraction * Fixed32.OneHundred <= PerfectBoostWindowPercent) return ChargeQualityType.Perfect;
		if (remainingFraction * Fixed32.OneHundred <= AverageBoostWindowPercent) return ChargeQualityType.Average;
		return ChargeQualityType.Missed;
	}

	public int GetBoostPercent(ChargeQualityType quality) {
		return quality == ChargeQualityType.Perfect ? PerfectBoostPercent : quality == ChargeQualityType.Average ? AverageBoostPercent : MissedBoostPercent;
	}
}

} // eof namespace KingdomsBattle
