// Replacement for Caliburn.Micro's WPF platform (not served): runs Caliburn's UI work on the WPF
// Dispatcher and follows the views' load and layout.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Platform provider installed by <see cref="BootstrapperBase.Initialize"/>: the UI thread is
    /// the given Dispatcher's.
    /// </summary>
    internal class DispatcherPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherPlatformProvider(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool InDesignMode =>
            (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            return _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(action);
            }
        }

        public object GetFirstNonGeneratedView(object view)
        {
            return View.GetFirstNonGeneratedView(view);
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }

            if (element.IsLoaded)
            {
                handler(element);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }

            EventHandler updated = null;
            updated = (sender, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// Closes the view model's windows (the views shown through the window manager).
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewAware, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken =>
            {
                // Closing a window deactivates the view model, which clears its views: copy them first.
                foreach (var window in views.OfType<Window>().ToList())
                {
                    window.Close();
                }

                return Task.CompletedTask;
            };
        }
    }
}
