/*
 * Reports a failed stress test. Save writes its oscillogram to a MATLAB file: one value column per
 * channel, then a single Time column taken from the first channel.
 */
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.DTO;
using MathNet.Numerics.Data.Matlab;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Linq;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
	public class StressTestFailResult : ErrorTestResult
	{
		public override string Text => LocExtension.GetLocalizedValue<string>("Tests_StressTestFailResult");

		public override AsyncOscillogramData OscillogramData { get; set; }

		public override bool HasOscillogram => OscillogramData != null;

		private void AddSignalsDataToDictionary(Dictionary<string, Matrix<double>> dictionary)
		{
			// The loop count comes from ChannelSignals, but SeriesNames and ChannelsData are read
			// at the same index, so they need at least that many entries. A duplicate series name
			// makes Add throw.
			for (var i = 0; i < OscillogramData.ChannelSignals.Count(); i++)
				dictionary.Add(OscillogramData.SeriesNames[i], OscillogramData.ChannelsData[i].Select(p => p.Value).ToMatrix());
		}

		private void AddSignalsTimeToDictionary(Dictionary<string, Matrix<double>> dictionary)
		{
			// Only channel 0's timestamps are saved, so the other channels are matched to them by
			// sample position.
			dictionary.Add("Time", OscillogramData.ChannelsData[0].Select(p => p.Time).ToMatrix());
		}

		public override void Save(string fileName)
		{
			var dictionary = new Dictionary<string, Matrix<double>>();

			AddSignalsDataToDictionary(dictionary);
			// Time is added after the channels, so a series already named "Time" makes this Add
			// throw.
			AddSignalsTimeToDictionary(dictionary);

			MatlabWriter.Write(fileName, dictionary);
		}
	}
}
