/*
 * Camera steps: Pan is 0, the default, and Wait is 1.
 */
namespace KingdomsClient
{
	public enum CameraInstructionType
	{
		Pan = 0,
		Wait,
	}
}
