/*
 * Holds ranged-combat tuning values and turns them into comma-separated text and back. Serialize
 * writes a "v" token, then each field in a fixed order. Each per-weapon RangeTypeSetup is written
 * inline with its own "v", and a null object is written as "x". Deserialize reads the same tokens
 * in the same order through a shared index, so a null nested setup uses just one token. Fields
 * stored in milliseconds or centimetres are exposed as Fixed32 seconds or metres, and the lookup
 * methods pick a per-weapon setup by RangeWeaponType.
 */
using UnityEngine;

namespace KingdomsBattle {

[System.Serializable]
public class BattleSimulationRangeSetup {
	#region Serialization

	const string Comma = ",";

	/// <summary>
	/// Example: with all four weapon setups null and the other fields at their defaults, this gives
	/// "v,x,x,x,x,20,10,10,2333,1000,50,100,400", because the Substring drops the trailing comma.
	/// The field order here must match Deserialize exactly, or values land in the wrong fields.
	/// </summary>
	public static string Serialize(BattleSimulationRangeSetup o) {
		if (o == null) return "x";
		var r = "v" + Comma;
		r += BattleSimulationRangeSetup.RangeTypeSetup.Serialize(o.LongbowSettings) + Comma;
		r += BattleSimulationRangeSetup.RangeTypeSetup.Serialize(o.CompositebowSettings) + Comma;
		r += BattleSimulationRangeSetup.RangeTypeSetup.Serialize(o.CrossbowSettings) + Comma;
		r += BattleSimulationRangeSetup.RangeTypeSetup.Serialize(o.JavelinSettings) + Comma;
		r += o.BallistaArrowSpeed + Comma;
		r += o.MangonelJarSpeed + Comma;
		r += o.TrebuchetRockSpeed + Comma;
		r += o.BallistaFireAnimationLengthMsec + Comma;
		r += o.BallistaFireAnimationBoltTimeMsec + Comma;
		r += o.BallistaArrowKillRadiusInCm + Comma;
		r += o.BallistaArrowMinDistanceInCm + Comma;
		r += o.ScoutRadiusInCm + Comma;
		return r.Substring(0, r.Length - 1);
	}

	/// <summary>
	/// Nested setups read from the same token array, so one split of the whole string is enough.
	/// </summary>
	public static BattleSimulationRangeSetup Deserialize(string s) {
		var words = s.Trim().Split(',');
		var i = 0;
		return Deserialize(words, ref i);
	}

	/// <summary>
	/// Moves i past every token it reads, so a caller embedding this setup in a larger record can
	/// continue from where it stops. The first token is only tested for "x", and any other value
	/// there is skipped unchecked. A non-numeric token makes int.Parse throw, and too few tokens
	/// makes the array index throw.
	/// </summary>
	public static BattleSimulationRangeSetup Deserialize(string[] words, ref int i) {
		if (words[i++] == "x") return null;
		var o = new BattleSimulationRangeSetup();
		o.LongbowSettings = BattleSimulationRangeSetup.RangeTypeSetup.Deserialize(words, ref i);
		o.CompositebowSettings = BattleSimulationRangeSetup.RangeTypeSetup.Deserialize(words, ref i);
		o.CrossbowSettings = BattleSimulationRangeSetup.RangeTypeSetup.Deserialize(words, ref i);
		o.JavelinSettings = BattleSimulationRangeSetup.RangeTypeSetup.Deserialize(words, ref i);
		o.BallistaArrowSpeed = int.Parse(words[i++]);
		o.MangonelJarSpeed = int.Parse(words[i++]);
		o.TrebuchetRockSpeed = int.Parse(words[i++]);
		o.BallistaFireAnimationLengthMsec = int.Parse(words[i++]);
		o.BallistaFireAnimationBoltTimeMsec = int.Parse(words[i++]);
		o.BallistaArrowKillRadiusInCm = int.Parse(words[i++]);
		o.BallistaArrowMinDistanceInCm = int.Parse(words[i++]);
		o.ScoutRadiusInCm = int.Parse(words[i++]);
		return o;	
	}

	#endregion

	[System.Serializable]
	public class RangeTypeSetup {
		#region Serialization

		/// <summary>
		/// Written inline in the parent's token list, this setup takes seven tokens, or one when
		/// null.
		/// </summary>
		public static string Serialize(RangeTypeSetup o) {
			if (o == null) return "x";
			var r = "v" + Comma;
			r += o.Range + Comma;
			r += o.ProjectileSpeed + Comma;
			r += o.VolleyDelayMinMsec + Comma;
			r += o.VolleyDelayMaxMsec + Comma;
			r += o.FireDelayRandomMsec + Comma;
			r += o.FlurrySkillFireDelayMsec + Comma;
			return r.Substring(0, r.Length - 1);
		}

