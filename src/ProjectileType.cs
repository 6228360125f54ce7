/// <summary>
/// Seven projectiles take 0 to 6 and Count is 7; None is 8, past Count.
/// </summary>
public enum ProjectileType
{
	Arrow = 0,
	FlamingArrow,
	Javelin,
	CrossbowBolt,
	BallistaBolt,
	TrebuchetRock,
	MangonelJar,
	Count,
	None,
}
