/*
 * Caliburn.Micro startup wiring for the application. The constructor runs Initialize, and a
 * StartupException from it is shown as an error box instead of starting the app.
 * PrepareApplication runs the ApplicationPreparer chain, hooks Startup and Exit, and fetches the
 * logger only after logging is set up. Configure fills an Autofac container, which GetInstance,
 * GetAllInstances and BuildUp then use; OnExit and the unhandled-exception callback shut down the
 * drive.
 */
using Autofac;
using QuataTix.Exceptions;
using QuataTix.Help;
using QuataTix.ViewModels.Windows;
using Caliburn.Micro;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// This class is responsible for MainModel configuration and application launch.<br/>
    /// Should not be changed or deleted.
    /// </summary>
    public partial class Bootstrapper : BootstrapperBase
    {
        private Logger _logger;
        private Autofac.IContainer Container { get; set; }
        private static bool InDesignMode =>
            (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        public Bootstrapper() : base(true)
        {
            try
            {
                Initialize();
            }
            catch (StartupException ex)
            {
                // The error box is owned by this hidden, transparent window with no taskbar entry,
                // so only the dialog shows; the window closes once OK is pressed.
                var fakeWindow = new Window
                {
                    Visibility = Visibility.Hidden,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false
                };
                fakeWindow.Show();

                if (System.Windows.MessageBox.Show(
                    fakeWindow,
                    ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    fakeWindow.Close();
                }
            }            
        }
        protected override void PrepareApplication()
        {
            // A StartupException from CheckProcess, such as a renamed executable, leaves
            // Initialize for the constructor's catch, and the steps after it do not run.
            new ApplicationPreparer()
                .ConfigureExceptionHandler(OnUnhandledException)
                .CreateSubdirectoriesIfMissing()
                .CheckProcess()
                .ConfigureFramework()
                .ConfigureCulture()
                .ConfigureLogging();
            Application.Current.Startup += OnStartup;
            Application.Current.Exit += OnExit;
            // Closing the root window shuts the application down, which raises Exit and runs
            // OnExit.
            Application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Fetched after ConfigureLogging has applied the file configuration.
            _logger = NLog.LogManager.GetLogger("Bootstrapper");
            if (ApplicationPreparer.AnotherProcessFound)
            {
                _logger.Warn("Another QuataTix process detected. Some features of this application instance will be limited.");
            }
        }
        protected override void Configure()
        {
            // In the designer no container is built, so Container stays null.
            if (InDesignMode)
            {
                return;
            }
            var builder = new ContainerBuilder();
            ConfigureContainer(builder);
            Container = builder.Build();
        }
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            _logger.Trace("Application started");
            DisplayRootViewFor<QuataTixViewModel>();
        }
        protected override void OnExit(object sender, EventArgs e)
        {
            IoC.Get<Models.BusinessLogic.Core.IDrive>()?.Deactivate();
            IoC.Get<LogViewModel>()?.TryCloseAsync();
            IoC.Get<IHelpServer>()?.Stop();
            // _logger is still null if PrepareApplication threw before fetching it.
            _logger?.Info("Application closed");
        }
        /// <summary>
        /// Passed to ConfigureExceptionHandler; any failure, including a null Container, is only
        /// traced, so this callback does not throw.
        /// </summary>
        protected void OnUnhandledException()
        {
            try
            {
                Container.TryResolve(typeof(Models.BusinessLogic.Core.IDrive), out var drive);
                if (drive is Models.BusinessLogic.Core.IDrive instance)
                {
                    instance.Deactivate();
                }
            }
            catch
            {
                _logger?.Trace("Drive deactivation error");
            }
        }
        protected override object GetInstance(Type service, string key)
        {
            // An empty or whitespace key resolves by type, any other key by named registration
            // with no fallback to type; with a null key the message names the service type.
            if (string.IsNullOrWhiteSpace(key))
            {
                if (Container.TryResolve(service, out var instance))
                {
                    return instance;
                }
            }
            else if (Container.TryResolveNamed(key, service, out var instance))
            {
                return instance;
            }
            throw new Exception($"Could not locate any instances of contract {key ?? service.Name}.");
        }
        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Autofac resolves IEnumerable of a service to every registration of it, or an empty
            // sequence when there is none.
            return Container.Resolve(typeof(IEnumerable<>).MakeGenericType(service)) as IEnumerable<object>;
        }

        protected override void BuildUp(object instance)
        {
            Container.InjectProperties(instance);
        }
    }
}
