using UnityEngine;

namespace KingdomsBattle {

/// <summary>
/// Tuning values for the battle simulation, kept as plain integers in cm, msec, percent, degrees or
/// meters so they stay exact; the derived getters below turn them into Fixed32 quantities.
/// </summary>
[System.Serializable]
public class BattleSimulationGlobalSetup {
	#region Serialization

	const string Comma = ",";

	/// <summary>
	/// Writes "x" for null, otherwise "v" then every field in a fixed order. Deserialize reads
	/// fields positionally in the same order, so adding, removing or reordering a field must be
	/// mirrored there.
	/// </summary>
	public static string Serialize(BattleSimulationGlobalSetup o) {
		// A lone "x" marks null so Deserialize can return null without reading further words.
		if (o == null) return "x";
		var r = "v" + Comma;
		r += o.TimestepMsec + Comma;
		r += o.FastVictoryTime + Comma;
		r += o.BattlefieldLength + Comma;
		r += o.BattlefieldWidth + Comma;
		r += o.ArmyDistance + Comma;
		r += o.ArmyMarchSpeedCm + Comma;
		r += o.ArmyIdleTime + Comma;
		r += o.ArmyFrontlineMarchDistance + Comma;
		r += o.ArmyOtherlineMarchDistance + Comma;
		r += o.UnitDistanceX + Comma;
		r += o.UnitDistanceY + Comma;
		r += o.UnitSizeX + Comma;
		r += o.UnitSizeY + Comma;
		r += o.UnitChangeSlotMoveSpeed + Comma;
		r += o.UnitMoveAccelerationCm + Comma;
		r += o.UnitChargeSpeedCm + Comma;
		r += o.UnitChargeMinDistanceCm + Comma;
		r += o.SoldierRadiusCm + Comma;
		r += o.SoldierRadiusSlotChangeCm + Comma;
		r += o.SoldierRadiusRegroupCm + Comma;
		r += o.SoldierRadiusChargeCm + Comma;
		r += o.SoldierRadiusMeleeCm + Comma;
		r += o.SoldierRadiusSpeedCm + Comma;
		r += o.SoldierRadiusSpeedDyingCm + Comma;
		r += o.SoldierRotationSpeed + Comma;
		r += o.SoldierMoveAccelerationCm + Comma;
		r += o.SoldierJogSpeedCm + Comma;
		r += o.SoldierRunSpeedCm + Comma;
		r += o.SoldierMeleeFightDistanceCm + Comma;
		r += o.SoldierMeleeMaxEnemyCountVsInfantry + Comma;
		r += o.SoldierMeleeMoveRotationSpeed + Comma;
		r += o.SoldierMeleeFightRotationSpeed + Comma;
		r += o.SoldierMeleeKillChanceRollTimeMsec + Comma;
		r += o.SoldierActionShortenTimeMsec + Comma;
		r += o.SoldierActionSpeedVariationPercent + Comma;
		r += o.SoldierFightenedFleeCheckDelayTime + Comma;
		r += o.SoldierMeleeMaxEnemyCountVsCavalry + Comma;
		r += o.SoldierDeadKeepChancePercent + Comma;
		r += o.CavalryMoveAccelerationCm + Comma;
		r += o.CavalryRotationSpeed + Comma;
		r += o.CavalryMeleeFightDistanceCm + Comma;
		r += o.CavalryMeleeMoveRotationSpeed + Comma;
		r += o.CavalryMeleeSlot1Angle + Comma;
		r += o.CavalryMeleeSlot2Angle + Comma;
		r += o.TimeToTired + Comma;
		r += o.TiredPowersTimesSlow + Comma;
		// Drops the trailing comma left by the last field.
		return r.Substring(0, r.Length - 1);
	}

	public static BattleSimulationGlobalSetup Deserialize(string s) {
		// Values hold no commas of their own, so a plain split recovers the fields; the Trim keeps
		// a trailing newline out of the last number.
		var words = s.Trim().Split(',');
		var i = 0;
		return Deserialize(words, ref i);
	}

