/*
 * Edits one of two filter slots on a drive and writes it back. Choosing a slot through
 * IsFirstFilter or IsSecondFilter reloads both slots' parameters from the drive, reads the active
 * slot's stored type into SelectedType, and that setter rebuilds CurrentFilter from the slot's
 * frequency, gain and quality values. The same reload runs whenever the drive's connection status
 * changes. SaveFilter goes the other way: it copies CurrentFilter's type, settings and
 * coefficients into the active slot's parameter objects and sends each one to the drive. The two
 * slot flags are kept opposite, so exactly one slot is active after construction.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Filters;
using QuataTix.Models.POCO;
using MahApps.Metro.Controls;
using NLog;
using System;

namespace QuataTix.ViewModels.Workspace
{
    public class FilterCalculatorViewModel : LocalizedScreen
    {
        private readonly IDrive _drive;
        /// <summary>
        /// Used only by SaveFilter, for trace, info and warning messages about the writes.
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetLogger("FilterCalculator");
        private bool _isFirstFilter;
        private bool _isSecondFilter;
        private Filter _currentFilter;

        /// <summary>
        /// Index used by UpdateFilter's switch: 0 none, 1 low pass, 2 band stop, 3 equalizer cut, 4
        /// equalizer boost. Any other value matches no case and leaves CurrentFilter unchanged.
        /// </summary>
        private int _selectedType;
        private double _yWidth;
        public FilterCalculatorViewModel(IDrive drive)
        {
            _drive = drive;
            // Assigning the property, not the field, runs ActualizeFilter. That fills the
            // parameter properties and builds the first filter before the view reads them.
            IsFirstFilter = true;
            // Any connection change reloads the slots from the drive, whether it connected or
            // disconnected.
            _drive.ConnectionStatusChanged += OnConnectionStatusChanged;
        }

        public double YWidth
        {
            get => _yWidth;
            set => Set(ref _yWidth, value);
        }

        public Filter CurrentFilter
        {
            get => _currentFilter;
            set => Set(ref _currentFilter, value);
        }

        public int SelectedType
        {
            get => _selectedType;
            set
            {
                // Set runs first so the switch in UpdateFilter sees the new index. UpdateFilter is
                // called on every assignment, even of the same value, and ActualizeFilter relies
                // on that to rebuild the filter.
                Set(ref _selectedType, value);
                UpdateFilter();
            }
        }

        public bool IsFirstFilter
        {
            get => _isFirstFilter;
            set
            {
                Set(ref _isFirstFilter, value);
                // Writes the other flag's field directly, bypassing its setter, so the pair stays
                // opposite without a second ActualizeFilter. Only the setter that receives true
                // reloads from the drive.
                _isSecondFilter = !value;
                if (value)
                {
                    ActualizeFilter();
                }
            }
        }

        public bool IsSecondFilter
        {
            get => _isSecondFilter;
            set
            {
                Set(ref _isSecondFilter, value);
                _isFirstFilter = !value;
                if (value)
                {
                    ActualizeFilter();
                }
            }
        }

        /// <summary>
        /// Slot one uses the F1 properties and slot two the F2 properties. They stay null until
        /// ActualizeFilter first runs. FRE, GL and QUA feed the filter constructors, and all nine
        /// per slot are written by SaveFilter.
        /// </summary>
        public Parameter F1FRE { get; set; }
        public Parameter F2FRE { get; set; }
        public Parameter F1QUA { get; set; }
        public Parameter F2QUA { get; set; }
        public Parameter F1GL { get; set; }
        public Parameter F2GL { get; set; }
        public Parameter F1NUM0 { get; set; }
        public Parameter F2NUM0 { get; set; }
        public Parameter F1NUM1 { get; set; }
        public Parameter F2NUM1 { get; set; }
        public Parameter F1NUM2 { get; set; }
        public Parameter F2NUM2 { get; set; }
        public Parameter F1DEN1 { get; set; }
        public Parameter F2DEN1 { get; set; }
        public Parameter F1DEN2 { get; set; }
        public Parameter F2DEN2 { get; set; }
        public Parameter F1TYPE { get; set; }
        public Parameter F2TYPE { get; set; }

        /// <summary>
        /// Builds a new filter of SelectedType from the active slot's FRE, GL and QUA values,
        /// passed in that order. The F1 set is used while IsFirstFilter is true, otherwise the F2
        /// set.
        /// </summary>
        public void UpdateFilter()
        {
            try
            {
                if (IsFirstFilter)
                {
                    switch (SelectedType)
                    {
                        case 0:
                            CurrentFilter = new NoneFilter();
                            break;
                        case 1:
                            CurrentFilter = new LowPassFilter(F1FRE.Value, F1GL.Value, F1QUA.Value);
                            break;
                        case 2:
                            CurrentFilter = new BandStopFilter(F1FRE.Value, F1GL.Value, F1QUA.Value);
                            break;
                        case 3:
                            CurrentFilter = new EqualizerCutFilter(F1FRE.Value, F1GL.Value, F1QUA.Value);
                            break;
                        case 4:
                            CurrentFilter = new EqualizerBoostFilter(F1FRE.Value, F1GL.Value, F1QUA.Value);
                            break;
                    }
                }
                else if (IsSecondFilter)
                {
                    switch (SelectedType)
                    {
                        case 0:
                            CurrentFilter = new NoneFilter();
                            break;
                        case 1:
                            CurrentFilter = new LowPassFilter(F2FRE.Value, F2GL.Value, F2QUA.Value);
                            break;
                        case 2:
                            CurrentFilter = new BandStopFilter(F2FRE.Value, F2GL.Value, F2QUA.Value);
                            break;
                        case 3:
                            CurrentFilter = new EqualizerCutFilter(F2FRE.Value, F2GL.Value, F2QUA.Value);
                            break;
                        case 4:
                            CurrentFilter = new EqualizerBoostFilter(F2FRE.Value, F2GL.Value, F2QUA.Value);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building a filter is shown with its stack trace instead of
                // propagating into the SelectedType setter. CurrentFilter then keeps its previous
                // value.
                MessageBox.ShowError(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public void ActualizeFilter()
        {
            // Re-reads all nine parameters of both slots through GetParameter(...).Clone(), even
            // though only one slot is active.
            F1FRE = _drive.GetParameter("F1FRE").Clone();
            F1QUA = _drive.GetParameter("F1QUA").Clone();
            F1GL = _drive.GetParameter("F1GL").Clone();
            F1NUM0 = _drive.GetParameter("F1NUM0").Clone();
            F1NUM1 = _drive.GetParameter("F1NUM1").Clone();
            F1NUM2 = _drive.GetParameter("F1NUM2").Clone();
            F1DEN1 = _drive.GetParameter("F1DEN1").Clone();
            F1DEN2 = _drive.GetParameter("F1DEN2").Clone();
            F1TYPE = _drive.GetParameter("F1TYPE").Clone();

            F2FRE = _drive.GetParameter("F2FRE").Clone();
            F2QUA = _drive.GetParameter("F2QUA").Clone();
            F2GL = _drive.GetParameter("F2GL").Clone();
            F2NUM0 = _drive.GetParameter("F2NUM0").Clone();
            F2NUM1 = _drive.GetParameter("F2NUM1").Clone();
            F2NUM2 = _drive.GetParameter("F2NUM2").Clone();
            F2DEN1 = _drive.GetParameter("F2DEN1").Clone();
            F2DEN2 = _drive.GetParameter("F2DEN2").Clone();
            F2TYPE = _drive.GetParameter("F2TYPE").Clone();
            
            // Cleared before SelectedType is set. If the stored type is outside 0..4, no case
            // matches, CurrentFilter stays null, and SaveFilter refuses to save.
            CurrentFilter = null;

            // The active slot's TYPE value becomes the index. For example, F2TYPE.Value 2 with
            // slot two active selects BandStopFilter, built from the freshly loaded F2 values.
            SelectedType = Convert.ToInt32(IsFirstFilter ? F1TYPE.Value : F2TYPE.Value);
        }

        /// <summary>
        /// Saves the current filter into the selected slot on the drive. It refuses while there is
        /// no filter or it has errors, while the drive is offline, or while the servo is enabled.
        /// </summary>
        public void SaveFilter()
        {
            // The || short-circuits, so HasErrors is read only when a filter exists. An offline
            // drive gets the generic message before SVEN is checked.
            if (CurrentFilter == null || CurrentFilter.HasErrors || !_drive.IsOnline)
            {
                MessageBox.ShowError(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_CanNotSaveFilter"));
                return;
            }
            // The SVEN status is looked up by name on each save rather than kept in a field.
            if (_drive.GetStatus("SVEN").Value)
            {
                MessageBox.ShowError(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_CanNotSaveFilterWhenServoEnable"));
                return;
            }
            // &= does not short-circuit, so every later write is still sent after one fails. The
            // flag only records whether all of them returned true.
            bool saveSuccessful = true;
            switch (IsFirstFilter)
            {
                case true:
                    Logger.Trace("Setting the parameters of the first filter");
                    // The filter's values go into the parameter objects before any write. B[0],
                    // B[1] and B[2] map to NUM0 to NUM2, A[1] and A[2] to DEN1 and DEN2, and A[0]
                    // has no parameter.
                    F1TYPE.Value = CurrentFilter.Type;
                    F1FRE.Value = CurrentFilter.Frequency;
                    F1QUA.Value = CurrentFilter.QualityFactor;
                    F1GL.Value = CurrentFilter.GainFactor;
                    F1NUM0.Value = CurrentFilter.FilterParameters.B[0];
                    F1NUM1.Value = CurrentFilter.FilterParameters.B[1];
                    F1NUM2.Value = CurrentFilter.FilterParameters.B[2];
                    F1DEN1.Value = CurrentFilter.FilterParameters.A[1];
                    F1DEN2.Value = CurrentFilter.FilterParameters.A[2];
                    // Slot one is sent with TYPE first, then FRE, QUA, GL, the NUM parameters and
                    // the DEN parameters.
                    saveSuccessful &= _drive.SetParameterValue(F1TYPE);
                    saveSuccessful &= _drive.SetParameterValue(F1FRE);
                    saveSuccessful &= _drive.SetParameterValue(F1QUA);
                    saveSuccessful &= _drive.SetParameterValue(F1GL);
                    saveSuccessful &= _drive.SetParameterValue(F1NUM0);
                    saveSuccessful &= _drive.SetParameterValue(F1NUM1);
                    saveSuccessful &= _drive.SetParameterValue(F1NUM2);
                    saveSuccessful &= _drive.SetParameterValue(F1DEN1);
                    saveSuccessful &= _drive.SetParameterValue(F1DEN2);
                    if (saveSuccessful)
                    {
                        // The title format receives the slot number, 1 here and 2 in the second
                        // branch.
                        MessageBox.Show(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_FilterSaveResult"), string.Format(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_FilterSaveResultTitle"), 1));
                        Logger.Info("Parameters of the first filter updated");
                    }
                    else
                    {
                        // A failed save is only logged with no message box, and the parameter
                        // objects keep the values assigned above.
                        Logger.Warn("Parameters of the first filter are not saved or saved incorrectly");
                    }
                    break;
                case false:
                    Logger.Trace("Setting the parameters of the second filter");
                    F2TYPE.Value = CurrentFilter.Type;
                    F2FRE.Value = CurrentFilter.Frequency;
                    F2QUA.Value = CurrentFilter.QualityFactor;
                    F2GL.Value = CurrentFilter.GainFactor;
                    F2NUM0.Value = CurrentFilter.FilterParameters.B[0];
                    F2NUM1.Value = CurrentFilter.FilterParameters.B[1];
                    F2NUM2.Value = CurrentFilter.FilterParameters.B[2];
                    F2DEN1.Value = CurrentFilter.FilterParameters.A[1];
                    F2DEN2.Value = CurrentFilter.FilterParameters.A[2];

                    // Slot two is sent in the reverse order, DEN2 first and TYPE last.
                    saveSuccessful &= _drive.SetParameterValue(F2DEN2);
                    saveSuccessful &= _drive.SetParameterValue(F2DEN1);
                    saveSuccessful &= _drive.SetParameterValue(F2NUM2);
                    saveSuccessful &= _drive.SetParameterValue(F2NUM1);
                    saveSuccessful &= _drive.SetParameterValue(F2NUM0);
                    saveSuccessful &= _drive.SetParameterValue(F2GL);
                    saveSuccessful &= _drive.SetParameterValue(F2QUA);
                    saveSuccessful &= _drive.SetParameterValue(F2FRE);
                    saveSuccessful &= _drive.SetParameterValue(F2TYPE);
                    if (saveSuccessful)
                    {
                        MessageBox.Show(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_FilterSaveResult"), string.Format(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_FilterSaveResultTitle"), 2));
                        Logger.Info("Parameters of the second filter updated");
                    }
                    else
                    {
                        Logger.Warn("Parameters of the second filter are not saved or saved incorrectly");
                    }
                    break;
            }
        }
        /// <summary>
        /// Reloads both slots and rebuilds CurrentFilter from the drive's values, replacing any
        /// unsaved filter object. It does not check IsOnline before reading.
        /// </summary>
        private void OnConnectionStatusChanged()
        {
            ActualizeFilter();
        }
    }
}
