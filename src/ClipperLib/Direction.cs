/*
 * Internal edge direction: dRightToLeft is 0 and dLeftToRight is 1.
 */
namespace ClipperLib
{
	internal enum Direction
	{
		dRightToLeft,
		dLeftToRight,
	}
}
