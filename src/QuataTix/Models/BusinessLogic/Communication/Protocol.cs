/*
 * Lists two protocol versions plus a separate Unknown member.
 */
namespace QuataTix.Models.BusinessLogic.Communication
{
	public enum Protocol
	{
		SCPv07,
		SCPv08,
		Unknown
	}
}
