/*
 * Marks a path as subject input (0) or clip input (1).
 */
namespace ClipperLib
{
	public enum PolyType
	{
		ptSubject,
		ptClip,
	}
}
