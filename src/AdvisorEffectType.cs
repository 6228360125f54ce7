/// <summary>
/// Index into BattleSystemSetup.AdvisorEffectPercentages.
/// </summary>
public enum AdvisorEffectType
{
	Economic = 0,
	Political,
	Military,
	ConstructionCost,
}
