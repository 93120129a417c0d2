/*
 * Builds the parameter workspace. The constructor reads the parameter groups from the database
 * context, hides the first group unless developer mode is on, and arranges the remaining groups
 * into a tree. Selecting a group name fills DisplayedParameters from the drive. ValueEditing is
 * the DataGrid cell-edit handler: it checks an edited parameter against the drive's state, then
 * saves the edit and sends it to the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using QuataTix.Infrastructure;
using QuataTix.Models;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Workspace
{
    public class ParameterViewModel : LocalizedScreen
    {
        private readonly IDrive _drive;
        private bool _displayedParametersVisibility;
        private BindingList<Parameter> _displayedParameters;

        private ObservableCollection<ParameterGroupsTree> _parameterTree;

        public ParameterViewModel(IDatabaseContext db, IDrive drive)
        {
            _drive = drive;

            // The count is 0 in developer mode and 1 otherwise. For example, with 5 local groups
            // and developer mode off, the array holds 4 groups and the first local group is left
            // out.
            var hiddenGroupCount = ApplicationSettings
                .GetSettingByKey<bool>(
                    "DeveloperMode", false)
                ? 0
                : 1;

            var groups = new ParameterGroup[db.ParameterGroups.Local.Count - hiddenGroupCount];
            db.ParameterGroups.Local
                .ToBindingList()
                .Skip(hiddenGroupCount)
                .ToList()
                .CopyTo(groups);
            
            ParameterTree = new ObservableCollection<ParameterGroupsTree>();
            // groups.ToList() gives a separate list, so removals made while the tree is built
            // leave the array untouched.
            FillParameterTreeRoot(groups.ToList());
        }

        public BindingList<Parameter> DisplayedParameters
        {
            get => _displayedParameters;
            set => Set(ref _displayedParameters, value);
        }

        public ObservableCollection<ParameterGroupsTree> ParameterTree
        {
            get => _parameterTree;
            private set => Set(ref _parameterTree, value);
        }

        public bool DisplayedParametersVisibility
        {
            get => _displayedParametersVisibility;
            private set => Set(ref _displayedParametersVisibility, value);
        }

        private void FillParameterTreeRoot(ICollection<ParameterGroup> groups)
        {
            // Each group whose ParentGroup is null becomes a root. The Where result is copied with
            // ToList before the loop because the loop removes items from groups, which would break
            // a live enumeration.
            foreach (var parent in groups.Where(g => g.ParentGroup == null).ToList())
            {
                var node = new ParameterGroupsTree
                {
                    Node = parent
                };
                ParameterTree.Add(node);
                // A placed group is removed so later searches scan fewer items and no group is
                // added twice.
                groups.Remove(parent);
                AddChildren(node, groups);
            }
        }

        /// <summary>
        /// Depth first, attaches each remaining group whose ParentGroupId equals the parent node's
        /// Id, then does the same under that child. A group whose parent is not in the list, such
        /// as a child of the hidden first group, is never attached.
        /// </summary>
        private static void AddChildren(ParameterGroupsTree parentNode, ICollection<ParameterGroup> groups)
        {
            foreach (var group in groups.Where(p => p.ParentGroupId == parentNode.Node.Id).ToList())
            {
                var node = new ParameterGroupsTree
                {
                    Node = group
                };
                parentNode.AddChild(node);
                groups.Remove(group);
                AddChildren(node, groups);
            }
        }

        /// <summary>
        /// item is matched against the group Name of each drive parameter. The matches are sorted
        /// with IndexBSComparer, and the grid is shown only when at least one parameter matched.
        /// </summary>
        public void SetSelectedItem(string item)
        {
            var comparer = new IndexBSComparer();
            var parameters = _drive.Parameters
                .Where(c => c.Group.Name.Equals(item))
                .OrderBy(p => p.IndexBS, comparer)
                .ToList();
            DisplayedParameters = new BindingList<Parameter>(parameters);
            DisplayedParametersVisibility = DisplayedParameters.Count != 0;
        }

        public void ValueEditing(object sender, DataGridCellEditEndingEventArgs e)
        {
            var item = (Parameter) e.Row.DataContext;
            switch (e.EditAction)
            {
                case DataGridEditAction.Cancel:
                    item.CancelEdit();
                    break;
                case DataGridEditAction.Commit:
                {
                    // A non-empty string from the item's indexer for TempValue cancels the commit.
                    if (!string.IsNullOrEmpty(item[nameof(Parameter.TempValue)]))
                    {
                        item.CancelEdit();
                        break;
                    }

                    // An unchanged value is cancelled, so nothing is sent to the drive.
                    if (!item.IsValueChanged())
                    {
                        item.CancelEdit();
                        break;
                    }

                    // ENMOD and MTMOD can be changed only while the drive is offline.
                    if (item.Abbreviation == "ENMOD" || item.Abbreviation == "MTMOD")
                    {
                        if (_drive.IsOnline)
                        {
                            MessageBox.ShowError("Box_Error_CanNotChangeParameter".GetLocalizedValue<string>());
                            item.CancelEdit();
                            break;
                        }
                    }
                    
                    // A parameter with update condition 1 is refused while the SVEN status is set
                    // and the drive is online.
                    if (_drive.GetStatus("SVEN")!.Value 
                        && item.UpdateCondition.Id == 1
                        && _drive.IsOnline)
                    {
                        MessageBox.ShowError("Box_Error_CanNotChangeParameterWhenServoEnable".GetLocalizedValue<string>());
                        item.CancelEdit();
                        break;
                    }

                    // Update condition 2 only shows a notice; the edit still goes through.
                    if (item.UpdateCondition.Id == 2 && _drive.IsOnline)
                    {
                        MessageBox.Show("Box_ParameterWithUpdateConditionAfterReset".GetLocalizedValue<string>(),
                            "Box_ParameterWithUpdateConditionAfterResetTitle".GetLocalizedValue<string>());
                    }

                    // The edit is saved before it is synced to the device. For INST, the default
                    // operation mode is set only after that sync.
                    item.SaveEdit();
                    _drive.SyncParameter(item, Direction.ToDevice);

                    if (item.Abbreviation == "INST")
                    {
                        _drive.SetDefaultOperationMode();
                    }

                    break;
                }
            }
        }
    }
}
