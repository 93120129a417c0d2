/*
 * Holds an oscillogram's channel series, signal names and Bode magnitude and phase series as
 * bindable properties that raise change notifications. Setting the input or output signal index
 * makes the derived class recompute the responses and refreshes the dependent flags. Save and
 * SaveResponses pick a derived writer by file type and run it on a background task. GetPoints
 * copies the channel series into plain point arrays. The shared SaveMatlab writes every named
 * channel against the first channel's X values.
 */
using System;
using System.Collections.ObjectModel;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuataTix.Models.DTO;
using MathNet.Numerics.Data.Matlab;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public abstract class Oscillogram : PropertyChangedBase
    {
        private ObservableCollection<IXyDataSeries<double, double>> _channelsData;
        private ObservableCollection<string> _signalNames;
        private IXyDataSeries<double, double> _bodeMagnitude;
        private IXyDataSeries<double, double> _bodePhase;
        /// <summary>
        /// An index into SignalNames, where -1 means no selection. Both selection fields start at
        /// 0, not -1.
        /// </summary>
        private int _selectedInputSignal;
        private int _selectedOutputSignal;
        private OscillogramData _data;
        public abstract event Action ResponseUpdated;

        public ObservableCollection<IXyDataSeries<double, double>> ChannelsData 
        { 
            get => _channelsData;
            set => Set(ref _channelsData, value);
        }
        
        public ObservableCollection<string> SignalNames
        {
            get => _signalNames;
            set
            {
                // Set returns true only when the value actually changes, so CanSaveResponse is
                // announced only then.
                if (Set(ref _signalNames, value))
                    NotifyOfPropertyChange(() => CanSaveResponse);
            }
        }

        public IXyDataSeries<double, double> BodeMagnitude
        {
            get => _bodeMagnitude;
            set => Set(ref _bodeMagnitude, value);
        }

        public IXyDataSeries<double, double> BodePhase
        {
            get => _bodePhase;
            set => Set(ref _bodePhase, value);
        }

        public OscillogramData Data
        {
            get => _data;
            set
            {
                if (Set(ref _data, value))
                    NotifyOfPropertyChange(() => CanSave);
            }
        }

        public Dictionary<string, decimal> PostReceiveParametersValues { get; set; }

        public bool CanSave => Data != null;

        public bool CanSaveResponse => SelectedInputSignal != -1 && SelectedOutputSignal != -1 && SignalNames != null;
        public int SelectedInputSignal
        {
            get => _selectedInputSignal;
            set
            {
                // CanSaveResponse is announced even when Set reports no change. A value of -1
                // returns before UpdateResponses, so clearing a selection leaves the last Bode
                // series in place. Any other value recomputes, even if it repeats the current
                // index.
                Set(ref _selectedInputSignal, value);
                NotifyOfPropertyChange(() => CanSaveResponse);
                if (value == -1) return;
                UpdateResponses();
                NotifyOfPropertyChange(() => IsOnlyBodeMagnitude);
            }
        }

        public int SelectedOutputSignal
        {
            get => _selectedOutputSignal;
            set
            {
                Set(ref _selectedOutputSignal, value);
                NotifyOfPropertyChange(() => CanSaveResponse);
                if (value == -1) return;
                UpdateResponses();
                NotifyOfPropertyChange(() => IsOnlyBodeMagnitude);
            }
        }

        /// <summary>
        /// Returns a single space when there is no selection or no names, otherwise the name at the
        /// selected index.
        /// </summary>
        public string InputName => SelectedInputSignal == -1 || SignalNames == null || SignalNames.Count == 0
            ? " " : SignalNames[SelectedInputSignal];

        public string OutputName => SelectedOutputSignal == -1 || SignalNames == null || SignalNames.Count == 0
            ? " " : SignalNames[SelectedOutputSignal];

        /// <summary>
        /// True when one index is both input and output. This includes the starting state, where
        /// both are 0, and the state where both are -1.
        /// </summary>
        public bool IsOnlyBodeMagnitude => SelectedInputSignal == SelectedOutputSignal;

        protected abstract void UpdateResponses();

        /// <summary>
        /// Runs on a background task and returns it at once, so a caller that awaits it gets any
        /// exception thrown inside it. This includes the one for Binary, which only Save accepts.
        /// </summary>
        public Task SaveResponses(FileType type, string fileName, params int[] position)
        {
            return Task.Factory.StartNew(() =>
            {
                switch(type)
                {
                    case FileType.Matlab:
                        SaveResponsesMatlab(fileName, position);
                        break;
                    case FileType.Excel:
                        SaveResponsesExcel(fileName);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            });
        }

        protected abstract void SaveResponsesExcel(string fileName);

        protected abstract void SaveResponsesMatlab(string fileName, params int[] position);

        /// <summary>
        /// Unlike SaveResponses, this accepts Binary. Any other value throws inside the task, so
        /// the error only appears to a caller that awaits or inspects the returned task.
        /// </summary>
        public Task Save(FileType type, string fileName)
        {
            return Task.Factory.StartNew(() =>
            {
                switch(type)
                {
                    case FileType.Binary:
                        SaveBinary(fileName);
                        break;
                    case FileType.Matlab:
                        SaveMatlab(fileName);
                        break;
                    case FileType.Excel:
                        SaveExcel(fileName);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            });
        }

        protected abstract void SaveExcel(string fileName);

        protected abstract void SaveBinary(string fileName);

        /// <summary>
        /// Builds one array per channel, sized to that channel's Count, pairing XValues[j] with
        /// YValues[j]. An empty ChannelsData gives an empty outer array.
        /// </summary>
        public DataPoint[][] GetPoints()
        {
            var count = ChannelsData.Count;
            var result = new DataPoint[count][];
            for(var i = 0; i < count; i++)
            {
                result[i] = new DataPoint[ChannelsData[i].Count];
                for(var j = 0; j < result[i].Length; j++)
                    result[i][j] = new DataPoint { Time = ChannelsData[i].XValues[j], Value = ChannelsData[i].YValues[j] };
            }

            return result;
        }

        /// <summary>
        /// The single "Time" matrix comes from channel 0's X values. This needs at least one
        /// channel, and every other channel's Y column is written against it. Channels with a null
        /// or empty name are left out. A repeated name, or a channel named "Time", makes
        /// Dictionary.Add throw before anything is written.
        /// </summary>
        protected void SaveMatlab(string fileName)
        {
            var data = new Dictionary<string, MathNet.Numerics.LinearAlgebra.Matrix<double>>
            {
                { "Time", ChannelsData[0].XValues.ToMatrix() }
            };
            var count = ChannelsData.Count;
            for(int i = 0; i < count; i++)
            {
                var name = ChannelsData[i].SeriesName;
                if (string.IsNullOrEmpty(name))
                    continue;
                var value = ChannelsData[i].YValues.ToMatrix();
                data.Add(name, value);
            }

            // Writes each dictionary entry as a named matrix variable in the MAT file, so keys
            // become the variable names.
            MatlabWriter.Write(fileName, data);
        }
    }
}
