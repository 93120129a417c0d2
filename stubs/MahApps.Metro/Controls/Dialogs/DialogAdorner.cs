// Stand-in for MahApps.Metro (not served): the layer that lays a dialog over a window's content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Covers the adorned content with a dimmed layer that takes the mouse, and shows the dialog
    /// on a band across its middle.
    /// </summary>
    internal sealed class DialogAdorner : Adorner
    {
        private static readonly Brush DimBrush = CreateDimBrush();

        private readonly Grid _overlay;

        internal DialogAdorner(UIElement adornedElement, BaseMetroDialog dialog) : base(adornedElement)
        {
            Dialog = dialog;
            _overlay = new Grid { Background = DimBrush };
            _overlay.Children.Add(new Border
            {
                Background = SystemColors.WindowBrush,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(20),
                Child = dialog
            });
            AddVisualChild(_overlay);
        }

        /// <summary>
        /// The dialog this layer shows.
        /// </summary>
        internal BaseMetroDialog Dialog { get; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _overlay;

        protected override Size MeasureOverride(Size constraint)
        {
            _overlay.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _overlay.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Releases the dialog, so it can be shown again.
        /// </summary>
        internal void Release()
        {
            ((Border) _overlay.Children[0]).Child = null;
        }

        private static Brush CreateDimBrush()
        {
            var brush = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            brush.Freeze();
            return brush;
        }
    }
}
