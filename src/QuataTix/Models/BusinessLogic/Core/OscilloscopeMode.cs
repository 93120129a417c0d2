/*
 * Flags enum with one bit per member, so modes combine; for example, Async|Sync is 3.
 */
using System;

namespace QuataTix.Models.BusinessLogic.Core
{
	[Flags]
	public enum OscilloscopeMode
	{
		Async = 0b0000_0001,
		Sync = 0b0000_0010,
		Internal = 0b0000_0100
	}
}
