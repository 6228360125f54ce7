/// <summary>
/// Four event kinds numbered 0 to 3, starting with StartsRaiding.
/// </summary>
public enum RaiderInvaderEventType
{
	StartsRaiding = 0,
	StartsInvading,
	StartsLooting,
	CompletesLooting,
}
