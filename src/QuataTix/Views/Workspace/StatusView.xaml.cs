/*
 * Code-behind for a status table with a group tree and an inversion check-box column. Choosing a
 * group, clicking an inversion, and pressing keys in the grid are each passed to StatusViewModel.
 * Focus handlers select the row of a focused cell. When the inversion column is visible, they move
 * focus into that row's InversionBox check box. They clear the selection once focus leaves the
 * grid cells and is not on a check box.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.Behaviors;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    public partial class StatusView
    {
        public StatusView()
        {
            InitializeComponent();
        }

        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            // After the base binding update, the grid re-reads its items so the rows show current
            // status values.
            StatusDataGrid.Items.Refresh();
        }

        private void DataGridOnLostFocus(object sender, RoutedEventArgs e)
        {
            var focusedControl = FocusManager.GetFocusedElement(Application.Current.MainWindow) as Control;
            if (focusedControl?.Parent != null && focusedControl.Parent.GetType() != typeof(DataGridCell))
                StatusDataGrid.UnselectAll();
        }

        private void DataGridOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var keyboardFocusedControl = Keyboard.FocusedElement as Control;
            // The selection is kept while keyboard focus is inside a grid cell or on any CheckBox,
            // so focusing the inversion check box does not unselect its row.
            if (keyboardFocusedControl?.Parent?.GetType() != typeof(DataGridCell))
            {
                if (keyboardFocusedControl?.GetType() != typeof(CheckBox))
                    StatusDataGrid.UnselectAll();
            }
        }

        private void DataGridOnGotFocus(object sender, RoutedEventArgs e)
        {
            var type = e.OriginalSource.GetType();
            if (type == typeof(DataGridCell))
            {
                //индкс первой колонки доступной для редактирования
                var indexCol = StatusDataGrid.Columns.ToList().FindIndex(col => col.IsReadOnly == false);
                var row = DataGridRow.GetRowContainingElement((DataGridCell)e.OriginalSource);
                if (row == null) return;
                row.IsSelected = true;
                //Проверка на видимость колонки "Инверсия"
                if (((StatusViewModel)DataContext)?.InversionVisibility == Visibility.Visible)
                {
                    // Focus is passed on only while the inversion column is visible, and it goes
                    // to the CheckBox named InversionBox inside the first editable column's cell
                    // of the same row.
                    var cell = GetCell(row, indexCol);
                    if (cell != null &&
                        !ReferenceEquals(cell, e.OriginalSource) &&
                        !ReferenceEquals(Keyboard.FocusedElement, cell))
                    {
                        //Ищем CheckBox и даем ему фокус
                        Keyboard.Focus(cell.FindChild(b => b.Name == "InversionBox", typeof(CheckBox)) as CheckBox
                            );
                        // The row is marked selected again after keyboard focus has moved to the
                        // check box.
                        row.IsSelected = true;
                    }
                }
            }
        }

        public DataGridCell GetCell(DataGridRow rowContainer, int column)
        {
            if (rowContainer == null) return null;
            var presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            // Here ScrollIntoView is given the row's data item, and the container lookup is
            // retried once after scrolling; the result may still be null.
            if (cell == null)
            {
                StatusDataGrid.ScrollIntoView(rowContainer.Item, StatusDataGrid.Columns[column]);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }

            return cell;
        }

        /// <summary>
        /// Shows the statuses of the group chosen in the tree.
        /// </summary>
        private void OnStatusGroupSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only StatusGroup nodes are passed on, and the whole group object goes to the view
            // model.
            if (e.NewValue is StatusGroup group)
                ((StatusViewModel)DataContext)?.StatusSetSelectedItem(group);
        }

        /// <summary>
        /// A changed inversion is written to the drive.
        /// </summary>
        private void OnInversionClick(object sender, RoutedEventArgs e) =>
            ((StatusViewModel)DataContext)?.UpdateInversion();

        /// <summary>
        /// Key presses in the grid go to the view model's UpdateInversion overload, which receives
        /// the sender and the key arguments.
        /// </summary>
        private void OnStatusDataGridKeyDown(object sender, KeyEventArgs e) =>
            ((StatusViewModel)DataContext)?.UpdateInversion(sender, e);

        private void DataGridOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selects the row of the cell that received keyboard focus.
            if (Keyboard.FocusedElement is DataGridCell dataGridCell)
            {
                var row = DataGridRow.GetRowContainingElement(dataGridCell);
                if (row == null) return;
                row.IsSelected = true;
            }
        }
    }
}
