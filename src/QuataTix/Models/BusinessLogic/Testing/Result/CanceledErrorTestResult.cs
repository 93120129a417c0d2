using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    /// <summary>
    /// Тест был отменен пользователем или другим тестом.
    /// </summary>
    public class CanceledErrorTestResult : ErrorTestResult
    {
        /// <summary>
        /// RunAll does not halt the sequence on this result.
        /// </summary>
        public override string Text => LocExtension.GetLocalizedValue<string>("Tests_CanceledErrorTestResult");
    }
}
