/*
 * Error result that only supplies the localized message stored under the key for the encoder Z
 * signal not being found.
 */
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    public class EncoderZSignalNotFoundTestResult : ErrorTestResult
    {
        public override string Text => LocExtension.GetLocalizedValue<string>("Tests_EncoderZSignalNotFoundTestResult");
    }
}
