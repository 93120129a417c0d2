/*
 * Code-behind for a table of parameters with a tree of parameter groups. Choosing a tree group
 * hands the group's node name to ParameterViewModel, and cell edits go to its ValueEditing. The
 * key and focus handlers make the grid act as a numeric editor. Only numeric, editing and
 * navigation keys reach a cell, and focus landing on any cell moves to the row's first editable
 * cell. The focused row is selected, and the selection is cleared once focus leaves the grid
 * cells. Row details are shown only for parameters that have a Detail.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    public partial class ParameterView
    {
        public ParameterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After the base binding update, the grid re-reads its items so the rows show current
        /// parameter values.
        /// </summary>
        protected override void UpdateBindings()
        {
            base.UpdateBindings();
            ParametersDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Shows the parameters of the group chosen in the tree.
        /// </summary>
        private void OnParameterGroupSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only ParameterGroupsTree nodes are acted on, and the view model receives the node's
            // name rather than the node itself.
            if (e.NewValue is ParameterGroupsTree group)
                ((ParameterViewModel)DataContext)?.SetSelectedItem(group.Node.Name);
        }

        /// <summary>
        /// An edited value is written to the drive, or dropped.
        /// </summary>
        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e) =>
            ((ParameterViewModel)DataContext)?.ValueEditing(sender, e);

        /// <summary>
        /// КейсЫ горячих клавиш, при условии что сфокусированы на таблице
        /// </summary>
        private void DataGridOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Цифровые клавиши
            if (e.Key >= Key.D0 && e.Key <= Key.D9) return;
            //Клавиши Ctrl и функциональные клавиши
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key >= Key.F1 && e.Key <= Key.F12)
            {
                //вернуть фокус для работы быстрых клавиш.
                TreeView.Focus();
                // Moving keyboard focus to the tree takes it out of the grid, so Ctrl combinations
                // and F1 to F12 reach the shortcut handlers instead of the cell editor.
                Keyboard.Focus(TreeView);
                return;
            }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) return;
            // Editing and navigation keys pass through unhandled: backspace, period, comma, minus,
            // the question-mark key, the numpad decimal and subtract keys, the arrows, Tab, Enter
            // and Escape.
            switch (e.Key)
            {
                case Key.Back:
                    return;
                case Key.OemPeriod:
                    return;
                case Key.Decimal:
                    return;
                case Key.Tab:
                    return;
                case Key.Escape:
                    return;
                case Key.Left:
                    return;
                case Key.Right:
                    return;
                case Key.OemQuestion:
                    return;
                case Key.Up:
                    return;
                case Key.Down:
                    return;
                case Key.Enter:
                    return;
                case Key.OemComma:
                    return;
                case Key.OemMinus:
                    return;
                case Key.Subtract:
                    return;
            }
            // Every other key is marked handled, so it never reaches the cell; for example, typing
            // 'a' changes nothing, while '5' or '-' edits the value.
            e.Handled = true;
        }

        private void DataGridOnGotFocus(object sender, RoutedEventArgs e)
        {
            // Focus arriving on any cell of a row is redirected to that row's first editable cell.
            // For example, with a read-only column 0 and an editable column 1, indexCol is 1, so
            // clicking the column-0 cell moves focus to the column-1 cell.
            var type = e.OriginalSource.GetType();
            if (type == typeof(DataGridCell))
            {
                //индкс первой колонки доступной для редактирования
                var indexCol = ParametersDataGrid.Columns.ToList().FindIndex(col => col.IsReadOnly == false);
                var row = DataGridRow.GetRowContainingElement((DataGridCell)e.OriginalSource);
                if (row == null) return;
                row.IsSelected = true;
                var cell = GetCell(row, indexCol);
                // Refocusing the cell raises this handler again with that cell as the source, and
                // these reference checks stop that second pass from refocusing once more.
                if (cell != null &&
                    !ReferenceEquals(cell, e.OriginalSource) &&
                    !ReferenceEquals(Keyboard.FocusedElement, cell))
                    Keyboard.Focus(cell);
            }
        }

        private void DataGridOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard moves between cells also select the row of the newly focused cell.
            if (Keyboard.FocusedElement is DataGridCell dataGridCell)
            {
                var row = DataGridRow.GetRowContainingElement(dataGridCell);
                if (row == null) return;
                row.IsSelected = true;
            }
        }

        public DataGridCell GetCell(DataGridRow rowContainer, int column)
        {
            // Cells of a virtualized row may not be generated yet. When ContainerFromIndex returns
            // null, the grid scrolls that row and column into view and asks once more, and the
            // result can still be null.
            if (rowContainer == null) return null;
            var presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            if (cell == null)
            {
                ParametersDataGrid.ScrollIntoView(rowContainer, ParametersDataGrid.Columns[column]);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return cell;
        }

        private void DataGridOnCurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // With no current item the ?. also yields null, so details collapse; otherwise
                // details show only for the selected row, and only when its parameter has a
                // Detail.
                if (((Parameter)ParametersDataGrid.CurrentItem)?.Detail == null)
                {
                    ParametersDataGrid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
                    return;
                }
                ParametersDataGrid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Событие, которое предназначено для разфокусировки таблицы.
        /// </summary>
        private void DataGridOnLostFocus(object sender, RoutedEventArgs e)
        {
            // The selection is cleared only when the main window's focused element is a Control
            // whose parent exists and is not a DataGridCell; a null or non-Control focus leaves
            // the selection as it is.
            var focusedControl = FocusManager.GetFocusedElement(Application.Current.MainWindow) as Control;
            if (focusedControl?.Parent != null && focusedControl.Parent.GetType() != typeof(DataGridCell))
                ParametersDataGrid.UnselectAll();
        }

        /// <summary>
        /// Событие, которое предназначено для разфокусировки таблицы.
        /// </summary>
        private void DataGridOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var keyboardFocusedControl = Keyboard.FocusedElement as Control;
            // Unlike the handler above, this also clears the selection when keyboard focus is on
            // no Control, or on a Control without a parent.
            if (keyboardFocusedControl?.Parent?.GetType() != typeof(DataGridCell) || keyboardFocusedControl?.Parent == null)
                ParametersDataGrid.UnselectAll();
        }
    }
}
