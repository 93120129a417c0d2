// Replacement for Caliburn.Micro's WPF platform (not served): the bootstrapper base that starts the
// framework on the running WPF application.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Base of the application's bootstrapper: prepares the application, lets the subclass configure
    /// its container, wires <see cref="IoC"/> to it and shows the root view model in a window.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;

        /// <param name="useApplication">True attaches to the running WPF application, whose
        /// Startup and Exit then reach <see cref="OnStartup"/> and <see cref="OnExit"/>.</param>
        protected BootstrapperBase(bool useApplication)
        {
            _useApplication = useApplication;
        }

        /// <summary>
        /// The running application, set by <see cref="Initialize"/>.
        /// </summary>
        protected Application Application { get; set; }

        /// <summary>
        /// Prepares the application and configures the framework. Exceptions thrown by
        /// <see cref="PrepareApplication"/> or <see cref="Configure"/> reach the caller.
        /// </summary>
        public void Initialize()
        {
            if (_useApplication)
            {
                Application = System.Windows.Application.Current;
                PrepareApplication();
            }

            Configure();

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            // From here on Execute.OnUIThread and property change notices run on this (the UI) thread.
            PlatformProvider.Current = new DispatcherPlatformProvider(Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Hooks the application's Startup and Exit to <see cref="OnStartup"/> and
        /// <see cref="OnExit"/>. An override that does not call the base hooks them itself.
        /// </summary>
        protected virtual void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.Exit += OnExit;
        }

        /// <summary>
        /// Configures the container; called once by <see cref="Initialize"/>.
        /// </summary>
        protected virtual void Configure()
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Serves <see cref="IoC.GetInstance"/>.
        /// </summary>
        protected abstract object GetInstance(Type service, string key);

        /// <summary>
        /// Serves <see cref="IoC.GetAllInstances"/>.
        /// </summary>
        protected abstract IEnumerable<object> GetAllInstances(Type service);

        /// <summary>
        /// Serves <see cref="IoC.BuildUp"/>.
        /// </summary>
        protected abstract void BuildUp(object instance);

        /// <summary>
        /// Resolves <typeparamref name="TViewModel"/> and shows it in a window through the
        /// container's <see cref="IWindowManager"/>.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null));
        }
    }
}
