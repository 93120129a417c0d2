/*
 * Collects a new logic oscilloscope signal and its description, and adds both to the database
 * context only if the signal's IndexSW matches an existing oscilloscope signal and its bit number
 * is valid. The result is true after a successful add and false on cancel.
 */
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using System;
using System.Linq;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public sealed class NewOscilloscopeLogicSignalViewModel : DialogViewModel<bool>
    {
        private readonly IDatabaseContext _db;

        private LogicOscilloscopeSignal _newSignal;
        private Description _newDescription;

        public NewOscilloscopeLogicSignalViewModel(IDatabaseContext db)
        {
            _db = db;
            _newSignal = new LogicOscilloscopeSignal();
            _newDescription = new Description();
            DisplayName = LocExtension.GetLocalizedValue<string>("NewLogicSignalDialog_Title");
        }

        public LogicOscilloscopeSignal NewSignal
        {
            get => _newSignal;
            set => Set(ref _newSignal, value);
        }

        public Description NewDescription
        {
            get => _newDescription;
            set => Set(ref _newDescription, value);
        }

        public void Add()
        {
            try
            {
                // The signal is rejected when no oscilloscope signal has the same nonzero IndexSW,
                // or when BitNumber lies outside 0 to 15, so bit 15 passes and bit 16 fails. After
                // the error box the dialog stays open.
                if (_db.OscilloscopeSignals.Local.FirstOrDefault(s => s.IndexSW == NewSignal.IndexSW) == null 
                    || NewSignal.IndexSW == 0
                    || NewSignal.BitNumber >= 16
                    || NewSignal.BitNumber < 0)
                {
                    MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_NewLogicSignalDialogIncorrectData"));
                    return;
                }
                NewSignal.Description = NewDescription;
                _db.Descriptions.Add(NewDescription);
                _db.LogicOscilloscopeSignals.Add(NewSignal);
                Close(true);
            }
            catch (Exception e)
            {
                MessageBox.ShowError(e.Message + e.StackTrace);
            }
        }

        public void Cancel()
        {
            Close(false);
        }
    }
}
