using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.BusinessLogic.Testing.Result;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Тестируемый блок
    /// </summary>
    public interface ITest
    {
        /// <summary>
        /// Название теста
        /// </summary>
        string TestName { get; }

        /// <summary>
        /// Инвариантное название теста
        /// </summary>
        string InvariantTestName { get; }

        /// <summary>
        /// Результат выполнения теста.
        /// </summary>
        ITestResult Result { get; set; }

        /// <summary>
        /// Пауза перед остановкой осциллографа после потери условий
        /// </summary>
        TimeSpan StopDelayAfterLostConditions { get; }

        /// <summary>
        /// Test lifecycle in strict order: Arrange prepares the drive, Act runs with the
        /// oscilloscope and may be cancelled, Assert evaluates the stored Result.
        /// </summary>
        Task<bool> Arrange(IDrive drive);
        Task<ITestResult> Act(IDrive drive, IInternalOscilloscope oscilloscope, CancellationToken token);
        Task<bool> Assert();
    }
}
