/*
 * Flag bits for edge sides, 1 and 2, with no named zero member.
 */
using System;

namespace ClipperLib
{
	[Flags]
	internal enum EdgeSide
	{
		esLeft = 1,
		esRight = 2,
	}
}
