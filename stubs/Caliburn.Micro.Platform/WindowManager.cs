// Replacement for Caliburn.Micro's WPF platform (not served): the window manager that creates,
// binds and conducts the windows of view models.
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Locates a view model's view, puts it in a window (<see cref="EnsureWindow"/>), binds it, and
    /// keeps the view model's activation with the window: activated when shown, deactivated and
    /// closed when the window closes.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel, false).Show();
        }

        public bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel, true).ShowDialog();
        }

        /// <summary>
        /// Returns the window that shows the view: the view itself if it is a window, otherwise a
        /// new window around it, marked as generated.
        /// </summary>
        /// <param name="model">The view model.</param>
        /// <param name="view">Its located view.</param>
        /// <param name="isDialog">Whether the window is shown modally.</param>
        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                return window;
            }

            window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.SetValue(View.IsGeneratedProperty, true);
            if (isDialog)
            {
                window.Owner = Application.Current.MainWindow;
            }

            return window;
        }

        private Window CreateWindow(object rootModel, bool isDialog)
        {
            var window = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, null), isDialog);

            // An active view model is already shown in its window, which is returned as it is.
            if (rootModel is IActivate { IsActive: true })
            {
                return window;
            }

            ViewModelBinder.Bind(rootModel, window, null);

            // A window without a title of its own shows the view model's display name.
            if (rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty)
                && string.IsNullOrEmpty(window.Title))
            {
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.TwoWay });
            }

            if (rootModel is IDeactivate deactivatable)
            {
                window.Closed += (sender, e) => deactivatable.DeactivateAsync(true);
            }

            (rootModel as IActivate)?.ActivateAsync();
            return window;
        }
    }
}
