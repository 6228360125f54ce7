/// <summary>
/// Nine powers take 1 to 9 and Count is 10; Swap and Taunt lie past Count.
/// </summary>
public enum PowerType
{
	None = 0,
	LastStand,
	Overwhelm,
	Reinforce,
	Scout,
	ShieldWall,
	SlayThemAll,
	Swarm,
	TakeAim,
	WarCry,
	Count,
	Swap,
	Taunt,
}
