/*
 * Path end styles, where etClosed is zero, followed by butt, square and round ends.
 */
namespace ClipperLib
{
	public enum EndType
	{
		etClosed,
		etButt,
		etSquare,
		etRound,
	}
}
