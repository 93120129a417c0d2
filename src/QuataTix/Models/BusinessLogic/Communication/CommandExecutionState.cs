/*
 * Byte-backed command outcome, so it converts directly from one byte.
 */
namespace QuataTix.Models.BusinessLogic.Communication
{
	public enum CommandExecutionState : byte
	{
		Invalid = 0x00,
		HasBeenExecuted = 0x01,
		IsExecuting = 0x02,
		CannotBeExecuted = 0x03
	}
}
