/*
 * Code-behind for an oscilloscope view built on a SciChart surface. It keeps the signal list
 * grouped and sorted, lays out the two expander headers for the current culture, adds vertical
 * slice lines at a clicked sample, and shows or hides each channel's series and Y axis. The
 * constructor wires the DataContext, localization and size handlers, then applies the header
 * layout once. OnDataContextChanged moves the OscillogramReceived subscription from the old view
 * model to the new one, and each received oscillogram clears the slices and re-zooms. The preview
 * mouse handler stores the pressed pixel X, which the slice command later converts to a data
 * value.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.ViewModels.Workspace;
using WPFLocalizeExtension.Engine;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace QuataTix.Views.Workspace
{
    public partial class SyncOscilloscopeView
    {
        /// <summary>
        /// Pixel X of the last mouse press, relative to the chart's grid lines panel; it stays 0
        /// until the first press.
        /// </summary>
        private double _lastMousePoint;

        public SyncOscilloscopeView()
        {
            InitializeComponent();

            // The static overload reads the new view model from the event args, while the instance
            // overload below reads the current DataContext for language changes.
            DataContextChanged += UpdateGroupDescriptions;
            LocalizeDictionary.Instance.PropertyChanged += UpdateGroupDescriptions;
            // Subscribed after UpdateGroupDescriptions, so on a language change this handler runs
            // second and reapplies the culture rotation after that handler resets the settings
            // header to 0 degrees.
            LocalizeDictionary.Instance.PropertyChanged += RotateExpanderHeaders;
            DataContextChanged += OnDataContextChanged;
            SizeChanged += WindowResized;

            // The localization event only fires on later changes, so the layout for the starting
            // culture is applied here.
            RotateExpanderHeaders(null, null);
        }

        private void RotateExpanderHeaders(object? sender, PropertyChangedEventArgs? e)
        {
            // zh-CN gets wrapped headers with no rotation or padding; every other culture gets
            // single-line headers rotated 270 degrees (settings) and 90 degrees (Bode).
            if (Equals(CultureInfo.CurrentCulture, CultureInfo.GetCultureInfo("zh-CN")))
            {
                BodeExpanderHeader.TextWrapping = TextWrapping.Wrap;
                SettingsExpanderHeader.TextWrapping = TextWrapping.Wrap;
                SettingsExpanderHeader.LayoutTransform = new RotateTransform(0);
                BodeExpanderHeader.LayoutTransform = new RotateTransform(0);
                BodeExpanderHeader.Padding = new Thickness(0);
                SettingsExpanderHeader.Padding = new Thickness(0);
            }
            else
            {
                BodeExpanderHeader.TextWrapping = TextWrapping.NoWrap;
                SettingsExpanderHeader.TextWrapping = TextWrapping.NoWrap;
                SettingsExpanderHeader.LayoutTransform = new RotateTransform(270);
                BodeExpanderHeader.LayoutTransform = new RotateTransform(90);
                SettingsExpanderHeader.Padding = new Thickness(0, 0, 7, 7);
                BodeExpanderHeader.Padding = new Thickness(7, 0, 0, 1);
            }

            // Forces an immediate re-measure so the new transforms and padding take effect before
            // the next layout pass.
            SettingsExpanderHeader.UpdateLayout();
            BodeExpanderHeader.UpdateLayout();
        }

        private void WindowResized(object? sender, SizeChangedEventArgs e)
        {
            // Re-reads the bound MaxDynamicWidth source after a resize; if no binding is set, the
            // null-conditional skips the call.
            BodeDiagram.GetBindingExpression(SyncOscilloscopeViewBodeDiagramControl.MaxDynamicWidthProperty)?.UpdateTarget();
        }

        private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old view model stops it from invoking this view and from holding
            // a reference to it through the handler.
            if (e.OldValue is SyncOscillogramReaderViewModel old)
            {
                old.OscillogramReceived -= OnOscillogramReceived;
            }
            if (DataContext is SyncOscillogramReaderViewModel vm)
            {
                vm.OscillogramReceived += OnOscillogramReceived;
            }
        }

        private void OnOscillogramReceived()
        {
            // Slices placed on the previous oscillogram are removed before the new data is shown.
            SliceModifier.VerticalLines.Clear();
            Oscillo.InvalidateElement();

            // The subscription is made for SyncOscillogramReaderViewModel, but the zoom runs only
            // when the DataContext is also a SyncOscilloscopeViewModel.
            if (DataContext is SyncOscilloscopeViewModel vm)
            {
                // Passes null channel signals when the oscillogram has no data.
                Oscillo.OscilloscopeZoomExtents(vm.OscilloscopeSignals, vm.Oscillogram.Data?.ChannelSignals);
            }
        }

        private static void UpdateGroupDescriptions(
            object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.NewValue is OscilloscopeBaseViewModel vm)
            {
                // Groups are cleared before adding, so repeated calls leave a single "Group"
                // grouping.
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).GroupDescriptions.Clear();
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).GroupDescriptions
                    .Add(new PropertyGroupDescription("Group"));
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).SortDescriptions
                    .Add(new SortDescription("SortIndex", ListSortDirection.Ascending));
            }
        }

        private void UpdateGroupDescriptions(object? sender, PropertyChangedEventArgs eventArgs)
        {
            if (DataContext is OscilloscopeBaseViewModel vm)
            {
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).GroupDescriptions.Clear();
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).GroupDescriptions
                    .Add(new PropertyGroupDescription("Group"));
                CollectionViewSource.GetDefaultView(vm.OscilloscopeSignals).SortDescriptions
                    .Add(new SortDescription("SortIndex", ListSortDirection.Ascending));
            }

            SettingsExpanderHeader.LayoutTransform = new RotateTransform(0);
            SettingsExpanderHeader.UpdateLayout();
        }

        private void OnCreateSliceClick(object sender, RoutedEventArgs e)
        {
            // Converts the stored pixel position to an X data value on the chart's X axis.
            double mousePosition = (double)Oscillo.XAxis.GetDataValue(_lastMousePoint);
            // Uses the second X value of series 0 as the step, so the series needs at least two
            // samples or the index fails.
            double step = (double)Oscillo.RenderableSeries[0].DataSeries.XValues[1];

            // Takes the first sample less than one step to the left of the click, i.e. the first x
            // greater than mousePosition - step. For example, with step 0.5 and a click at 2.3,
            // this picks the first x above 1.8, which is 2.0. This is null only when the series is
            // not XyDataSeries<double, double>, or when no sample matches.
            double? xVal = (Oscillo.RenderableSeries[0].DataSeries as XyDataSeries<double, double>)?.XValues
                .Select(x => (double?)x).FirstOrDefault(x => mousePosition - x < step);
            if (!xVal.HasValue)
            {
                return;
            }

            // Attaches to the Y axis whose id is "0", drawn as a thin black line at the chosen
            // sample.
            var lineAnnotation = new VerticalLineAnnotation
            {
                X1 = xVal,
                YAxisId = "0",
                StrokeThickness = 1,
                Stroke = Brushes.Black
            };

            // A middle click on the line runs the handler below, which removes it from the chart's
            // annotations.
            lineAnnotation.MouseMiddleButtonDown += SliceOnMouseMiddleButtonDown;

            SliceModifier.VerticalLines.Add(lineAnnotation);
        }


        private void SliceOnMouseMiddleButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Oscillo.Annotations.Remove((VerticalLineAnnotation)sender);
        }

        private void OnPreviewMouseDownCreateSlice(object sender, MouseButtonEventArgs e)
        {
            // Recorded on the preview event, so the stored position is the press location before
            // the click handler reads it.
            _lastMousePoint = e.GetPosition(Oscillo.GridLinesPanel).X;
        }

        private void VisibilityChanged(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;

            // Returns during XAML initialization, when Checked or Unchecked can fire before the
            // chart and the other checkbox are ready.
            if (!cb.IsInitialized)
            {
                return;
            }

            // Any checkbox not named ChannelOneVisibilityBox is treated as channel two.
            int channelIndex = cb.Name == "ChannelOneVisibilityBox" ? 0 : 1;

            bool isChecked = cb.IsChecked.GetValueOrDefault();

            if (Oscillo == null)
            {
                return;
            }

            Abt.Controls.SciChart.Visuals.Axes.IAxis currentAxis = Oscillo.RenderableSeries[channelIndex].YAxis;

            // Keeps the visible axes on separate sides. For example, hiding channel one while
            // channel two is shown moves channel two's axis to the left, and showing channel one
            // again moves it back to the right.
            switch (channelIndex)
            {
                case 0:
                    if (isChecked)
                    {
                        currentAxis.Visibility = Visibility.Visible;

                        if (ChannelTwoVisibilityBox.IsChecked.GetValueOrDefault())
                        {
                            Oscillo.YAxes[1].AxisAlignment = Abt.Controls.SciChart.Visuals.Axes.AxisAlignment.Right;
                        }
                    }
                    else
                    {
                        currentAxis.Visibility = Visibility.Collapsed;

                        if (ChannelTwoVisibilityBox.IsChecked.GetValueOrDefault())
                        {
                            Oscillo.YAxes[1].AxisAlignment = Abt.Controls.SciChart.Visuals.Axes.AxisAlignment.Left;
                        }
                    }
                    break;
                case 1:
                    if (isChecked)
                    {
                        currentAxis.Visibility = Visibility.Visible;
                        currentAxis.AxisAlignment = !ChannelOneVisibilityBox.IsChecked.GetValueOrDefault()
                            ? Abt.Controls.SciChart.Visuals.Axes.AxisAlignment.Left
                            : Abt.Controls.SciChart.Visuals.Axes.AxisAlignment.Right;
                    }
                    else
                    {
                        currentAxis.Visibility = Visibility.Collapsed;
                    }

                    break;
            }

            // Grid lines follow visibility, so a hidden channel leaves no grid behind.
            currentAxis.DrawMajorGridLines = isChecked;
            Oscillo.RenderableSeries[channelIndex].IsVisible = isChecked;

            if (DataContext is SyncOscilloscopeViewModel vm)
            {
                // Re-zooms to fit only the series that are still visible.
                Oscillo.OscilloscopeZoomExtentsToVisible(vm.OscilloscopeSignals, vm.Oscillogram.Data?.ChannelSignals);
            }
        }

        private void ExpanderOnKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is Expander expander)
            {
                // Acts only when the expander itself has keyboard focus, so Enter or Space typed
                // in a control inside it does not toggle it.
                if (!expander.IsKeyboardFocused)
                {
                    return;
                }

                // Enter and Space both toggle the expander, and all other keys are ignored.
                switch (e.Key)
                {
                    case Key.Enter:
                        ChangeExpanderState(expander);
                        break;
                    case Key.Space:
                        ChangeExpanderState(expander);
                        break;
                }
            }
        }

        private static void ChangeExpanderState(Expander expander)
        {
            expander.IsExpanded = !expander.IsExpanded;
        }
    }
}
