/*
 * Shows the sampling rates held in the database context's local cache. The list is filled at
 * construction and replaced with a fresh collection each time the context raises DbChanged, and
 * Set then raises the change notice so bound views pick up the new list.
 */
using System.Collections.ObjectModel;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using Newtonsoft.Json;
using File = System.IO.File;

namespace QuataTix.ViewModels.Workspace.Settings
{
    public class SamplingRateSettingsViewModel : LocalizedScreen
    {
        private readonly IDatabaseContext _db;

        private ObservableCollection<SamplingRate> _samplingRates;

        public SamplingRateSettingsViewModel(IDatabaseContext db)
        {
            _db = db;
            SamplingRates = db.SamplingRates.Local.ToObservableCollection();

           
            _db.DbChanged += () =>
            {
                SamplingRates = _db.SamplingRates.Local.ToObservableCollection();
            };
        }

        public ObservableCollection<SamplingRate> SamplingRates
        {
            get => _samplingRates;
            set => Set(ref _samplingRates, value);
        }
    }
}
