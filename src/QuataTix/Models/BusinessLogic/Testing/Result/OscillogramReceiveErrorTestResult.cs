/*
 * Reports a failure to receive the oscillogram; only the localized Text is overridden from
 * ErrorTestResult.
 */
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
	public class OscillogramReceiveErrorTestResult : ErrorTestResult
	{
		public override string Text => LocExtension.GetLocalizedValue<string>("Tests_OscillogramReceiveErrorTestResult");
	}
}
