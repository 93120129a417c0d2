using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// A parameter file whose converter type or motor differs from the drive's.
    /// </summary>
    public class ConfigurationSafetyException : Exception
    {
    }
}
