/*
 * Animation group kinds for each weapon and role, numbered from AxeAttack at 0 to CavalryFlee at
 * 35.
 */
namespace KingdomsBattle
{
	public enum BattleAnimGroupType
	{
		AxeAttack,
		AxeDefend,
		AxedoubleAttack,
		AxedoubleDefend,
		AxedoubleLocomo,
		AxedoubleMeleeLocomo,
		BowRanged,
		BowLocomo,
		CrossbowRanged,
		CrossbowLocomo,
		LongswordAttack,
		LongswordDefend,
		LongswordLocomo,
		LongswordMeleeLocomo,
		SpearAttack,
		SpearDefend,
		SpearLocomo,
		SpearMeleeLocomo,
		SpearRanged,
		SwordAttack,
		SwordDefend,
		SwordLocomo,
		SwordMeleeLocomo,
		SworddoubleAttack,
		SworddoubleDefend,
		SworddoubleLocomo,
		SworddoubleMeleeLocomo,
		CavalryLocomo,
		CavalryLightMeleeLocomo,
		CavalryLightAttack,
		CavalryLightDefend,
		CavalryHeavyMeleeLocomo,
		CavalryHeavyAttack,
		CavalryHeavyDefend,
		InfantryFlee,
		CavalryFlee,
		/// <summary>
		/// Count is 36, the number of real groups, so arrays can be sized by it; None is 37, past
		/// Count.
		/// </summary>
		Count,
		None,
	}
}
