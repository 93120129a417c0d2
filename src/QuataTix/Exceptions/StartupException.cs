using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// The program can't start as it is: another instance runs, or the executable is not the program's own.
    /// </summary>
    public class StartupException : Exception
    {
        public StartupException(string message) : base(message) { }
    }
}
