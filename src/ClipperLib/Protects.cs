/*
 * Side flags in which ipBoth, 3, equals ipLeft (1) combined with ipRight (2).
 */
using System;

namespace ClipperLib
{
	[Flags]
	internal enum Protects
	{
		ipNone = 0x00000000,
		ipLeft,
		ipRight,
		ipBoth,
	}
}
