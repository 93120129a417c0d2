/*
 * Reports a test that never ran; only the localized Text is overridden from ErrorTestResult.
 */
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
	public class NotExecutedErrorTestResult : ErrorTestResult
	{
		public override string Text => LocExtension.GetLocalizedValue<string>("Tests_NotExecutedErrorTestResult");
	}
}
