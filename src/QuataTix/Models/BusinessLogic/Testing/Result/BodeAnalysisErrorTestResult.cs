/*
 * Error result for a failed Bode diagram analysis: it supplies a localized message and, like every
 * error result, has nothing to save.
 */
using QuataTix.Models.DTO;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    public class BodeAnalysisErrorTestResult : ErrorTestResult
    {
        public override string Text => LocExtension.GetLocalizedValue<string>("Tests_BodeAnalysisErrorTestResult");
    }
}
