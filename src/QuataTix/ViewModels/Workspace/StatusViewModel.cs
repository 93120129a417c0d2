/*
 * Shows the drive's status bits grouped by status group. The constructor loads the groups from the
 * database context, builds a flat tree from every group after the first, and selects the second
 * group. Selecting a group lists its statuses by bit number and decides whether the inversion
 * column is shown. UpdateInversion packs the inversion flags of the shown statuses into one 16-bit
 * word and writes it to the DINLEV parameter.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.POCO;


namespace QuataTix.ViewModels.Workspace
{
    public class StatusViewModel : LocalizedScreen
    {
        private readonly IDrive _drive;
        private BindingList<Status> _displayedStatuses;

        private BindingList<StatusGroup> _statusGroups;
        private ObservableCollection<StatusGroup> _statusTree;
        private bool _displayedStatusesVisibility;
        private readonly IDatabaseContext _db;
        private Visibility _inversionVisibility;

        public StatusViewModel(IDrive drive, IDatabaseContext db)
        {
            _drive = drive;
            _db = db;
            StatusGroups = db.StatusGroups.Local.ToBindingList();
            CreateStatusTree();
            // StatusGroups[1] is the first entry of the tree, so at least two groups must be
            // loaded.
            StatusSetSelectedItem(StatusGroups[1]);
        }

        public BindingList<Status> DisplayedStatuses
        {
            get => _displayedStatuses;
            set => Set(ref _displayedStatuses, value);
        }

        public BindingList<StatusGroup> StatusGroups
        {
            get => _statusGroups;
            set => Set(ref _statusGroups, value);
        }

        public ObservableCollection<StatusGroup> StatusTree
        {
            get => _statusTree;
            private set => Set(ref _statusTree, value);
        }

        public bool DisplayedStatusesVisibility
        {
            get => _displayedStatusesVisibility;
            private set => Set(ref _displayedStatusesVisibility, value);
        }

        public Visibility InversionVisibility
        {
            get => _inversionVisibility;
            set => Set(ref _inversionVisibility, value);
        }

        private void CreateStatusTree()
        {
            StatusTree = new ObservableCollection<StatusGroup>();
            // Starting at 1 skips index 0, so the first loaded group never appears in the tree.
            for (var i = 1; i < StatusGroups.Count; i++)
            {
                StatusTree.Add(StatusGroups[i]);
            }
        }

        public void StatusSetSelectedItem(StatusGroup item)
        {
            // Groups are compared by reference. Statuses are ordered by BitNumber so that list
            // position i lines up with bit i of the inversion word.
            var statuses = _drive.Statuses
                .Where(c => c.Group == item)
                .OrderBy(s => s.BitNumber)
                .ToList();
            DisplayedStatuses = new BindingList<Status>(statuses);
            DisplayedStatusesVisibility = DisplayedStatuses.Count != 0;
            // All listed statuses share the selected group, so the first one's CanInverse decides
            // for the whole list; an empty list hides the column.
            InversionVisibility = DisplayedStatusesVisibility && DisplayedStatuses[0].Group.CanInverse
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public void UpdateInversion(object sender, KeyEventArgs e)
        {
            // Only the left Alt key triggers the write, and then the inversion word is sent. WPF
            // reports Alt as a system key, under SystemKey.
            if (e.Key == Key.LeftAlt || e.Key == Key.System && e.SystemKey == Key.LeftAlt)
            {
                UpdateInversion();
            }
        }

        public void UpdateInversion()
        {
            // Nothing is written unless the inversion column is shown.
            if (InversionVisibility != Visibility.Visible)
            {
                return;
            }

            ushort inversion = 0;
            // Reads exactly the first 16 listed statuses. For example, if only positions 0 and 3
            // are inverted, inversion is 1 | 8 = 9.
            for (var i = 0; i != 16; i++)
            {
                if (DisplayedStatuses[i].Inversion)
                {
                    inversion |= (ushort) (1 << i);
                }
            }

            _drive.SetParameterValue("DINLEV", inversion);
        }
    }
}
