using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// A Bode diagram that gives no bandwidth or crossover frequency.
    /// </summary>
    public class BodeAnalysisException : Exception
    {
        public BodeAnalysisException(string message) : base(message) { }
    }
}
