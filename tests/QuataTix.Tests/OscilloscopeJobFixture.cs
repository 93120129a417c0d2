using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using DriveStandIn;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Tests
{
    /// <summary>
    /// The shipped database, the drive stand-in and a Drive connected to it as the program connects
    /// it (Connector.TestPort, Drive.Connect with Connector.InitializeSettings), with the one
    /// InternalOscilloscope and the dialog manager that the container hands to the triggers,
    /// TestManager and StressTest through IoC. Those keep the first instances they get for the
    /// whole process, so every test that reaches them shares this one fixture.
    /// </summary>
    public sealed class OscilloscopeJobFixture : IDisposable
    {
        private readonly string _settings = ApplicationDirectory.GetDataDirectory() + "\\settings.json";
        private readonly string _settingsText;
        private readonly Func<Type, string, object> _getInstance = IoC.GetInstance;

        public OscilloscopeJobFixture()
        {
            ShippedDatabase.Create();
            Db = new DatabaseContext();
            Db.Start();
            WaitFor(() => Db.SamplingRates.Local.Count > 0, 20);
            // The jobs here save nothing; the save timer would change the context's entries while
            // a test reads them.
            Db.AutoSaveChangesEnabled = false;

            // The drive holds the shipped values; its status word says powered, enabled by
            // hardware and ready, so the test conditions hold.
            foreach (var parameter in Db.Parameters.Local)
                StandIn.Values[parameter.IndexSW] = BitConverter.ToUInt16(parameter.GetBinaryValue(), 0);
            StandIn.Values[Index("STAT")] = 0b1011;
            StandIn.OscmodIndex = Index("OSCMOD");
            StandIn.TrgtypIndex = Index("TRGTYP");
            StandIn.TrgposIndex = Index("TRGPOS");
            StandIn.OsctrgIndex = Index("OSCTRG");
            StandIn.SyncFrequency = code => Db.SamplingRates.Local.First(r => r.IsSync && r.SyncCode == code).Frequency;

            // Two recordings per frequency-response test (the stand-in repeats itself exactly) and
            // a short stress test; the settings file is put back as it was.
            _settingsText = File.Exists(_settings) ? File.ReadAllText(_settings) : null;
            ApplicationSettings.SetSettingByKey("SpeedTestRepeats", 2);
            ApplicationSettings.SetSettingByKey("CurrentTestRepeats", 2);
            ApplicationSettings.SetSettingByKey("PositionTestRepeats", 2);
            ApplicationSettings.SetSettingByKey("StressTestDuration", 2);

            Drive = new Drive(Db, Dialogs);
            Oscilloscope = new InternalOscilloscope(Drive, Db);
            IoC.GetInstance = (type, key) =>
                type == typeof(IDrive) ? Drive :
                type == typeof(IInternalOscilloscope) ? Oscilloscope :
                type == typeof(IDialogManager) ? Dialogs : (object)null;
            Drive.Start();
            var protocol = Connector.TestPort(new System.IO.Ports.SerialPort(StandIn.PortName));
            Drive.Connect(Connector.InitializeSettings(StandIn.PortName, protocol)).Wait();
            WaitFor(() => Drive.IsInitialized, 20);
        }

        public ServoDrive StandIn { get; } = new ServoDrive();

        public DatabaseContext Db { get; }

        public Drive Drive { get; }

        internal InternalOscilloscope Oscilloscope { get; }

        internal AnsweringDialogManager Dialogs { get; } = new AnsweringDialogManager();

        public byte Index(string abbreviation) => (byte)Db.Parameters.Local.Single(p => p.Abbreviation == abbreviation).IndexSW;

        /// <summary>
        /// Waits until the condition holds, failing after the deadline.
        /// </summary>
        public static void WaitFor(Func<bool> condition, double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("Condition not met in " + seconds + " s");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits for a file the program writes on a background task and returns it once it can be
        /// read whole.
        /// </summary>
        public static T ReadWhenWritten<T>(string file, Func<string, T> read)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return read(file);
                }
                catch (Exception) when (watch.Elapsed.TotalSeconds < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// The double matrices of an uncompressed Level-5 MAT file by name, column-major.
        /// </summary>
        public static Dictionary<string, double[]> ReadMat(string file)
        {
            var result = new Dictionary<string, double[]>();
            using var reader = new BinaryReader(File.OpenRead(file));
            if (!Encoding.ASCII.GetString(reader.ReadBytes(10)).StartsWith("MATLAB 5.0")) throw new InvalidDataException();
            reader.BaseStream.Position = 128;
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                reader.ReadBytes(8 + 16 + 8);
                var count = reader.ReadInt32() * reader.ReadInt32();
                reader.ReadInt32();
                var name = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
                reader.ReadBytes((8 - name.Length % 8) % 8 + 8);
                result.Add(name, Enumerable.Range(0, count).Select(i => reader.ReadDouble()).ToArray());
            }
            return result;
        }

        public void Dispose()
        {
            Drive.Deactivate();
            IoC.GetInstance = _getInstance;
            StandIn.Dispose();
            Db.Dispose();
            ShippedDatabase.Delete();
            if (_settingsText == null) File.Delete(_settings);
            else File.WriteAllText(_settings, _settingsText);
        }
    }

    /// <summary>
    /// Takes the place of DialogManager, which shows the dialogs in MahApps windows (WPF): Answer
    /// plays the user on each dialog view model; progress dialogs are recorded by their titles.
    /// </summary>
    internal sealed class AnsweringDialogManager : IDialogManager
    {
        public Action<object> Answer { get; set; } = viewModel => { };

        public List<string> Progress { get; } = new List<string>();

        public Task ShowDialog(DialogViewModel viewModel)
        {
            Answer(viewModel);
            return viewModel.Task;
        }

        public Task<TResult> ShowDialog<TResult>(DialogViewModel<TResult> viewModel)
        {
            Answer(viewModel);
            return viewModel.Task;
        }

        public Task ShowProgressDialog(string header, string message) => ShowProgressDialog(header, message, null, null);

        public Task ShowProgressDialog(string header, string message, EventHandler cancelHandler, string cancelMessage)
        {
            Progress.Add(header);
            return Task.CompletedTask;
        }

        public void CloseProgressDialog(string header, string message) => Progress.Add(header);

        public int ClosedImmediately { get; private set; }

        public Task CloseProgressDialogImmediately()
        {
            ClosedImmediately++;
            return Task.CompletedTask;
        }
    }
}
