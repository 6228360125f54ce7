/*
 * Corner join styles numbered 0 to 2, with jtSquare as the zero default.
 */
namespace ClipperLib
{
	public enum JoinType
	{
		jtSquare,
		jtRound,
		jtMiter,
	}
}
