/*
 * Keeps two captured channels as time series and derives an amplitude-frequency response from a
 * chosen input and output channel over a window of samples. Channels start either empty or from
 * saved SyncOscillogramData. UpdateResponses slices the window, transforms it and fills
 * BodeMagnitude, then refreshes BodeMagnitudeChartName and raises ResponseUpdated.
 * SaveResponsesExcel writes whatever BodeMagnitude currently holds, while SaveResponsesMatlab
 * recomputes from its own window. SaveExcel writes the raw channels with an optional parameters
 * sheet, and SaveBinary serializes Data.
 */
using System.Numerics;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Math;
using ClosedXML.Excel;
using Caliburn.Micro;
using MathNet.Numerics.Data.Matlab;
using MathNet.Numerics.LinearAlgebra;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public class SyncOscillogram : Oscillogram
    {
        /// <summary>
        /// Builds the empty state: two empty channels and empty response series, with no names or
        /// monitored frequency set.
        /// </summary>
        public SyncOscillogram()
        {
            FillChannelsData();

            BodeMagnitude = new XyDataSeries<double, double>();
            BodePhase = new XyDataSeries<double, double>();
        }

        /// <summary>
        /// Restores a saved capture: channel points and series names come from data, and the
        /// post-receive parameters are kept for the Excel export.
        /// </summary>
        public SyncOscillogram(SyncOscillogramData data,
            IEnumerable<SamplingRate> sampleRates)
        {
            FillChannelsData(data);

            // Null when no sampling rate matches the saved sync code; SaveExcel then names 0 Hz in
            // the sheet name.
            SelectedMonitoredFrequency = sampleRates.FirstOrDefault(sr => sr.SyncCode == data.MonitoredFrequency);

            SignalNames = new ObservableCollection<string>(data.SeriesNames);
            // -1 marks no selection; the chart name, UpdateResponses and SaveResponsesMatlab all
            // check for it, so no response is produced until both signals are picked.
            SelectedInputSignal = -1;
            SelectedOutputSignal = -1;

            BodeMagnitude = new XyDataSeries<double, double>();
            BodePhase = new XyDataSeries<double, double>();

            PostReceiveParametersValues = data.PostReceiveParametersValues;
        }

        public override event Action ResponseUpdated;

        private SamplingRate _selectedMonitoredFrequency;
        public SamplingRate SelectedMonitoredFrequency
        {
            get => _selectedMonitoredFrequency;
            set => Set(ref _selectedMonitoredFrequency, value);
        }

        /// <summary>
        /// Returns a single space, not an empty string, while there is no response or no selection;
        /// with input and output on the same channel the title names only the output, otherwise it
        /// reads output/input.
        /// </summary>
        public string BodeMagnitudeChartName
        {
            get
            {
                if (!BodeMagnitude.HasValues || SelectedInputSignal == -1 || SelectedOutputSignal == -1)
                    return " ";

                if (SelectedInputSignal == SelectedOutputSignal)
                    return LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeResponse", null, null) + " " + OutputName;

                return LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeResponse", null, null) + " " + OutputName + "/" + InputName;
            }
        }

        /// <summary>
        /// With null data both slots hold one shared empty series, because Enumerable.Repeat
        /// repeats a single reference; with data, each slot is replaced by its own new series
        /// filled point by point from the saved time/value pairs and given its saved name.
        /// </summary>
        private void FillChannelsData(SyncOscillogramData data = null)
        {
            ChannelsData = new ObservableCollection<IXyDataSeries<double, double>>(Enumerable
                .Repeat(new XyDataSeries<double, double>(), 2).ToArray());

            if (data == null)
                return;

            // Exactly two channels are read, so data must hold at least two channel arrays and two
            // series names.
            for (int channelNumber = 0; channelNumber < 2; channelNumber++)
            {
                ChannelsData[channelNumber] = new XyDataSeries<double, double>();

                for (int i = 0; i < data.ChannelsData[channelNumber].Length; i++)
                {
                    DataPoint dataPoint = data.ChannelsData[channelNumber][i];

                    ChannelsData[channelNumber].Append(dataPoint.Time, dataPoint.Value);
                }

                ChannelsData[channelNumber].SeriesName = data.SeriesNames[channelNumber];
            }
        }

        /// <summary>
        /// Returns without notifying when either selection is -1, channel 0 has no points or count
        /// is 0; otherwise it replaces BodeMagnitude and only then notifies.
        /// </summary>
        public void UpdateResponses(int startFrom, int count)
        {
            if (SelectedInputSignal == -1 || SelectedOutputSignal == -1 || !ChannelsData[0].HasValues || count == 0)
                return;

            // GetRange throws ArgumentException when startFrom + count runs past the end of the
            // channel.
            var inputSignalSlice = ChannelsData[SelectedInputSignal].YValues.ToList().GetRange(startFrom, count);
            var outputSignalSlice = ChannelsData[SelectedOutputSignal].YValues.ToList().GetRange(startFrom, count);

            Complex[] inputSignalFFT;

            try
            {
                inputSignalFFT = Butterfly.DecimationInFrequency(inputSignalSlice, true).Normalize();
            }
            catch (StackOverflowException)
            {
                BodeMagnitude = new XyDataSeries<double, double>();
                return;
            }

            // XValues[1] is taken as the sample period, which holds when the first sample is at
            // time 0, so bin spacing is 1 / (period × count); for example a 1 ms period and count
            // 1024 give about 0.977 Hz per bin, putting bin 10 near 9.77 Hz.
            double frequencyResolution = 1 / (ChannelsData[SelectedInputSignal].XValues[1] * count);

            // With input and output on the same channel, the spectrum of that one signal is
            // plotted against every bin the transform returns.
            if (SelectedInputSignal == SelectedOutputSignal)
            {
                double[] bodeAmplitude = Bode.CalculateAmplitude(inputSignalFFT);
                var bodeFrequency = Enumerable.Range(0, inputSignalFFT.Length).Select(index => index * frequencyResolution);

                BodeMagnitude = new XyDataSeries<double, double>();
                BodeMagnitude.Append(bodeFrequency, bodeAmplitude);

                BodeMagnitude.SeriesName = "A_" + InputName;
            }
            else
            {
                // With different channels, both windows are transformed and
                // Bode.CalculateAmplitude combines the two spectra into one amplitude curve.
                Complex[] outputSignalFFT;

                try
                {
                    outputSignalFFT = Butterfly.DecimationInFrequency(outputSignalSlice, true).Normalize();
                }
                catch (StackOverflowException)
                {
                    BodeMagnitude = new XyDataSeries<double, double>();
                    return;
                }

                double[] bodeAmplitude = Bode.CalculateAmplitude(inputSignalFFT, outputSignalFFT);
                // Only bins below Nyquist are kept; bodeAmplitude must hold at least count / 2 values to
                // pair with these ticks.
                var bodeFrequency = Enumerable.Range(0, count / 2).Select(index => index * frequencyResolution);

                BodeMagnitude = new XyDataSeries<double, double>();
                BodeMagnitude.Append(bodeFrequency, bodeAmplitude);

                BodeMagnitude.SeriesName = "A_" + InputName + "_" + OutputName;
            }

            // Reached only after BodeMagnitude has been replaced, so the chart title and any
            // ResponseUpdated listener read the new series.
            NotifyOfPropertyChange(() => BodeMagnitudeChartName);
            ResponseUpdated?.Invoke();
        }

        /// <summary>
        /// Refreshes the chart title binding and rebuilds SignalNames from the channels' current
        /// series names, in channel order.
        /// </summary>
        public void FlushResponses()
        {
            NotifyOfPropertyChange(() => BodeMagnitudeChartName);

            SignalNames = new ObservableCollection<string>(ChannelsData.Select(series => series.SeriesName));
        }

        /// <summary>
        /// The parameterless base hook does nothing here; responses are computed only through the
        /// overload that takes a sample window.
        /// </summary>
        protected override void UpdateResponses()
        {
        }

        /// <summary>
        /// Writes the response already held in BodeMagnitude, without recomputing it, as a
        /// frequency column and an amplitude column.
        /// </summary>
        protected override void SaveResponsesExcel(string fileName)
        {
            var workbook = new XLWorkbook();

            string sheetName = InputName + "-" + OutputName;

            // Longer names keep only their first 30 characters; for example a 40-character
            // input-output pair keeps characters 0 to 29.
            if (sheetName.Length > 30)
                sheetName = sheetName.Substring(0, 30);

            var worksheet = workbook.Worksheets.Add(sheetName);

            worksheet.Row(1).Style.Font.Bold = true;
            worksheet.ColumnWidth = 14;
            worksheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            worksheet.Cell(1, 1).Value = "Frequency, Hz";
            worksheet.Cell(1, 2).Value = "AFR";

            // Data starts on row 2 below the header, so rows run from 2 to count + 1; with 3
            // points, rows 2, 3 and 4 take indexes 0, 1 and 2.
            int arrLength = BodeMagnitude.XValues.Count + 2;

            for (int i = 2; i < arrLength; i++)
            {
                worksheet.Cell(i, 1).Value = BodeMagnitude.XValues[i - 2].ToInvariantString();
                worksheet.Cell(i, 2).Value = BodeMagnitude.YValues[i - 2].ToInvariantString();
            }

            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// position[0] is the first sample and position[1] the sample count, so position needs at
        /// least two entries; this method recomputes both transforms itself and leaves
        /// BodeMagnitude untouched.
        /// </summary>
        protected override void SaveResponsesMatlab(string fileName, params int[] position)
        {
            int startFrom = position[0];
            int count = position[1];

            if (SelectedInputSignal == -1 || SelectedOutputSignal == -1 || !ChannelsData[0].HasValues || count == 0)
                return;

            // Times come from the input channel's window, so the exported time axis lines up
            // sample for sample with the input slice.
            var timeSignal = ChannelsData[SelectedInputSignal].XValues.ToList().GetRange(startFrom, count);
            double[] inputSignalSlice = ChannelsData[SelectedInputSignal].YValues.ToList().GetRange(startFrom, count).ToArray();
            double[] outputSignalSlice = ChannelsData[SelectedOutputSignal].YValues.ToList().GetRange(startFrom, count).ToArray();

            // Both spectra are computed before the branch, even when input and output are the same
            // channel and only the input spectrum is used.
            var inputSignalFFT = Butterfly.DecimationInFrequency(inputSignalSlice, true).Normalize();
            var outputSignalFFT = Butterfly.DecimationInFrequency(outputSignalSlice, true).Normalize();

            double frequencyResolution = 1 / (ChannelsData[SelectedInputSignal].XValues[1] * count);

            if (SelectedInputSignal == SelectedOutputSignal)
            {
                double[] bodeAmplitude = Bode.CalculateAmplitude(inputSignalFFT);
                var bodeFrequency = Enumerable.Range(0, inputSignalFFT.Length).Select(index => index * frequencyResolution);

                MatlabWriter.Write(fileName, new Dictionary<string, Matrix<double>>
                {
                    {"time".WithUpperFirstChar(), timeSignal.ToMatrix()},
                    {"bodeFrequency".WithUpperFirstChar(), bodeFrequency.ToMatrix()},
                    {"inputSignal".WithUpperFirstChar(), inputSignalSlice.ToMatrix()},
                    {"bodeAmplitude".WithUpperFirstChar(), bodeAmplitude.ToMatrix()}
                });
            }
            else
            {
                double[] bodeAmplitude = Bode.CalculateAmplitude(inputSignalFFT, outputSignalFFT);
                var bodeFrequency = Enumerable.Range(0, count / 2).Select(index => index * frequencyResolution);
                // Single-channel amplitudes are cut to count / 2 values to line up with
                // bodeFrequency; count 1024 keeps bins 0 to 511.
                var inputAmplitude = Bode.CalculateAmplitude(inputSignalFFT).Take(count / 2);
                var outputAmplitude = Bode.CalculateAmplitude(outputSignalFFT).Take(count / 2);

                MatlabWriter.Write(fileName, new Dictionary<string, Matrix<double>>
                {
                    {"time".WithUpperFirstChar(), timeSignal.ToMatrix()},
                    {"bodeFrequency".WithUpperFirstChar(), bodeFrequency.ToMatrix()},
                    {"inputSignal".WithUpperFirstChar(), inputSignalSlice.ToMatrix()},
                    {"outputSignal".WithUpperFirstChar(), outputSignalSlice.ToMatrix()},
                    {"inputAmplitude".WithUpperFirstChar(), inputAmplitude.ToMatrix()},
                    {"outputAmplitude".WithUpperFirstChar(), outputAmplitude.ToMatrix()},
                    {"bodeAmplitude".WithUpperFirstChar(), bodeAmplitude.ToMatrix()}
                });
            }
        }

        /// <summary>
        /// Column 1 holds channel 0's times and columns 2 and 3 hold both channels' values; rows
        /// follow channel 0's point count, so channel 1 must have at least as many points.
        /// </summary>
        protected override void SaveExcel(string fileName)
        {
            var workbook = new XLWorkbook();

            string sheetName = $"{ChannelsData[0].SeriesName}-{ChannelsData[1].SeriesName}-{SelectedMonitoredFrequency?.Frequency ?? 0}Hz";

            if (sheetName.Length > 30)
                sheetName = sheetName.Substring(0, 30);

            var worksheet = workbook.Worksheets.Add(sheetName);

            worksheet.Row(1).Style.Font.Bold = true;
            worksheet.ColumnWidth = 11;
            worksheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            worksheet.Cell(1, 1).Value = "Time, s";
            worksheet.Cell(1, 2).Value = ChannelsData[0].SeriesName;
            worksheet.Cell(1, 3).Value = ChannelsData[1].SeriesName;

            for (int i = 2; i < ChannelsData[0].Count + 2; i++)
            {
                worksheet.Cell(i, 1).Value = ChannelsData[0].XValues[i - 2].ToInvariantString();
                worksheet.Cell(i, 2).Value = ChannelsData[0].YValues[i - 2].ToInvariantString();
                worksheet.Cell(i, 3).Value = ChannelsData[1].YValues[i - 2].ToInvariantString();
            }

            // The extra sheet is written only when parameter values are present, which the data
            // constructor takes from the saved capture.
            if (PostReceiveParametersValues != null)
                ExcelHelper.FillParametersSheet(workbook.Worksheets.Add("Parameters"),
                    PostReceiveParametersValues);

            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the using block closes the stream even
        /// when serialization throws.
        /// </summary>
        protected override void SaveBinary(string filename)
        {
            var formatter = new BinaryFormatter();
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                formatter.Serialize(fs, Data);
            }
        }
    }
}
