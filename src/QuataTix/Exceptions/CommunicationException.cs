using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// The serial link to the drive failed.
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message) { }
    }
}
