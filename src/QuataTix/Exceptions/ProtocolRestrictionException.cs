using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// A request that the protocol does not allow in the current state, such as a read while data transfer runs.
    /// </summary>
    public class ProtocolRestrictionException : Exception
    {
        public ProtocolRestrictionException(string message) : base(message) { }
    }
}
