/// <summary>
/// Four kinds of battle, one value each, used as a tag.
/// </summary>
public enum BattleType
{
	Mission,
	PVP,
	Raiders,
	Invaders,
}
