/*
 * Shared base that turns the outcome of an oscillogram request into null, meaning data arrived and
 * the test may go on, or into an error result. Both overloads report cancellation apart from a
 * plain receive failure, and subclasses may override either one.
 */
using System.Collections.Generic;
using System.Threading;
using QuataTix.Models.BusinessLogic.Testing.Result;
using QuataTix.Models.DTO;
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Testing
{
    public abstract class TestBase : PropertyChangedBase
    {
        protected virtual ITestResult CheckForError(CancellationToken token, IEnumerable<AsyncOscillogramData> oscillograms)
        {
            if (oscillograms != null)
            {
                return null;
            }

            if (token.IsCancellationRequested)
            {
                return new CanceledErrorTestResult();
            }

            return new OscillogramReceiveErrorTestResult();
        }


        /// <summary>
        /// Cancellation matters only when no oscillogram came back.
        /// </summary>
        protected virtual ITestResult CheckForError(CancellationToken token, AsyncOscillogramData oscillogram)
        {
            if (oscillogram == null)
            {

                if (token.IsCancellationRequested)
                {
                    return new CanceledErrorTestResult();
                }

                return new OscillogramReceiveErrorTestResult();
            }

            return null;
        }
    }
}
