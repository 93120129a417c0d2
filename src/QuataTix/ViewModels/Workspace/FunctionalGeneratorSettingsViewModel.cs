/*
 * Edits and previews the drive's functional-generator settings. Parameters are cloned from the
 * drive into local four-slot arrays, edited through bindings, and written back by
 * SaveFunctionalGeneratorSettings, which then reloads them. Edits ask for a redraw through
 * ScheduleRedrawOperation, whose one-shot 50 ms timer runs Redraw on a timer thread. Redraw turns
 * the edited values into raw integers, gets time and value arrays from SignalCalculation, and
 * passes them to AppendPoints for the chart. In operation mode 1 the first two values are shown
 * scaled by √2/100 and converted back on save. Drive events reload the values, and an
 * operation-mode change also writes default values when the current ones differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Data;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Math;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Helpers;
using NLog;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Workspace
{
    public class FunctionalGeneratorSettingsViewModel : LocalizedScreen
    {
        /// <summary>
        /// Source of every parameter and status read here and target of every write; its events
        /// drive the reloads.
        /// </summary>
        private readonly IDrive _drive;

        private IDataSeries<double, double> _signal;

        private DoubleRange _xaxisRange;
        private DoubleRange _yaxisRange;
        /// <summary>
        /// Motion type (IIT); Redraw casts its value to FGMotionType, and Const and Chirp change
        /// drawing and saving.
        /// </summary>
        private Parameter _internalInstructionType;
        /// <summary>
        /// Four slots holding clones of IIP1V..IIP4V; in operation mode 1, slots 0 and 1 hold the
        /// RMS-scaled copies made by ScaleRms.
        /// </summary>
        private Parameter[] _internalInstructionParameter;
        /// <summary>
        /// Four slots holding clones of IIP1U..IIP4U; these are what get written to the drive as
        /// units.
        /// </summary>
        private Parameter[] _internalInstructionParameterUnit;
        /// <summary>
        /// Per-slot lists of selectable units, loaded once in the constructor; every unit lookup
        /// searches these by Value.
        /// </summary>
        private List<InternalInstructionParameterUnit>[] _internalInstructionParameterUnits;
        /// <summary>
        /// Per-slot unit chosen from the matching list; it is copied into the unit parameters by
        /// UpdateInternalInstructionParameterUnits and also feeds Redraw.
        /// </summary>
        private InternalInstructionParameterUnit[] _selectedInternalInstructionParameterUnit;
        private Parameter _repeatTimes;
        private Parameter _operationMode;
        /// <summary>
        /// Holds the inverse of the drive's SVEN status once OnDriveStatusUpdated has run; while
        /// false, units are neither saved nor reset.
        /// </summary>
        private bool _canChangeUnits;
        /// <summary>
        /// One-shot timer, because AutoReset is false: each Start raises Elapsed once, 50 ms later,
        /// on a thread-pool thread, so Redraw runs off the UI thread.
        /// </summary>
        private readonly Timer _updater = new Timer(50) { AutoReset = false };

        private static readonly Logger Logger = LogManager.GetLogger("FunctionalGenerator");

        private string _xAxisTitleKey;

        public FunctionalGeneratorSettingsViewModel(IDrive drive)
        {
            _drive = drive;

            _internalInstructionParameter = new Parameter[4];
            _internalInstructionParameterUnit = new Parameter[4];
            _selectedInternalInstructionParameterUnit = new InternalInstructionParameterUnit[4];
            _signal = new XyDataSeries<double, double>();

            // Must be loaded before ActualizeFunctionalGenerator, which indexes these lists for
            // each slot.
            _internalInstructionParameterUnits = FunctionalGeneratorSettingsHelper.GetInternalInstructionUnits();

            ActualizeFunctionalGenerator();

            CanChangeUnits = true;

            // Subscriptions come after the first load, so every handler finds the arrays already
            // filled.
            _drive.StatusUpdated += OnDriveStatusUpdated;
            _drive.OperationModeChanged += OnOperationModeChanged;
            _drive.ConnectionStatusChanged += OnConnectionStatusChanged;
            _drive.InstructionInterfaceChanged += OnInstructionInterfaceChanged;

            _updater.Elapsed += Redraw;
        }

        #region Локализованные проперти

        /// <summary>
        /// Stores a localization key and resolves it on each read, so the title follows the current
        /// language; AppendPoints assigns either the seconds key or the milliseconds key.
        /// </summary>
        public string XAxisTitle
        {
            get
            {
                return LocExtension.GetLocalizedValue<string>(_xAxisTitleKey, (IValueConverter)null, null);
            }
            set
            {
                Set(ref _xAxisTitleKey, value);
            }
        }

        #endregion

        public IDataSeries<double, double> Signal
        {
            get
            {
                return _signal;
            }
            set
            {
                Set(ref _signal, value);
            }
        }

        public DoubleRange XAxisRange
        {
            get
            {
                return _xaxisRange;
            }
            set
            {
                Set(ref _xaxisRange, value);
            }
        }

        public DoubleRange YAxisRange
        {
            get
            {
                return _yaxisRange;
            }
            set
            {
                Set(ref _yaxisRange, value);
            }
        }

        public Parameter InternalInstructionType
        {
            get
            {
                return _internalInstructionType;
            }
            set
            {
                Set(ref _internalInstructionType, value);
            }
        }

        public Parameter[] InternalInstructionParameter
        {
            get
            {
                return _internalInstructionParameter;
            }
            set
            {
                Set(ref _internalInstructionParameter, value);
            }
        }

        public Parameter[] InternalInstructionParameterUnit
        {
            get
            {
                return _internalInstructionParameterUnit;
            }
            set
            {
                Set(ref _internalInstructionParameterUnit, value);
            }
        }

        public bool CanChangeUnits
        {
            get
            {
                return _canChangeUnits;
            }
            set
            {
                Set(ref _canChangeUnits, value);
            }
        }

        public List<InternalInstructionParameterUnit>[] InternalInstructionParameterUnits
        {
            get
            {
                return _internalInstructionParameterUnits;
            }
            set
            {
                Set(ref _internalInstructionParameterUnits, value);
            }
        }

        public InternalInstructionParameterUnit[] SelectedInternalInstructionParameterUnit
        {
            get
            {
                return _selectedInternalInstructionParameterUnit;
            }
            set
            {
                Set(ref _selectedInternalInstructionParameterUnit, value);
            }
        }

        public Parameter RepeatTimes
        {
            get
            {
                return _repeatTimes;
            }
            set
            {
                Set(ref _repeatTimes, value);
            }
        }

        public Parameter OperationMode
        {
            get
            {
                return _operationMode;
            }
            set
            {
                Set(ref _operationMode, value);
            }
        }

        /// <summary>
        /// Builds a fresh chart series from the calculated arrays. Two zero points come before the
        /// data, one and two steps before zero; for every type except Const, two zero points also
        /// follow the last sample. Example: time {0, 5, 10} gives zero points at -10 and -5, and
        /// when the type is not Const, at 15 and 20. Fewer than two samples, or an empty array,
        /// make this throw, and Redraw then clears the chart.
        /// </summary>
        private void AppendPoints(double[] time, double[] value)
        {
            var series = new XyDataSeries<double, double>();
            series.AcceptsUnsortedData = true;
            // Assigning a new series, rather than only clearing the old one, raises the change
            // notification so the chart rebinds.
            Signal = series;

            // Times of 6000 or more are shown in seconds. Example: a maximum of 6000 becomes 6,
            // and every time is divided by 1000.
            if (time.Max() >= 6000)
            {
                XAxisTitle = "FG_ChartXAxisTitleS";
                time = time.Select(t => t / 1000).ToArray();
            }
            else
            {
                XAxisTitle = "FG_ChartXAxisTitleMs";
            }

            // The gap for the padding points is the second sample's time.
            var step = time[1];

            Signal.Clear();
            Signal.Append(-step - step, new double[] { 0 });
            Signal.Append(-step, new double[] { 0 });

            Signal.Append(time, new[]
            {
                value
            });

            if ((int)InternalInstructionType.Value != (int)FGMotionType.Const)
            {
                Signal.Append(time[time.Length - 1] + step, new[]
                {
                    (double)0
                });
                Signal.Append(time[time.Length - 1] + step + step, new[]
                {
                    (double)0
                });
            }

            XAxisRange = FunctionalGeneratorSettingsHelper.GetXRange(Signal.XValues);
            YAxisRange = FunctionalGeneratorSettingsHelper.GetYRange(Signal.YValues);
        }

        /// <summary>
        /// True only when the string indexer of all four parameters returns null or empty for
        /// "Value".
        /// </summary>
        private bool IsInternalInstructionValid => string.IsNullOrEmpty(InternalInstructionParameter[0]["Value"])
            && string.IsNullOrEmpty(InternalInstructionParameter[1]["Value"])
            && string.IsNullOrEmpty(InternalInstructionParameter[2]["Value"])
            && string.IsNullOrEmpty(InternalInstructionParameter[3]["Value"]);

        /// <summary>
        /// Вызывает метод перерисовки сигнала с задержкой в 50мс (чтобы меньше грузить проц)
        /// </summary>
        public void ScheduleRedrawOperation()
        {
            _updater.Start();
        }

        private readonly object _updateLocker = new object();
        /// <summary>
        /// Runs from the timer thread; the lock keeps two overlapping redraws from rebuilding
        /// Signal at the same time.
        /// </summary>
        private void Redraw(object sender, ElapsedEventArgs e)
        {
            lock (_updateLocker)
            {
                // Updates the IIP4 maximum first, under the lock and before the validity check.
                LimitChirpFrequency();

                try
                {
                    if (!IsInternalInstructionValid)
                    {
                        ClearSignal();
                        return;
                    }

                    // Converts each displayed value to the drive's raw integer. Example: 1.41 with
                    // Scale 0.01 gives 141. A value outside the Int16 range throws, and a null
                    // selected unit throws on the next line; the catch clears the chart in both
                    // cases.
                    var intData = InternalInstructionParameter.Select(p => Convert.ToInt16(p.Value / p.Scale)).ToArray();
                    var intUnits = SelectedInternalInstructionParameterUnit.Select(u => Convert.ToUInt16(u.Value)).ToArray();
                    var repeats = Convert.ToUInt16(RepeatTimes.Value);

                    var motionType = (FGMotionType)(int)InternalInstructionType.Value;
                    // Encoder resolution (ENCR) and period (SVER) are read from the drive on every
                    // redraw rather than cached.
                    var encoderResolution = Convert.ToInt32(_drive.GetParameter("ENCR").Value);
                    var encoderPeriod = Convert.ToInt32(_drive.GetParameter("SVER").Value);

                    SignalCalculation.GetSignal(out var time, out var value, intData, intUnits, (OperationMode)(int)OperationMode.Value, repeats, motionType, encoderResolution, encoderPeriod);

                    AppendPoints(time, value);
                }
                catch
                {
                    ClearSignal();
                }
            }

        }

        /// <summary>
        /// Resets to the empty state: no points, X from 0 to 10 and Y from -10 to 10.
        /// </summary>
        private void ClearSignal()
        {
            Signal.Clear();
            XAxisRange = new DoubleRange(0, 10);
            YAxisRange = new DoubleRange(-10, 10);
        }

        /// <summary>
        /// Copies the four chosen units into the unit parameters, so a later save writes them, then
        /// asks for a redraw.
        /// </summary>
        public void UpdateInternalInstructionParameterUnits()
        {
            for (int i = 0; i < 4; i++)
            {
                InternalInstructionParameterUnit[i].Value = SelectedInternalInstructionParameterUnit[i].Value;
            }

            ScheduleRedrawOperation();
        }

        /// <summary>
        /// Replaces the local copies with fresh clones from the drive, so unsaved edits are lost.
        /// Assigning single array elements raises no notification, hence the explicit notifications
        /// at the end.
        /// </summary>
        public void ActualizeFunctionalGenerator()
        {
            InternalInstructionType = _drive.GetParameter("IIT").Clone();
            RepeatTimes = _drive.GetParameter("PCRT").Clone();
            OperationMode = _drive.GetParameter("OPMOD").Clone();

            // With the instruction interface off (INST is 0), the local copy is forced to mode 1;
            // the drive's OPMOD is only changed if a save follows.
            var isInstructionInterfaceEnabled = _drive.GetParameter("INST").Value != 0;
            if (!isInstructionInterfaceEnabled)
            {
                OperationMode.Value = 1;
            }

            if (OperationMode.Value != 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    InternalInstructionParameter[i] = _drive.GetParameter($"IIP{i + 1}V").Clone();
                    InternalInstructionParameterUnit[i] = _drive.GetParameter($"IIP{i + 1}U").Clone();

                    // FirstOrDefault leaves the slot null when no listed unit matches the drive's
                    // value; Redraw then fails and clears the chart.
                    SelectedInternalInstructionParameterUnit[i] = _internalInstructionParameterUnits[i]
                        .FirstOrDefault(u => u.Value == InternalInstructionParameterUnit[i].Value);
                }
            }
            else
            {
                // In mode 1, slots 0 and 1 come from ScaleRms and only slots 2 and 3 are taken
                // raw.
                ScaleRms();

                InternalInstructionParameter[2] = _drive.GetParameter($"IIP3V").Clone();
                InternalInstructionParameter[3] = _drive.GetParameter($"IIP4V").Clone();

                for (int i = 0; i < 4; i++)
                {
                    InternalInstructionParameterUnit[i] = _drive.GetParameter($"IIP{i + 1}U").Clone();

                    SelectedInternalInstructionParameterUnit[i] = _internalInstructionParameterUnits[i]
                        .FirstOrDefault(u => u.Value == InternalInstructionParameterUnit[i].Value);
                }
            }

            NotifyOfPropertyChange(() => InternalInstructionParameter);
            NotifyOfPropertyChange(() => InternalInstructionParameterUnit);
            NotifyOfPropertyChange(() => SelectedInternalInstructionParameterUnit);

            ScheduleRedrawOperation();
        }

        /// <summary>
        /// Reloads IIP1V and IIP2V from the drive and multiplies value, minimum and maximum by
        /// √2/100, rounded to 2 places. Example: a raw 100 becomes 1.41, and with Scale 0.01 Redraw
        /// sends 141. Each call starts from a fresh clone, so calling it again does not compound
        /// the scaling.
        /// </summary>
        private void ScaleRms()
        {
            var sqrt2 = Convert.ToDecimal(System.Math.Sqrt(2));

            for (int i = 0; i < 2; i++)
            {
                InternalInstructionParameter[i] = _drive.GetParameter($"IIP{i + 1}V").Clone();

                InternalInstructionParameter[i].Value = decimal.Round(InternalInstructionParameter[i].Value * sqrt2 / 100, 2);
                InternalInstructionParameter[i].MinValue = decimal.Round(InternalInstructionParameter[i].MinValue * sqrt2 / 100, 2);
                InternalInstructionParameter[i].MaxValue = decimal.Round(InternalInstructionParameter[i].MaxValue * sqrt2 / 100, 2);
                InternalInstructionParameter[i].Scale = 0.01m;
            }
        }

        /// <summary>
        /// Puts back the unscaled drive values for slots 0 and 1, undoing ScaleRms.
        /// </summary>
        private void UnscaleRms()
        {
            for (int i = 0; i < 2; i++)
            {
                InternalInstructionParameter[i] = _drive.GetParameter($"IIP{i + 1}V").Clone();
            }
        }

        /// <summary>
        /// Writes every parameter, even after one fails, because &amp;= on bool always evaluates
        /// its right side; success records whether all writes succeeded. The final reload makes the
        /// view show what the drive now holds and discards the temporary conversions.
        /// </summary>
        public void SaveFunctionalGeneratorSettings(bool silentSave = false)
        {
            var success = true;

            Logger.Trace("Setting the parameters of the functional generator");

            if (OperationMode.Value != 1)
            {
                foreach (var item in InternalInstructionParameter)
                {
                    success &= _drive.SetParameterValue(item);
                }
            }
            else
            {
                // Inverse of ScaleRms. Example: 1.41 / 1.41421 * 100 = 99.70, which
                // Convert.ToInt32 rounds to 100. This changes the local objects, and the final
                // reload replaces them.
                var sqrt2 = Convert.ToDecimal(System.Math.Sqrt(2));
                var ip1 = InternalInstructionParameter[0];
                var ip2 = InternalInstructionParameter[1];
                ip1.Value = Convert.ToInt32(ip1.Value / sqrt2 * 100);
                ip2.Value = Convert.ToInt32(ip2.Value / sqrt2 * 100);

                success &= _drive.SetParameterValue(ip1);
                success &= _drive.SetParameterValue(ip2);
                success &= _drive.SetParameterValue(InternalInstructionParameter[2]);
                success &= _drive.SetParameterValue(InternalInstructionParameter[3]);
            }

            // Units are sent only while changes are allowed, that is, while the SVEN status is not
            // set.
            if (CanChangeUnits)
            {
                foreach (var item in InternalInstructionParameterUnit)
                {
                    success &= _drive.SetParameterValue(item);
                }
            }

            success &= _drive.SetParameterValue(RepeatTimes);
            success &= _drive.SetParameterValue(InternalInstructionType);

            if (success)
            {
                Logger.Info("Parameters of the functional generator updated");
            }
            else
            {
                Logger.Warn("Parameters of the functional generator are not saved or saved incorrectly");
            }

            // A Chirp setup also makes the drive recalculate its command generator after the
            // writes.
            if ((int)InternalInstructionType.Value == (int)FGMotionType.Chirp)
            {
                _drive.CalculateCommandGenerator();
            }

            // A silent save, as in SetSafeSettings, shows no message box, and a failed save shows
            // none either.
            if (!silentSave & success)
            {
                MessageBox.Show(LocExtension.GetLocalizedValue<string>("Box_FGParametersSaved", (IValueConverter)null, null),
                    LocExtension.GetLocalizedValue<string>("Box_FGParametersSavedTitle", (IValueConverter)null, null));
            }

            ActualizeFunctionalGenerator();
        }

        private void LimitChirpFrequency()
        {
            // For type 4, the IIP4 maximum is bound to the current IIP3 value; otherwise it goes
            // back to the drive's IIP4 maximum.
            InternalInstructionParameter[3].MaxValue = InternalInstructionType.Value == (int)FGMotionType.Chirp
                ? InternalInstructionParameter[2].Value
                : _drive.GetParameter($"IIP4V").MaxValue;
            // Raises a change for Value so the bindings re-read it against the new maximum.
            InternalInstructionParameter[3].NotifyOfPropertyChange("Value");
        }

        /// <summary>
        /// Writes a fixed default setup and saves it silently. In mode 1, the first value 0.01 is
        /// in the scaled units, which the save converts to the raw value 1. Units are reset only
        /// when allowed; otherwise only the warning is logged.
        /// </summary>
        private void SetSafeSettings()
        {
            InternalInstructionParameter[0].Value = OperationMode.Value == 1 ? 0.01m : 1m;
            InternalInstructionParameter[1].Value = 0m;
            InternalInstructionParameter[2].Value = 2m;
            InternalInstructionParameter[3].Value = 1m;

            if (CanChangeUnits)
            {
                SetSafeUnits();
            }
            else
            {
                Logger.Warn("Failed to set safe parameter units");
            }

            SaveFunctionalGeneratorSettings(true);
        }

        /// <summary>
        /// Sets every slot to the unit whose value is 0; First throws when a list has no such unit.
        /// </summary>
        private void SetSafeUnits()
        {
            for (int i = 0; i < 4; i++)
            {
                InternalInstructionParameterUnit[i].Value = 0;

                SelectedInternalInstructionParameterUnit[i] = _internalInstructionParameterUnits[i]
                    .First(u => u.Value == 0);
            }
        }

        /// <summary>
        /// Mirrors the values SetSafeSettings writes, so it is true right after a successful safe
        /// save. It compares against the current local copies, which are scaled in mode 1.
        /// </summary>
        private bool CheckSafeSettings()
        {
            return InternalInstructionParameter[0].Value == (OperationMode.Value == 1 ? 0.01m : 1m) &&
                InternalInstructionParameter[1].Value == 0 &&
                InternalInstructionParameter[2].Value == 2m &&
                InternalInstructionParameter[3].Value == 1m &&
                InternalInstructionParameterUnit[0].Value == 0 &&
                InternalInstructionParameterUnit[1].Value == 0 &&
                InternalInstructionParameterUnit[2].Value == 0 &&
                InternalInstructionParameterUnit[3].Value == 0;
        }

        private void OnDriveStatusUpdated()
        {
            // Units may change only while SVEN is not set; nothing happens unless that permission
            // flips.
            var canChangeUnits = !_drive.GetStatus("SVEN").Value;
            if (_canChangeUnits != canChangeUnits)
            {
                for (int i = 0; i < 4; i++)
                {
                    InternalInstructionParameterUnit[i] = _drive.GetParameter($"IIP{i + 1}U").Clone();

                    // First throws when the drive reports a unit value that is not in the slot's
                    // list.
                    SelectedInternalInstructionParameterUnit[i] = _internalInstructionParameterUnits[i]
                        .First(u => u.Value == InternalInstructionParameterUnit[i].Value);
                }

                NotifyOfPropertyChange(() => InternalInstructionParameterUnit);
                NotifyOfPropertyChange(() => SelectedInternalInstructionParameterUnit);

                CanChangeUnits = canChangeUnits;

                ScheduleRedrawOperation();
            }
        }

        /// <summary>
        /// Reloads, writes the default setup if the values differ from it, then reapplies the
        /// scaling for the new mode. ScaleRms and UnscaleRms each start from fresh drive clones.
        /// </summary>
        private void OnOperationModeChanged()
        {
            ActualizeFunctionalGenerator();

            if (!CheckSafeSettings())
            {
                Logger.Info("Setting safe parameter values");
                SetSafeSettings();
            }
            else
            {
                Logger.Trace("Parameters looks safe");
            }

            if (OperationMode.Value == 1)
            {
                ScaleRms();
            }
            else
            {
                UnscaleRms();
            }

            NotifyOfPropertyChange(() => InternalInstructionParameter);
            NotifyOfPropertyChange(() => InternalInstructionParameterUnits);
        }

        /// <summary>
        /// After a connection change, units are editable again until the next status update says
        /// otherwise.
        /// </summary>
        private void OnConnectionStatusChanged()
        {
            ActualizeFunctionalGenerator();
            CanChangeUnits = true;
        }

        private void OnInstructionInterfaceChanged()
        {
            ActualizeFunctionalGenerator();
        }
    }
}
