/*
 * Control modes numbered from one, so the default value zero has no member.
 */
namespace QuataTix.Models.BusinessLogic.Core
{
	public enum OperationMode
	{
		Current = 1,

		Speed = 2,

		Position = 3
	}
}
