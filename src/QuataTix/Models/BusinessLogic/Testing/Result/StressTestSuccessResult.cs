/*
 * Reports a passed stress test with no oscillogram. OscillogramData always reads null, and
 * assigning it or calling Save throws NotSupportedException.
 */
using System;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
	public class StressTestSuccessResult : ITestResult
	{
		public string Text => LocExtension.GetLocalizedValue<string>("Tests_StressTestSuccessResult");

		public DTO.AsyncOscillogramData OscillogramData
		{
			get => null;
			set => throw new NotSupportedException();
		}

		public bool HasOscillogram => false;

		public void Save(string fileName)
		{
			throw new NotSupportedException();
		}
	}
}
