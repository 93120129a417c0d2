/*
 * Holds a four-channel asynchronous oscillogram for charting and export, and computes frequency
 * responses from it. The data constructor copies the DTO's points into ChannelsData. It then
 * splits any channel marked as a logic signal into sixteen per-bit series that share channel 0's
 * time axis. Once an input and an output channel index are set, UpdateResponses fills
 * BodeMagnitude from their Fourier transforms, and also BodePhase when the two channels differ;
 * IsChirp narrows those results. The Save methods write the raw samples, the responses or the
 * original DTO, and FlushResponses clears the selection and the computed curves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.Serialization.Formatters.Binary;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.BusinessLogic.Math;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using ClosedXML.Excel;
using MathNet.Numerics.Data.Matlab;
using MathNet.Numerics.LinearAlgebra;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public class AsyncOscillogram : Oscillogram
    {
        private SamplingRate _selectedSamplingRate;
        private bool _isChirp;
        /// <summary>
        /// Indexed [channel][bit]: four channels by sixteen bit series each. A channel that is not
        /// a logic signal keeps the empty series InitLogicSignals put there.
        /// </summary>
        public XyDataSeries<double, byte>[][] LogicSignals { get; set; }
        private bool _haveLogicSignals;

        public AsyncOscillogram()
        {
            FillChannelsData();
            BodeMagnitude = new XyDataSeries<double, double>();
            BodePhase = new XyDataSeries<double, double>();

            InitLogicSignals();
        }

        /// <summary>
        /// Order matters here. ChannelsData must be filled before FillLogicSignals reads its
        /// samples, and InitLogicSignals must allocate the 4×16 grid before FillLogicSignals
        /// assigns into it. Both selections start at -1, meaning no channel, so no response is
        /// computed until they are set.
        /// </summary>
        public AsyncOscillogram(AsyncOscillogramData data, IEnumerable<SamplingRate> sampleRates, ObservableCollection<OscilloscopeSignal> signals)
        {
            Data = data;
            FillChannelsData(data);

            // Null when no rate's AsyncCode equals the stored code.
            SelectedSamplingRate = sampleRates.FirstOrDefault(sr => sr.AsyncCode == data.SamplingRate);
            SignalNames = new ObservableCollection<string>(data.SeriesNames);
            SelectedInputSignal = -1;
            SelectedOutputSignal = -1;

            BodeMagnitude = new XyDataSeries<double, double>();
            BodePhase = new XyDataSeries<double, double>();
            InitLogicSignals();
            FillLogicSignals(data, signals);

            PostReceiveParametersValues = data.PostReceiveParametersValues;
        }

        /// <summary>
        /// Expects ChannelSignals to have four entries and each logic channel in ChannelsData to
        /// hold at least 2048 points. A channel counts as logic when the signal whose IndexSW
        /// matches its entry has IsLogic set; an unmatched entry yields null and is treated as not
        /// logic. HaveLogicSignals is reset first and ends true if any of the four channels
        /// qualified.
        /// </summary>
        private void FillLogicSignals(AsyncOscillogramData data, ObservableCollection<OscilloscopeSignal> signals)
        {
            HaveLogicSignals = false;

            //Логических осциллограмм может быть только 4, поэтому цикл в допустимых пределах
            for (int channelIndex = 0; channelIndex < 4; channelIndex++)
            {
                if (signals.FirstOrDefault(s => s.IndexSW == data.ChannelSignals[channelIndex])?.IsLogic == true)
                {
                    //побайтный буфер
                    var tempBytes = new byte[16][];
                    for (var i = 0; i < 16; i++)
                    {
                        tempBytes[i] = new byte[2048];
                    }

                    // Transposes sample-major data to bit-major: element j of the bit array of
                    // sample i goes to tempBytes[j][i]. For sample 5, its sixteen values land in
                    // column 5 of rows 0 to 15.
                    for (var i = 0; i < 2048; i++)
                    {
                        var bytes = ChannelsData[channelIndex].YValues[i].ToBitArray();
                        for (var j = 0; j < 16; j++)
                        {
                            tempBytes[j][i] = bytes[j];
                        }
                    }

                    // заполнение бит
                    for (var i = 0; i < 16; i++)
                    {
                        // A fresh series replaces the placeholder. Every bit series uses channel
                        // 0's time stamps, so all channels are taken to share one time axis.
                        LogicSignals[channelIndex][i] = new XyDataSeries<double, byte>();
                        LogicSignals[channelIndex][i].Append(ChannelsData[0].XValues, tempBytes[i]);
                    }

                    HaveLogicSignals = true;
                }
            }
        }

        public override event Action ResponseUpdated;

        /// <summary>
        /// Частота дискретизации синхронной осциллограммы
        /// </summary>
        public SamplingRate SelectedSamplingRate
        {
            get => _selectedSamplingRate;
            set => Set(ref _selectedSamplingRate, value);
        }

        /// <summary>
        /// Признак того, что частотные характеристики с учетом chirp-сигнала
        /// </summary>
        public bool IsChirp
        {
            get => _isChirp;
            set
            {
                // Responses are recomputed only when the flag actually changes, because Set
                // returns false for an equal value.
                if (Set(ref _isChirp, value))
                    UpdateResponses();
            }
        }

        public bool HaveLogicSignals
        {
            get => _haveLogicSignals;
            internal set => Set(ref _haveLogicSignals, value);
        }

        public string BodeMagnitudeChartName
        {
            get
            {
                // A single space is returned until a magnitude curve exists and both channels are
                // chosen. A same-channel pair gets a title with one name because it shows the
                // spectrum of a single signal.
                if (!BodeMagnitude.HasValues || SelectedInputSignal == -1 || SelectedOutputSignal == -1)
                    return " ";

                if (SelectedInputSignal == SelectedOutputSignal)
                    return $"{LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeResponse")} {OutputName}";

                return $"{LocExtension.GetLocalizedValue<string>("Oscilloscope_AmplitudeResponse")} {OutputName}/{InputName}";
            }
        }

        public string BodePhaseChartName
        {
            get
            {
                // Readiness is judged by the magnitude series. A same-channel pair has no phase
                // curve, so it also gets the blank title.
                if (!BodeMagnitude.HasValues || SelectedInputSignal == -1 || SelectedOutputSignal == -1)
                    return " ";

                if (SelectedInputSignal == SelectedOutputSignal)
                    return " ";

                return $"{LocExtension.GetLocalizedValue<string>("Oscilloscope_PhaseResponse")} {OutputName}-{InputName}";
            }
        }

        private void InitLogicSignals()
        {
            LogicSignals = new XyDataSeries<double, byte>[4][];
            for (int sourceIndex = 0; sourceIndex < 4; sourceIndex++)
            {
                LogicSignals[sourceIndex] = new XyDataSeries<double, byte>[16];
                for (int bitIndex = 0; bitIndex < 16; bitIndex++)
                {
                    LogicSignals[sourceIndex][bitIndex] = new XyDataSeries<double, byte>();
                }
            }
        }

        /// <summary>
        /// Without data, the collection holds only four placeholder slots. With data, it expects
        /// four point arrays and four series names, and each array is copied point by point into a
        /// new series.
        /// </summary>
        private void FillChannelsData(AsyncOscillogramData data = null)
        {
            ChannelsData = new ObservableCollection<IXyDataSeries<double, double>>(Enumerable.Repeat(new XyDataSeries<double, double>(), 4)
                                                                                     .ToArray());
            if (data == null)
                return;

            for (int i = 0; i < 4; i++)
            {
                ChannelsData[i] = new XyDataSeries<double, double>();
                for (int j = 0; j < data.ChannelsData[i].Length; j++)
                {
                    DataPoint d = data.ChannelsData[i][j];
                    ChannelsData[i].Append(d.Time, d.Value);
                }

                ChannelsData[i].SeriesName = data.SeriesNames[i];
            }
        }

        protected override void SaveResponsesExcel(string fileName)
        {
            XLWorkbook doc = new XLWorkbook();
            // Sheet names are cut to 30 characters to stay within Excel's 31-character limit on
            // worksheet names.
            string sheetName = $"{InputName}-{OutputName}";
            if (sheetName.Length > 30)
                sheetName = sheetName.Substring(0, 30);

            IXLWorksheet freqResp = doc.Worksheets.Add(sheetName);

            freqResp.Row(1).Style.Font.Bold = true;
            freqResp.ColumnWidth = 14;
            freqResp.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            freqResp.Cell(1, 1).Value = "Frequency, Hz";
            freqResp.Cell(1, 2).Value = "AFR";
            freqResp.Cell(1, 3).Value = "PFR";
            // Writes up to 1024 rows, starting at row 2 after the header: fewer for a
            // chirp-truncated response, and no phase for a same-channel pair, which has none.
            for (int i = 2; i < System.Math.Min(1024, BodeMagnitude.Count) + 2; i++)
            {
                freqResp.Cell(i, 1).Value = BodeMagnitude.XValues[i - 2].ToInvariantString();
                freqResp.Cell(i, 2).Value = BodeMagnitude.YValues[i - 2].ToInvariantString();
                if (i - 2 < BodePhase.Count)
                    freqResp.Cell(i, 3).Value = BodePhase.YValues[i - 2].ToInvariantString();
            }
            
            doc.SaveAs(fileName);
        }

        /// <summary>
        /// Writes no file unless both channels are chosen and channel 0 has data. For a
        /// same-channel pair it exports the spectrum of one signal. Otherwise it exports both
        /// signals, their amplitudes and phases, and the transfer amplitude and phase, truncated to
        /// the chirp index when IsChirp is set.
        /// </summary>
        protected override void SaveResponsesMatlab(string fileName, params int[] position)
        {
            if (SelectedInputSignal == -1 || SelectedOutputSignal == -1 || !ChannelsData[0].HasValues)
                return;

            var time = ChannelsData[SelectedInputSignal].XValues.ToArray();
            var stimulus = ChannelsData[SelectedInputSignal].YValues.ToArray();
            var response = ChannelsData[SelectedOutputSignal].YValues.ToArray();

            var stimulusFourier = Butterfly.DecimationInFrequency(ChannelsData[SelectedInputSignal], true)
                                           .Normalize();

            var responseFourier = Butterfly.DecimationInFrequency(ChannelsData[SelectedOutputSignal], true)
                                           .Normalize();

            // The second time stamp and the bin count build the frequency axis, so the time series
            // needs at least two points.
            var bodeFrequency = Bode.GetBodeFrequency(time[1], stimulusFourier.Length);

            if (SelectedInputSignal == SelectedOutputSignal)
            {
                var bodeAmplitude = Bode.CalculateAmplitude(stimulusFourier);

                var magnitudeData = new Dictionary<string, Matrix<double>> {
                    {"time".WithUpperFirstChar(), time.ToMatrix()},
                    {"bodeFrequency".WithUpperFirstChar(), bodeFrequency.ToMatrix()},
                    {"inputSignal".WithUpperFirstChar(), stimulus.ToMatrix()},
                    {"bodeAmplitude".WithUpperFirstChar(), bodeAmplitude.ToMatrix()},
                };

                MatlabWriter.Write(fileName, magnitudeData);
            }
            else
            {
                // Per-channel amplitudes are cut to the frequency axis length so their matrices
                // line up with it.
                var stimulusAmplitude = Bode.CalculateAmplitude(stimulusFourier).Take(bodeFrequency.Length).ToArray();
                var responseAmplitude = Bode.CalculateAmplitude(responseFourier).Take(bodeFrequency.Length).ToArray();
                var bodeAmplitude = Bode.CalculateAmplitude(stimulusFourier, responseFourier);
                var stimulusPhase = stimulusFourier.Select(i => i.Phase).ToArray();

                var responsePhase = responseFourier.Select(i => i.Phase).ToArray();

                double[] bodePhase;

                if (IsChirp)
                {
                    var maxFrequencyFold = Bode.GetChirpMaxFrequencyIndex(stimulusPhase);
                    stimulusPhase = stimulusPhase.Take(maxFrequencyFold).ToArray();
                    responsePhase = responsePhase.Take(maxFrequencyFold).ToArray();
                    stimulusAmplitude = stimulusAmplitude.Take(maxFrequencyFold).ToArray();
                    responseAmplitude = responseAmplitude.Take(maxFrequencyFold).ToArray();
                    bodeAmplitude = bodeAmplitude.Take(maxFrequencyFold).ToArray();
                    bodeFrequency = bodeFrequency.Take(maxFrequencyFold).ToArray();
                }
                // Phases are subtracted after any chirp truncation so both arrays have the same
                // length. The result is then wrapped and converted to degrees in place.
                bodePhase = Bode.SubtractPhases(stimulusPhase, responsePhase);

                Bode.Wrap(bodePhase);
                bodePhase.RadianToDegree();

                var phaseData = new Dictionary<string, Matrix<double>> {
                    {"time".WithUpperFirstChar(), time.ToMatrix()},
                    {"bodeFrequency".WithUpperFirstChar(), bodeFrequency.ToMatrix()},
                    {"inputSignal".WithUpperFirstChar(), stimulus.ToMatrix()},
                    {"outputSignal".WithUpperFirstChar(), response.ToMatrix()},
                    {"inputAmplitude".WithUpperFirstChar(), stimulusAmplitude.ToMatrix()},
                    {"outputAmplitude".WithUpperFirstChar(), responseAmplitude.ToMatrix()},
                    {"inputPhase".WithUpperFirstChar(), stimulusPhase.ToMatrix()},
                    {"outputPhase".WithUpperFirstChar(), responsePhase.ToMatrix()},
                    {"bodeAmplitude".WithUpperFirstChar(), bodeAmplitude.ToMatrix()},
                    {"bodePhase".WithUpperFirstChar(), bodePhase.ToMatrix()}
                };

                MatlabWriter.Write(fileName, phaseData);
            }

        }

        protected override void SaveExcel(string fileName)
        {
            var doc = new XLWorkbook();
            // The sheet is named after the four series joined by hyphens. For example, four
            // eight-character names join to 35 characters and are cut to 30 below.
            string sheetName = string.Join("-", ChannelsData.Select(series => series.SeriesName));

            if (sheetName.Length > 30)
                sheetName = sheetName.Substring(0, 30);

            IXLWorksheet data = doc.Worksheets.Add(sheetName);
            data.Row(1).Style.Font.Bold = true;
            data.ColumnWidth = 11;
            data.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            data.Cell(1, 1).Value = "Time, s";
            for (var i = 0; i < 4; i++)
            {
                data.Cell(1, i + 2).Value = ChannelsData[i].SeriesName;
            }

            // Writes 2048 data rows below the header, with time from channel 0 and one column per
            // channel, so each channel must hold at least 2048 points.
            for (var i = 2; i < 2048 + 2; i++)
            {
                data.Cell(i, 1).Value = ChannelsData[0].XValues[i - 2].ToInvariantString();
                for (int j = 0; j < 4; j++)
                {
                    data.Cell(i, j + 2).Value = ChannelsData[j].YValues[i - 2].ToInvariantString();
                }
            }

            // The parameters sheet is added only when the DTO carried parameter values.
            if (PostReceiveParametersValues != null)
                ExcelHelper.FillParametersSheet(doc.Worksheets.Add("Parameters"), PostReceiveParametersValues);

            doc.SaveAs(fileName);
        }

        /// <summary>
        /// Serializes the Data DTO rather than ChannelsData, so the file holds the loaded values
        /// rather than the chart series.
        /// </summary>
        protected override void SaveBinary(string filename)
        {
            var formatter = new BinaryFormatter();
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                formatter.Serialize(fs, Data);
            }
        }

        /// <summary>
        /// When a pair is chosen and data exists, both curves are rebuilt from scratch. Otherwise
        /// the current curves are only renamed to bare prefixes. Chart-title notifications are
        /// raised in both cases, but ResponseUpdated fires only after a recomputation.
        /// </summary>
        protected override void UpdateResponses()
        {
            if (SelectedInputSignal != -1 && SelectedOutputSignal != -1 && ChannelsData[0].HasValues)
            {
                BodeMagnitude = new XyDataSeries<double, double>();
                BodePhase = new XyDataSeries<double, double>();
                if (SelectedInputSignal == SelectedOutputSignal)
                {
                    // For a same-channel pair only a magnitude spectrum is built. BodePhase stays
                    // empty, and the phase title and the Excel phase column rely on that.
                    Complex[] freqResponse = Butterfly
                                           .DecimationInFrequency(ChannelsData[SelectedInputSignal], true).Normalize();

                    double[] bodeAmplitude = Bode.CalculateAmplitude(freqResponse);
                    double[] bodeFrequency = Bode.GetBodeFrequency(ChannelsData[0].XValues[1], freqResponse.Length);

                    BodeMagnitude.Append(bodeFrequency, bodeAmplitude);
                    BodeMagnitude.SeriesName = $"A_{InputName}";
                }
                else
                {
                    Complex[] stimulusFreqResponse = Butterfly
                                                    .DecimationInFrequency(ChannelsData[SelectedInputSignal], true)
                                                    .Normalize();

                    Complex[] responseFreqResponse = Butterfly
                                                    .DecimationInFrequency(ChannelsData[SelectedOutputSignal], true)
                                                    .Normalize();


                    BodeMagnitude.SeriesName = $"A_{InputName}_{OutputName}";
                    BodePhase.SeriesName = $"P_{InputName}_{OutputName}";

                    var stimulusPhase = stimulusFreqResponse.Select(i => i.Phase).ToArray();

                    var responsePhase = responseFreqResponse.Select(i => i.Phase).ToArray();

                    // By default, 1024 bins are kept. With IsChirp, the index found from the
                    // stimulus phase replaces that count; an index of 300, for example, leaves 300
                    // points in both curves and 300 rows in the Excel export.
                    int maxFrequencyFold = 1024;
                    if (IsChirp)
                    {
                        maxFrequencyFold = Bode.GetChirpMaxFrequencyIndex(stimulusPhase);
                        stimulusPhase = stimulusPhase.Take(maxFrequencyFold).ToArray();
                        responsePhase = responsePhase.Take(maxFrequencyFold).ToArray();
                    }

                    IEnumerable<double> bodeAmplitudeData = Bode
                        .CalculateAmplitude(stimulusFreqResponse, responseFreqResponse)
                        .Take(maxFrequencyFold);

                    // The frequency axis is built for exactly maxFrequencyFold points so it
                    // matches the truncated amplitude and phase arrays passed to Append.
                    double[] bodeFrequency = Bode.GetBodeFrequency(ChannelsData[0].XValues[1], maxFrequencyFold);
                    BodeMagnitude.Append(bodeFrequency, bodeAmplitudeData);

                    var phaseDifference = Bode.SubtractPhases(stimulusPhase, responsePhase);
                    Bode.Wrap(phaseDifference);
                    phaseDifference.RadianToDegree();

                    BodePhase.Append(bodeFrequency, phaseDifference);
                }

                ResponseUpdated?.Invoke();
            }
            else
            {
                BodeMagnitude.SeriesName = "A_";
                BodePhase.SeriesName = "P_";
            }

            NotifyOfPropertyChange(() => BodeMagnitudeChartName);
            NotifyOfPropertyChange(() => BodePhaseChartName);
        }

        /// <summary>
        /// Signal names are rebuilt from the current series names. The selection returns to -1, so
        /// UpdateResponses computes nothing until a new pair is chosen.
        /// </summary>
        public void FlushResponses()
        {
            SignalNames = new ObservableCollection<string>(ChannelsData.Select(series => series.SeriesName));
            BodeMagnitude = new XyDataSeries<double, double>();
            BodePhase = new XyDataSeries<double, double>();
            SelectedInputSignal = -1;
            SelectedOutputSignal = -1;

            NotifyOfPropertyChange(() => BodeMagnitudeChartName);
            NotifyOfPropertyChange(() => BodePhaseChartName);
        }
    }
}
