using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    /// <summary>
    /// Тестирование не возможно, в связи с произошедшей ранее ошибкой
    /// </summary>
    public class CannotExecuteErrorTestResult : ErrorTestResult
    {
        /// <summary>
        /// Set when Arrange fails or an earlier condition loss or failure halted the sequence.
        /// </summary>
        public override string Text => LocExtension.GetLocalizedValue<string>("Tests_CannotExecuteErrorTestResult");
    }
}
