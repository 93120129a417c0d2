// Replacement for Caliburn.Micro's WPF platform (not served): the attached properties that mark
// generated windows and show a view model's view in a content control.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>
    /// Attached properties of views.
    /// </summary>
    public static class View
    {
        /// <summary>
        /// Marks a window created around a view (true); the view model's view is then its content.
        /// </summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View),
                new PropertyMetadata(false));

        /// <summary>
        /// The view model a content control shows: its located view, bound to it, becomes the
        /// control's content.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View),
                new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Returns the content of a generated window, otherwise the view itself.
        /// </summary>
        internal static object GetFirstNonGeneratedView(object view)
        {
            return view is ContentControl contentControl && (bool)contentControl.GetValue(IsGeneratedProperty)
                ? contentControl.Content
                : view;
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contentControl = (ContentControl)d;
            if (e.NewValue == null)
            {
                contentControl.Content = null;
                return;
            }

            var view = ViewLocator.LocateForModel(e.NewValue, contentControl, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            contentControl.Content = view;
        }
    }
}
