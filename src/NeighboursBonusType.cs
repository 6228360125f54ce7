/// <summary>
/// None is zero, and five bonus kinds follow, numbered 1 to 5.
/// </summary>
public enum NeighboursBonusType
{
	None = 0,
	MilitaryWorkerBonus,
	WorkerCreationBonus,
	UnitAttackBonus,
	OrderCooldownBonus,
	FishingBonus,
}