	/// <summary>
	/// Reads from words starting at i and leaves i just past the last field consumed, so several
	/// objects can be read in turn from one word array. A short array throws
	/// IndexOutOfRangeException, and a non-integer word throws FormatException.
	/// </summary>
	public static BattleSimulationGlobalSetup Deserialize(string[] words, ref int i) {
		// The leading marker is skipped without being checked, so any word other than "x" is taken
		// as the start of a record.
		if (words[i++] == "x") return null;
		var o = new BattleSimulationGlobalSetup();
		o.TimestepMsec = int.Parse(words[i++]);
		o.FastVictoryTime = int.Parse(words[i++]);
		o.BattlefieldLength = int.Parse(words[i++]);
		o.BattlefieldWidth = int.Parse(words[i++]);
		o.ArmyDistance = int.Parse(words[i++]);
		o.ArmyMarchSpeedCm = int.Parse(words[i++]);
		o.ArmyIdleTime = int.Parse(words[i++]);
		o.ArmyFrontlineMarchDistance = int.Parse(words[i++]);
		o.ArmyOtherlineMarchDistance = int.Parse(words[i++]);
		o.UnitDistanceX = int.Parse(words[i++]);
		o.UnitDistanceY = int.Parse(words[i++]);
		o.UnitSizeX = int.Parse(words[i++]);
		o.UnitSizeY = int.Parse(words[i++]);
		o.UnitChangeSlotMoveSpeed = int.Parse(words[i++]);
		o.UnitMoveAccelerationCm = int.Parse(words[i++]);
		o.UnitChargeSpeedCm = int.Parse(words[i++]);
		o.UnitChargeMinDistanceCm = int.Parse(words[i++]);
		o.SoldierRadiusCm = int.Parse(words[i++]);
		o.SoldierRadiusSlotChangeCm = int.Parse(words[i++]);
		o.SoldierRadiusRegroupCm = int.Parse(words[i++]);
		o.SoldierRadiusChargeCm = int.Parse(words[i++]);
		o.SoldierRadiusMeleeCm = int.Parse(words[i++]);
		o.SoldierRadiusSpeedCm = int.Parse(words[i++]);
		o.SoldierRadiusSpeedDyingCm = int.Parse(words[i++]);
		o.SoldierRotationSpeed = int.Parse(words[i++]);
		o.SoldierMoveAccelerationCm = int.Parse(words[i++]);
		o.SoldierJogSpeedCm = int.Parse(words[i++]);
		o.SoldierRunSpeedCm = int.Parse(words[i++]);
		o.SoldierMeleeFightDistanceCm = int.Parse(words[i++]);
		o.SoldierMeleeMaxEnemyCountVsInfantry = int.Parse(words[i++]);
		o.SoldierMeleeMoveRotationSpeed = int.Parse(words[i++]);
		o.SoldierMeleeFightRotationSpeed = int.Parse(words[i++]);
		o.SoldierMeleeKillChanceRollTimeMsec = int.Parse(words[i++]);
		o.SoldierActionShortenTimeMsec = int.Parse(words[i++]);
		o.SoldierActionSpeedVariationPercent = int.Parse(words[i++]);
		o.SoldierFightenedFleeCheckDelayTime = int.Parse(words[i++]);
		o.SoldierMeleeMaxEnemyCountVsCavalry = int.Parse(words[i++]);
		o.SoldierDeadKeepChancePercent = int.Parse(words[i++]);
		o.CavalryMoveAccelerationCm = int.Parse(words[i++]);
		o.CavalryRotationSpeed = int.Parse(words[i++]);
		o.CavalryMeleeFightDistanceCm = int.Parse(words[i++]);
		o.CavalryMeleeMoveRotationSpeed = int.Parse(words[i++]);
		o.CavalryMeleeSlot1Angle = int.Parse(words[i++]);
		o.CavalryMeleeSlot2Angle = int.Parse(words[i++]);
		o.TimeToTired = int.Parse(words[i++]);
		o.TiredPowersTimesSlow = int.Parse(words[i++]);
		return o;	
	}

