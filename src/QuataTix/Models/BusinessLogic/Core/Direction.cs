/*
 * Tells a parameter sync whether to write to or read from the device.
 */
namespace QuataTix.Models.BusinessLogic.Core
{
	public enum Direction
	{
		ToDevice,
		FromDevice
	}
}
