using Autofac;
using QuataTix.Help;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.ViewModels.Windows;
using QuataTix.ViewModels.Workspace;
using QuataTix.ViewModels.Workspace.Settings;
using QuataTix.ViewModels.Workspace.TestResults;
using QuataTix.Views.Workspace;
using Caliburn.Micro;

namespace QuataTix.Infrastructure
{
    public partial class Bootstrapper
    {
        /// <summary>
        /// Registers every service and view model the program resolves, and sends Caliburn's log
        /// to NLog.
        /// </summary>
        private void ConfigureContainer(ContainerBuilder builder)
        {
            LogManager.GetLog = type => new NLogCaliburnLogger(type);

            // Autofac starts the IStartable components in the order they are registered: the
            // database is loaded before the drive reads its parameters in its constructor.
            builder.RegisterType<DatabaseContext>().As<IDatabaseContext>().As<IStartable>().SingleInstance();
            builder.RegisterType<Drive>().As<IDrive>().As<IStartable>().SingleInstance();
            builder.RegisterType<DialogManager>().As<IDialogManager>().SingleInstance();
            builder.RegisterType<MetroWindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<InternalOscilloscope>().As<IInternalOscilloscope>().SingleInstance();
            builder.RegisterType<HelpServer>().As<IHelpServer>().SingleInstance();

            // Windows: one each, so that an open window is found again instead of opened twice.
            builder.RegisterType<QuataTixViewModel>().AsSelf().As<IOscillogramActivator>().SingleInstance();
            builder.RegisterType<LogViewModel>().SingleInstance();
            builder.RegisterType<AboutViewModel>().SingleInstance();
            builder.RegisterType<HelpViewModel>().SingleInstance();

            // Workspace screens: one each; they follow the drive's events for the program's life.
            builder.RegisterType<StatusViewModel>().SingleInstance();
            builder.RegisterType<FilterCalculatorViewModel>().SingleInstance();
            builder.RegisterType<FunctionalGeneratorSettingsViewModel>().SingleInstance();
            builder.RegisterType<SyncOscilloscopeViewModel>().SingleInstance();
            builder.RegisterType<AsyncOscilloscopeViewModel>().SingleInstance();
            builder.RegisterType<DriveMonitorViewModel>().SingleInstance();
            builder.RegisterType<BlockDiagramViewModel>().SingleInstance();
            builder.RegisterType<ParameterViewModel>().SingleInstance();
            builder.RegisterType<TestsViewModel>().SingleInstance();
            builder.RegisterType<FrequencyResponseResultViewModel>().SingleInstance();

            // Settings pages: one each, as each adds a handler to the database's DbChanged.
            builder.RegisterType<ParameterSettingsViewModel>().SingleInstance();
            builder.RegisterType<ParameterGroupManagementViewModel>().SingleInstance();
            builder.RegisterType<ParameterDetailManagementViewModel>().SingleInstance();
            builder.RegisterType<UnitsSettingsViewModel>().SingleInstance();
            builder.RegisterType<StatusSettingsViewModel>().SingleInstance();
            builder.RegisterType<StatusGroupManagementViewModel>().SingleInstance();
            builder.RegisterType<OscilloscopeSignalSettingsViewModel>().SingleInstance();
            builder.RegisterType<OscilloscopeLogicSignalSettingsViewModel>().SingleInstance();
            builder.RegisterType<SignalGroupsSettingsViewModel>().SingleInstance();
            builder.RegisterType<MotorManagementViewModel>().SingleInstance();
            builder.RegisterType<DriveTypeManagementViewModel>().SingleInstance();
            builder.RegisterType<InstructionTypeSettingsViewModel>().SingleInstance();
            builder.RegisterType<SamplingRateSettingsViewModel>().SingleInstance();

            // Oscillogram readers: a new one per opened file, shown by the oscilloscope views
            // registered under the readers' view names.
            builder.RegisterType<SyncOscillogramReaderViewModel>();
            builder.RegisterType<AsyncOscillogramReaderViewModel>();
            builder.RegisterType<SyncOscilloscopeView>().Named<SyncOscilloscopeView>("SyncOscillogramReaderView");
            builder.RegisterType<AsyncOscilloscopeView>().Named<AsyncOscilloscopeView>("AsyncOscillogramReaderView");
        }
    }
}