	#endregion

	public int TimestepMsec = 20;
	public int FastVictoryTime = 180; // battle length in timesteps when fast victory is on
	public int BattlefieldLength = 110; // in meters
	public int BattlefieldWidth = 50; // in meters

	/// <summary>
	/// Serves only as a visual divider between groups of settings; it is neither serialized nor
	/// deserialized.
	/// </summary>
	public string __________ = string.Empty; // separator
	public int ArmyDistance = 60; // in meters, distance between army sides
	public int ArmyMarchSpeedCm = 80; // walking speed in centimeters per second
	public int ArmyIdleTime = 3; // wait time before start engaged in combat in seconds
	public int ArmyFrontlineMarchDistance = 20; // in meters, distance covered by front lines to be able to attack
	public int ArmyOtherlineMarchDistance = 25; // in meters, distance covered by other (not front) lines to be able to attack

	public string ___________ = string.Empty;
	public int UnitDistanceX = 8; // in meters
	public int UnitDistanceY = 8; // in meters
	public int UnitSizeX = 5; // in soldiers
	public int UnitSizeY = 5; // in soldiers
	public int UnitChangeSlotMoveSpeed = 4; // in meters per second
	public int UnitMoveAccelerationCm = 100; // in centimetre per second^2
	public int UnitChargeSpeedCm = 160; // run speed in cm/s
	public int UnitChargeMinDistanceCm = 300; // min dist in cm

	public string ____________ = string.Empty;
	public int SoldierRadiusCm = 40; // in cm
	public int SoldierRadiusSlotChangeCm = 40; // in cm
	public int SoldierRadiusRegroupCm = 40; // in cm
	public int SoldierRadiusChargeCm = 40; // in cm
	public int SoldierRadiusMeleeCm = 40; // in cm
	public int SoldierRadiusSpeedCm = 40; // in cm
	public int SoldierRadiusSpeedDyingCm = 40; // in cm
	public int SoldierRotationSpeed = 120; // in degrees per second
	public int SoldierMoveAccelerationCm = 100; // in centimetre per second^2
	public int SoldierJogSpeedCm = 120; // run speed in centimeters per second
	public int SoldierRunSpeedCm = 150; // run speed in centimeters per second
	public int SoldierMeleeFightDistanceCm = 180; // straight sword length
	public int SoldierMeleeMaxEnemyCountVsInfantry = 4; // number of enemy sons to be attacked simultaneously vs infantry
	public int SoldierMeleeMoveRotationSpeed = 180; // in degrees per second
	public int SoldierMeleeFightRotationSpeed = 90; // in degrees per second
	public int SoldierMeleeKillChanceRollTimeMsec = 2000; // should be longer than single attack animation length (in milliseconds)
	public int SoldierActionShortenTimeMsec = 300;
	public int SoldierActionSpeedVariationPercent = 5;
	public int SoldierFightenedFleeCheckDelayTime = 5; // in seconds, e.g. how long being attacked before taking flee chance into account
	public int SoldierMeleeMaxEnemyCountVsCavalry = 3; // number of enemy sons to be attacked simultaneously vs cavalry
	public int SoldierDeadKeepChancePercent = 20;

	public string _____________ = string.Empty;
	public int CavalryMoveAccelerationCm = 100; // in centimetre per second^2
	public int CavalryRotationSpeed = 180; // in degrees per second
	public int CavalryMeleeFightDistanceCm = 150; // straight sword length
	public int CavalryMeleeMoveRotationSpeed = 180; // in degrees per second
	public int CavalryMeleeSlot1Angle = 45; // in degrees, first enemy slot angle
	public int CavalryMeleeSlot2Angle = 120; // in degrees, second enemy slot angle

