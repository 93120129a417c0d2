/*
 * Edits an oscilloscope trigger and returns it as the dialog result, validating the level through
 * IDataErrorInfo. TriggerLevel holds the raw integer level and ScaledTriggerLevel the level
 * multiplied by the source's Scale; writing the scaled value rounds back into the raw field. For
 * logic sources the level is a bit number picked through SelectedLogicSignal, and HasErrors reads
 * false. Confirm packs the backing fields into a new Trigger, while Cancel closes with null.
 */
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using QuataTix.Models.POCO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class TriggerSelectionViewModel : DialogViewModel<Trigger>, IDataErrorInfo
    {
        #region Fields

        private int _triggerType;

        private TriggerSource _triggerSource;

        private int _triggerLevel;

        private uint _triggerPosition;

        private List<TriggerSource> _triggerSources;

        /// <summary>
        /// Full list of logic signals from the caller; AvailableLogicSignals is the subset sharing
        /// the current source's IndexSW.
        /// </summary>
        private readonly ObservableCollection<LogicOscilloscopeSignal> _logicalSignals;

        private ObservableCollection<LogicOscilloscopeSignal> _availableLogicSignals;

        private LogicOscilloscopeSignal _selectedLogicSignal;

        private bool _canCanceled;

        #endregion

        public TriggerSelectionViewModel(Trigger current, List<TriggerSource> sources,
            ObservableCollection<LogicOscilloscopeSignal> logicalSignals, bool canCancel = true)
        {
            DisplayName = "TriggerDialog_Title".GetLocalizedValue<string>();
            // Must be assigned before TriggerSource, whose setter filters this list for logic
            // sources.
            _logicalSignals = logicalSignals;

            // Set first while _hasErrors is still false, so the HasErrors check in its setter
            // short-circuits before reading the not-yet-assigned TriggerSource.
            TriggerType = current.TriggerType;
            TriggerPosition = current.TriggerPosition;
            // At this point _triggerLevel is still 0, so the setter's scaled level and
            // logic-signal match are provisional; the following lines redo both with the real
            // level.
            TriggerSource = current.TriggerSource;
            TriggerSources = sources;
            TriggerLevel = current.TriggerLevel;
            ScaledTriggerLevel = current.TriggerLevel * current.TriggerSource.Source.Scale;
            CanCanceled = canCancel;
            if (_triggerSource.Source.IsLogic)
            {
                _selectedLogicSignal = logicalSignals.FirstOrDefault(ls =>
                    ls.IndexSW == TriggerSource.Source.IndexSW && ls.BitNumber == TriggerLevel);
            }
        }

        #region Props

        public bool CanCanceled
        {
            get => _canCanceled;
            set => Set(ref _canCanceled, value);
        }

        public List<TriggerSource> TriggerSources
        {
            get => _triggerSources;
            set => Set(ref _triggerSources, value);
        }

        public ObservableCollection<LogicOscilloscopeSignal> AvailableLogicSignals
        {
            get => _availableLogicSignals;
            set => Set(ref _availableLogicSignals, value);
        }

        /// <summary>
        /// For a logic source, choosing a signal makes its bit number the trigger level; null or
        /// non-logic selections leave the level alone.
        /// </summary>
        public LogicOscilloscopeSignal SelectedLogicSignal
        {
            get => _selectedLogicSignal;
            set
            {
                Set(ref _selectedLogicSignal, value);
                if (value != null && _triggerSource.Source.IsLogic)
                    TriggerLevel = value.BitNumber;
            }
        }

        public int TriggerType
        {
            get => _triggerType;
            set
            {
                Set(ref _triggerType, value);

                // When validation last failed, a type change resets the level to 0 through
                // ScaledTriggerLevel, which also zeroes the raw level.
                if (HasErrors)
                {
                    ScaledTriggerLevel = 0;
                }
            }
        }

        public TriggerSource TriggerSource
        {
            get => _triggerSource;
            set
            {
                Set(ref _triggerSource, value);
                // HasErrors depends on the source's IsLogic, so its binding is refreshed whenever
                // the source changes.
                NotifyOfPropertyChange(() => HasErrors);
                ScaledTriggerLevel = _triggerLevel * _triggerSource.Source.Scale;
                if (value.Source.IsLogic)
                {
                    AvailableLogicSignals =
                        new ObservableCollection<LogicOscilloscopeSignal>(_logicalSignals.Where(ls =>
                            ls.IndexSW == value.Source.IndexSW));
                    SelectedLogicSignal = _logicalSignals.FirstOrDefault(ls =>
                        ls.IndexSW == TriggerSource.Source.IndexSW && ls.BitNumber == TriggerLevel);
                }
            }
        }

        public int TriggerLevel
        {
            get => _triggerLevel;
            set
            {
                Set(ref _triggerLevel, value);
                NotifyOfPropertyChange(() => ScaledTriggerLevel);
            }
        }

        public double ScaledTriggerLevel
        {
            get => _scaledTriggerLevel;
            set
            {
                Set(ref _scaledTriggerLevel, value);
                // Written straight to the field, so no TriggerLevel notification is raised. With
                // Scale 0.5, 50.3 / 0.5 = 100.6 rounds to 101. A Scale of 0 makes Convert.ToInt32
                // throw.
                _triggerLevel = Convert.ToInt32(value / TriggerSource.Source.Scale);
            }
        }

        public uint TriggerPosition
        {
            get => _triggerPosition;
            set => Set(ref _triggerPosition, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Uses the backing fields, so the raw level is whatever the last scaled or bit-number edit
        /// produced.
        /// </summary>
        public void Confirm()
        {
            var trigger = new Trigger
            {
                TriggerType = _triggerType,
                TriggerLevel = _triggerLevel,
                TriggerPosition = _triggerPosition,
                TriggerSource = _triggerSource
            };
            Close(trigger);
        }

        public void Cancel()
        {
            Close(null);
        }

        #endregion

        #region Description

        private bool _hasErrors;

        public bool HasErrors
        {
            get => _hasErrors && !TriggerSource.Source.IsLogic;
            set => Set(ref _hasErrors, value);
        }

        public string Error => null;

        private double _scaledTriggerLevel;

        public string this[string propertyName]
        {
            get
            {
                // Проверка свойств.
                string errorMessage = null;
                if (propertyName == nameof(ScaledTriggerLevel))
                {
                    var scale = TriggerSource.Source.Scale;
                    // Range is checked on the raw level, -30000 or 0 up to 30000, but reported in
                    // scaled units; with Scale 0.5 and a signed source the message shows -15000
                    // and 15000.
                    var minValue = TriggerSource.Source.SignedValue ? -30_000 : 0;
                    if (_triggerLevel < minValue || _triggerLevel > 30_000)
                        errorMessage = string.Format(
                            "Parameter_DataErrorInfoMinMaxValue".GetLocalizedValue<string>(), minValue * scale,
                            30_000 * scale);
                    // The decimal remainder tests that the scaled level is a whole multiple of
                    // Scale; 50.3 % 0.5 = 0.3 fails. This message replaces the range message when
                    // both apply.
                    if (Convert.ToDecimal(ScaledTriggerLevel) % Convert.ToDecimal(scale) != 0)
                        errorMessage = string.Format(
                            "Parameter_DataErrorInfoScaleError".GetLocalizedValue<string>(), scale);

                    // Only the level's validation updates HasErrors, so asking about other
                    // properties leaves it as it is.
                    HasErrors = !string.IsNullOrEmpty(errorMessage);
                }

                return errorMessage;
            }
        }

        #endregion
    }
}
