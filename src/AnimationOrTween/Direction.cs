/*
 * Signed play direction: Reverse is -1, Forward +1, and Toggle is the zero default.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