	public string ______________ = string.Empty;
	public int TimeToTired = 300; // in seconds, how much time since battle start before tired penalty appears
	public int TiredPowersTimesSlow = 3; // during tired penalty unit abilities, timekeepers and animation times are multiplied by this

	
	/// <summary>
	/// For example, 20 ms gives 0.02 seconds per step.
	/// </summary>
	public double TimestepAsDouble { get { return TimestepMsec / 1000.0; } }
	/// <summary>
	/// The cast comes before the division so the result keeps its fraction; 20 ms gives 0.02 as
	/// Fixed32.
	/// </summary>
	public Fixed32 TimestepAsFixed32 { get { return (Fixed32)TimestepMsec / Fixed32.OneThousand; } }
	/// <summary>
	/// Integer division: 20 ms gives 50 steps per second, but a step that does not divide 1000,
	/// such as 30 ms, rounds down to 33. A TimestepMsec of 0 throws DivideByZeroException.
	/// </summary>
	public int TimestepsPerSecond { get { return 1000 / TimestepMsec; } }

	/// <summary>
	/// Converts cm/s to m/s: 80 becomes 0.8.
	/// </summary>
	public Fixed32 ArmyMarchSpeed { get { return (Fixed32)ArmyMarchSpeedCm / Fixed32.OneHundred; } }

	public Fixed32 UnitMoveAcceleration { get { return (Fixed32)UnitMoveAccelerationCm / Fixed32.OneHundred; } }
	public Fixed32 UnitChargeSpeed { get { return (Fixed32)UnitChargeSpeedCm / Fixed32.OneHundred; } }
	public Fixed32 UnitChargeMinDistance { get { return (Fixed32)UnitChargeMinDistanceCm / Fixed32.OneHundred; } }

	/// <summary>
	/// Every radius is stored in cm and returned in meters, so 40 becomes 0.4.
	/// </summary>
	public Fixed32 SoldierRadius { get { return (Fixed32)SoldierRadiusCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusSlotChange { get { return (Fixed32)SoldierRadiusSlotChangeCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusRegroup { get { return (Fixed32)SoldierRadiusRegroupCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusCharge { get { return (Fixed32)SoldierRadiusChargeCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusMelee { get { return (Fixed32)SoldierRadiusMeleeCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusSpeed { get { return (Fixed32)SoldierRadiusSpeedCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierRadiusSpeedDying { get { return (Fixed32)SoldierRadiusSpeedDyingCm / Fixed32.OneHundred; } }

	public Fixed32 SoldierRunSpeed { get { return (Fixed32)SoldierRunSpeedCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierJogSpeed { get { return (Fixed32)SoldierJogSpeedCm / Fixed32.OneHundred; } }
	public Fixed32 SoldierMeleeFightDistance { get { return (Fixed32)SoldierMeleeFightDistanceCm / Fixed32.OneHundred; } }
	public Fixed32 CavalryMeleeFightDistance { get { return (Fixed32)CavalryMeleeFightDistanceCm / Fixed32.OneHundred; } }
	/// <summary>
	/// Milliseconds become seconds: 2000 becomes 2.
	/// </summary>
	public Fixed32 SoldierMeleeKillChanceRollTime { get { return (Fixed32)SoldierMeleeKillChanceRollTimeMsec / Fixed32.OneThousand; } }
	public Fixed32 SoldierActionShortenTime { get { return (Fixed32)SoldierActionShortenTimeMsec / Fixed32.OneThousand; } }
	/// <summary>
	/// Percent becomes a fraction: 5 becomes 0.05.
	/// </summary>
	public Fixed32 SoldierActionSpeedVariation { get { return (Fixed32)SoldierActionSpeedVariationPercent / Fixed32.OneHundred; } }
	public Fixed32 DeadSoldierKeepChance { get { return (Fixed32)SoldierDeadKeepChancePercent / Fixed32.OneHundred; } }
	
	/// <summary>
	/// Chooses the cavalry or infantry acceleration, then converts cm/s² to m/s²: 100 becomes 1.
	/// </summary>
	public Fixed32 MoveAcceleration(bool isCavalry) { return (Fixed32)(isCavalry ? CavalryMoveAccelerationCm : SoldierMoveAccelerationCm) / Fixed32.OneHundred; } 
}

} // eof namespace KingdomsBattle