		/// <summary>
		/// Has no string overload, so it is read only as part of a parent record, through the
		/// shared index.
		/// </summary>
		public static RangeTypeSetup Deserialize(string[] words, ref int i) {
			if (words[i++] == "x") return null;
			var o = new RangeTypeSetup();
			o.Range = int.Parse(words[i++]);
			o.ProjectileSpeed = int.Parse(words[i++]);
			o.VolleyDelayMinMsec = int.Parse(words[i++]);
			o.VolleyDelayMaxMsec = int.Parse(words[i++]);
			o.FireDelayRandomMsec = int.Parse(words[i++]);
			o.FlurrySkillFireDelayMsec = int.Parse(words[i++]);
			return o;	
		}

		#endregion

		public int Range = 50;
		public int ProjectileSpeed = 30;
		public int VolleyDelayMinMsec = 4000;
		public int VolleyDelayMaxMsec = 5000;
		public int FireDelayRandomMsec = 400;
		public int FlurrySkillFireDelayMsec = 2000;

		/// <summary>
		/// Converts milliseconds to Fixed32 seconds; for example, 4000 gives 4.
		/// </summary>
		public Fixed32 VolleyDelayMin { get { return (Fixed32)VolleyDelayMinMsec / Fixed32.OneThousand; } }
		public Fixed32 VolleyDelayMax { get { return (Fixed32)VolleyDelayMaxMsec / Fixed32.OneThousand; } }
	}

	/// <summary>
	/// These have no initializer, so they can be null. Getters that go through GetRangeSettings
	/// need the matching setup to be present.
	/// </summary>
	public RangeTypeSetup LongbowSettings;
	public RangeTypeSetup CompositebowSettings;
	public RangeTypeSetup CrossbowSettings;
	public RangeTypeSetup JavelinSettings;
	public int BallistaArrowSpeed = 20;
	public int MangonelJarSpeed = 10;
	public int TrebuchetRockSpeed = 10;
	public int BallistaFireAnimationLengthMsec = 2333; // ballista fire animation length
	public int BallistaFireAnimationBoltTimeMsec = 1000; // ballista fire animation: bolf appears this time after ballista releases
	public int BallistaArrowKillRadiusInCm = 50; // in cm
	public int BallistaArrowMinDistanceInCm = 100; // in cm
	public int ScoutRadiusInCm = 400; // in cm


	public Fixed32 BallistaArrowKillRadius { get { return (Fixed32)BallistaArrowKillRadiusInCm / Fixed32.OneHundred; } }
	public Fixed32 ScoutRadius { get { return (Fixed32)ScoutRadiusInCm / Fixed32.OneHundred; } }

	/// <summary>
	/// Each looks up the per-weapon setup and converts milliseconds to seconds; for example, a
	/// FireDelayRandomMsec of 400 gives 0.4.
	/// </summary>
	public Fixed32 GetFireRandomDelay(RangeWeaponType rangeWeapon) { return (Fixed32)GetRangeSettings(rangeWeapon).FireDelayRandomMsec / Fixed32.OneThousand; }
	public Fixed32 GetFlurrySkillFireDelay(RangeWeaponType rangeWeapon) { return (Fixed32)GetRangeSettings(rangeWeapon).FlurrySkillFireDelayMsec / Fixed32.OneThousand; }
	public int GetWeaponRange(RangeWeaponType rangeWeapon) { return GetRangeSettings(rangeWeapon).Range; }

	/// <summary>
	/// Siege projectiles use the fixed speeds below. Any other projectile type is mapped to its
	/// weapon through ProjectileTypeInfo and takes that weapon's ProjectileSpeed.
	/// </summary>
	public int GetProjectileSpeed(ProjectileType projectileType) {
		if (projectileType == ProjectileType.BallistaBolt) return BallistaArrowSpeed;
		if (projectileType == ProjectileType.MangonelJar) return MangonelJarSpeed;
		if (projectileType == ProjectileType.TrebuchetRock) return TrebuchetRockSpeed;
		return GetRangeSettings(ProjectileTypeInfo.GetRangeWeaponType(projectileType)).ProjectileSpeed;
	}

	/// <summary>
	/// Gives null for any weapon type without a case, so callers such as GetWeaponRange need one of
	/// the four listed types.
	/// </summary>
	public RangeTypeSetup GetRangeSettings(RangeWeaponType rangeWeapon)
	{
		switch(rangeWeapon)
		{
		case RangeWeaponType.LongBow: return LongbowSettings;
		case RangeWeaponType.CompositeBow: return CompositebowSettings;
		case RangeWeaponType.Crossbow: return CrossbowSettings;
		case RangeWeaponType.Javelin: return JavelinSettings;
		}
		return null;
	}

	/// <summary>
	/// Only ballista units get a minimum distance (the default 100 cm gives 1); every other unit
	/// type gets zero.
	/// </summary>
	public Fixed32 MinProjectileDistance(UnitType unitType) { return unitType == UnitType.Ballista ? (Fixed32)BallistaArrowMinDistanceInCm / Fixed32.OneHundred : Fixed32.Zero; }
}

} // eof namespace KingdomsBattle
