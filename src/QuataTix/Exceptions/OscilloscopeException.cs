using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// The internal oscilloscope could not take an oscillogram.
    /// </summary>
    public class OscilloscopeException : Exception
    {
        public OscilloscopeException(string message) : base(message) { }
    }
}
