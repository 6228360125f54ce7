/// <summary>
/// Shop states with explicit values: Unavailable 0, Idle 1, Waiting 2 and Busy 3.
/// </summary>
public enum ShopState
{
	Unavailable = 0,
	Idle = 1,
	Waiting = 2,
	Busy = 3,
}
