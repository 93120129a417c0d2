using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DriveStandIn;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.BusinessLogic.Helpers;
using QuataTix.Models.POCO;
using Xunit;

namespace QuataTix.Tests
{
    /// <summary>
    /// The connection and parameter jobs against the drive stand-in on a pseudo-terminal, through
    /// Connector and a Drive over the seeded database, started as the container starts them
    /// (context, then drive).
    /// </summary>
    [Collection("Database")]
    public class ConnectionJobTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every Until poll. A condition still false after 30 seconds fails its
        /// assertion, so a test never hangs.
        /// </summary>
        private static readonly TimeSpan Deadline = TimeSpan.FromSeconds(30);
        private readonly ServoDrive _standIn = new ServoDrive();
        /// <summary>
        /// Set only by StartAsync. This field and _drive stay null in a test that never starts
        /// them, which is why Dispose checks both.
        /// </summary>
        private DatabaseContext _db;
        private Drive _drive;

        /// <summary>
        /// Runs before every test and pairs with ShippedDatabase.Delete in Dispose, so each test
        /// begins from the seeded values.
        /// </summary>
        public ConnectionJobTests() => ShippedDatabase.Create();

        public void Dispose()
        {
            _drive?.Deactivate();
            _standIn.Dispose();
            if (_db != null)
            {
                // Autosave is switched off before the context is disposed, so nothing is saved on
                // the way out.
                _db.AutoSaveChangesEnabled = false;
                _db.Dispose();
            }
            ShippedDatabase.Delete();
        }

        private static ushort Raw(Parameter parameter) => BitConverter.ToUInt16(parameter.GetBinaryValue(), 0);

        /// <summary>
        /// Single throws when the abbreviation is missing or appears twice, so a mistyped name
        /// fails the test at once.
        /// </summary>
        private byte Index(string abbreviation) => _db.Parameters.Local.Single(p => p.Abbreviation == abbreviation).IndexSW;

        /// <summary>
        /// Polls every 20 ms until the condition holds or Deadline passes, then asserts the
        /// condition once more. A condition that comes true late still passes; a timeout fails on
        /// the false condition.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < Deadline) await Task.Delay(20);
            Assert.True(condition());
        }

        /// <summary>
        /// Starts the context and loads the stand-in with the seeded values plus shift (DT stays,
        /// so the converter is known; MT 1 + 1 is the database's second motor).
        /// </summary>
        private async Task StartAsync(int shift = 0)
        {
            _db = new DatabaseContext();
            _db.Start();
            // Start returns before its sets are loaded, and SamplingRates is loaded last, so
            // waiting for it means every set is in Local.
            await Until(() => _db.SamplingRates.Local.Count > 0);
            // Nothing here is saved; the save timer would change the context's entries while a
            // test reads them.
            _db.AutoSaveChangesEnabled = false;
            // The registers are filled before the drive starts, so the drive's first reads already
            // see the shifted values.
            Shift(shift);
            _standIn.OscmodIndex = Index("OSCMOD");
            _standIn.TrgtypIndex = Index("TRGTYP");
            _standIn.TrgposIndex = Index("TRGPOS");
            _standIn.OsctrgIndex = Index("OSCTRG");
            // The drive is built only after the context's sets are loaded, because it takes the
            // parameters from the context.
            _drive = new Drive(_db, new DialogManager());
            _drive.Start();
        }

        /// <summary>
        /// Sets each register to the raw value plus shift, wrapping in 16 bits. With shift 2, a raw
        /// 3000 becomes 3002, and a raw 65535 with shift 1 becomes 0.
        /// </summary>
        private void Shift(int shift)
        {
            foreach (var p in _db.Parameters.Local)
                _standIn.Values[p.IndexSW] = (ushort)(Raw(p) + (p.Abbreviation == "DT" ? 0 : shift));
        }

        /// <summary>
        /// Connects without a shift, so right after connecting every register equals the database
        /// value.
        /// </summary>
        private async Task ConnectAsync()
        {
            await StartAsync();
            await _drive.Connect(Connector.InitializeSettings(_standIn.PortName, Protocol.SCPv08));
            Assert.True(_drive.IsOnline && _drive.IsInitialized);
        }

        private void AssertEveryParameterHoldsTheStandInsValue() =>
            Assert.All(_drive.Parameters, p => Assert.Equal(_standIn.Values[p.IndexSW], Raw(p)));

        [Fact]
        public async Task TestPortFindsScpv08AndRefusesAPortWithoutDrive_ConnectReadsEveryParameter()
        {
            using (var empty = new ServoDrive { Silent = true })
                Assert.Equal(Protocol.Unknown, Connector.TestPort(new SerialPort(empty.PortName, 115200)));
            var protocol = Connector.TestPort(new SerialPort(_standIn.PortName, 115200));
            Assert.Equal(Protocol.SCPv08, protocol);

            await StartAsync(shift: 1);
            // Before connecting, the motor is the one the database names; after connecting, it
            // must be the one read from the shifted MT register.
            Assert.Equal("Test motor", _drive.Motor.Type);
            await _drive.Connect(Connector.InitializeSettings(_standIn.PortName, protocol));

            Assert.True(_drive.IsOnline && _drive.IsInitialized);
            Assert.Equal(_standIn.PortName, _drive.PortName);
            AssertEveryParameterHoldsTheStandInsValue();
            Assert.Equal(("Test converter", "Hidden motor"), (_drive.DriveType.Type, _drive.Motor.Type));
        }

        [Fact]
        public async Task ReadAll_TakesTheDrivesChangedValues()
        {
            await ConnectAsync();
            Shift(2);
            await Task.Run(() => _drive.SyncParameters(Direction.FromDevice));
            AssertEveryParameterHoldsTheStandInsValue();
            Assert.Equal("Test converter", _drive.DriveType.Type);
        }

        [Fact]
        public async Task WriteParameter_DriveHoldsTheScaledRawValue_RejectedWriteReadsTheValueBack()
        {
            await ConnectAsync();
            // 1.23 arrives as raw 123, and -0.5 arrives as -5000, stored as the ushort 60536
            // (65536 - 5000). This fits scales of 0.01 and 0.0001.
            Assert.True(_drive.SetParameterValue("F1QUA", 1.23m));
            Assert.True(_drive.SetParameterValue("F1NUM1", -0.5m));
            Assert.Equal(123, _standIn.Values[Index("F1QUA")]);
            Assert.Equal(unchecked((ushort)-5000), _standIn.Values[Index("F1NUM1")]);

            var f1fre = Index("F1FRE");
            _standIn.ReadOnly[f1fre] = true;
            _standIn.Values[f1fre] = 1500;
            // Drive then shows an error box, which has no WPF here; the read-back comes before it.
            Assert.False(_drive.SetParameterValue("F1FRE", 2000));
            Assert.Equal(1500m, _drive.GetParameter("F1FRE").Value);
        }

        [Fact]
        public async Task SetDefaultValues_WritesTheFactoryValues_ButNotTheUnitsSerialNumber()
        {
            await ConnectAsync();
            // An equalizer cut and the unit's serial number.
            Assert.True(_drive.SetParameterValue("F1GL", -9m));
            Assert.True(_drive.SetParameterValue("SNL", 1234m));

            // SetCount is 1 because F1GL is put back to its factory raw 100, while SNL keeps the
            // 1234 written above.
            var result = await _drive.SetDefaultParametersValues();

            Assert.Equal(1, result.SetCount);
            Assert.Equal(100, _standIn.Values[Index("F1GL")]);
            Assert.Equal(1234, _standIn.Values[Index("SNL")]);
        }

        [Fact]
        public async Task Pollers_StatusesFollowTheStatusWordBits_MonitorValuesUpdate()
        {
            await ConnectAsync();
            Assert.True(_drive.GetStatus("PWRON").Value == false && _drive.Errors.All(s => !s.Value));
            int statusUpdates = 0, monitorUpdates = 0;
            _drive.StatusUpdated += () => statusUpdates++;
            _drive.MonitorUpdated += () => monitorUpdates++;

            _standIn.Values[Index("STAT")] = 0b100101; // PWRON, SVEN, MIES
            _standIn.Values[Index("ERR")] = 1; // OVC
            _standIn.Values[Index("VACT")] = 1500;
            _standIn.Values[Index("IACT")] = unchecked((ushort)-250);

            // Both pollers run in the background. Until waits for the status word and error word
            // to be decoded and for at least one StatusUpdated event.
            await Until(() => _drive.GetStatus("PWRON").Value && _drive.GetStatus("SVEN").Value && _drive.GetStatus("MIES").Value
                              && _drive.Errors.Where(s => s.Value).Select(s => s.Abbreviation).SequenceEqual(new[] { "OVC" }) && statusUpdates > 0);
            // Bits 1, 3 and 4 of 0b100101 are clear, so these three statuses stay off.
            Assert.False(_drive.GetStatus("HWEN").Value || _drive.GetStatus("SVDRY").Value || _drive.GetStatus("MSTA").Value);
            // The register holds 65286, which read as signed is -250 and at a scale of 0.01 gives
            // -2.5.
            await Until(() => _drive.GetParameter("VACT").Value == 1500m && _drive.GetParameter("IACT").Value == -2.5m && monitorUpdates > 0);
        }

        [Fact]
        public async Task Commands_ReachTheDriveWithTheirArguments()
        {
            await ConnectAsync();
            // Skip(before) drops the commands sent while connecting, so only the nine issued here
            // are compared, in order.
            var before = _standIn.Commands.Count;
            var results = new[]
            {
                _drive.SaveToEEPROM(),
                _drive.SaveParametersToDefaultArea(new byte[] { 0, 0, 0 }),
                _drive.SaveParametersToDefaultArea(new byte[] { 1, 0, 0 }),
                _drive.LoadParametersFromDefaultArea(),
                _drive.ResetServo(),
                _drive.EnableServoBySoftware(),
                _drive.DisableServoBySoftware(),
                _drive.StartMotion(),
                _drive.StopMotion()
            };
            Assert.All(results, r => Assert.Equal(CommandExecutionState.HasBeenExecuted, r));
            // Each command arrives as a code plus three argument bytes.
            // SaveParametersToDefaultArea passes its array as those bytes, so { 1, 0, 0 } gives
            // 0x65, 1, 0, 0.
            Assert.Equal(new[]
            {
                new ReceivedCommand(0x6F, 0, 0, 0), new ReceivedCommand(0x65, 0, 0, 0), new ReceivedCommand(0x65, 1, 0, 0),
                new ReceivedCommand(0x66, 0, 0, 0), new ReceivedCommand(0x67, 0, 0, 0), new ReceivedCommand(0x6D, 0, 0, 0),
                new ReceivedCommand(0x6E, 0, 0, 0), new ReceivedCommand(0x60, 0, 0, 0), new ReceivedCommand(0x61, 0, 0, 0)
            }, _standIn.Commands.Skip(before));
        }

        [Fact]
        public async Task ParameterFile_WrittenByTheSerializer_ReachesTheDrive()
        {
            await ConnectAsync();
            // Saved as QuataTixViewModel.SaveParametersToFile saves XML, then read back as
            // ReadParametersFromFile reads it (both behind WPF file dialogs).
            var serializer = new XmlSerializer(typeof(List<Parameter>));
            var file = new MemoryStream();
            // Sorting by IndexBS with IndexBSComparer gives the file the same order as a saved
            // parameter file.
            serializer.Serialize(file, _db.Parameters.Local.OrderBy(p => p.IndexBS, new IndexBSComparer()).ToList());
            var parameters = (List<Parameter>)serializer.Deserialize(new MemoryStream(file.ToArray()));

            // The drive has changed since the file was saved.
            foreach (var p in parameters.Where(p => p.Abbreviation != "DT" && p.Abbreviation != "MT")) _standIn.Values[p.IndexSW]++;
            // Drive shows the result in a message box at the end, which has no WPF here.
            await Record.ExceptionAsync(() => _drive.SyncParameters(parameters, Direction.ToDevice));

            // Checks that the XML round trip kept every parameter.
            Assert.Equal(_db.Parameters.Local.Count, parameters.Count);
            Assert.All(parameters, p => Assert.Equal((ushort)(Raw(p) + (p.ReadOnly ? 1 : 0)), _standIn.Values[p.IndexSW]));
        }

        [Fact]
        public async Task LinkLoss_DriveDisconnectsAfterTheSilenceTimeout()
        {
            await ConnectAsync();
            _standIn.Values[Index("STAT")] = 1;
            _standIn.Values[Index("VACT")] = 1500;
            // First confirms that live values arrived, so the reset after disconnection is
            // observable.
            await Until(() => _drive.GetStatus("PWRON").Value && _drive.GetParameter("VACT").Value == 1500m);
            var changes = 0;
            _drive.ConnectionStatusChanged += () => changes++;

            _standIn.Silent = true;
            var watch = Stopwatch.StartNew();
            // changes == 1 means the link loss raised ConnectionStatusChanged exactly once.
            await Until(() => !_drive.IsOnline && changes == 1);
            // The drive waits through at least 3.5 seconds of silence before giving up.
            Assert.True(watch.ElapsedMilliseconds >= 3500);
            Assert.All(_drive.Statuses, s => Assert.False(s.Value));
            // On disconnect, every status goes to false and every Monitor parameter goes to zero.
            Assert.All(_drive.Parameters.Where(p => p.Group.NameEng == "Monitor"), p => Assert.Equal(0m, p.Value));
        }

        [Fact]
        public async Task ReadDuringDataTransfer_IsRefused()
        {
            await ConnectAsync();
            _drive.DataPacketSize = 50;
            Assert.True(_drive.SetParameterValue("OSCMOD", 1));
            // Monitoring must be on before the read, so IsDataTransfer is awaited first.
            Assert.Equal(CommandExecutionState.HasBeenExecuted, _drive.StartMonitoring(1, 7, 8));
            await Until(() => _drive.IsDataTransfer);

            var mrv = _drive.GetParameter("MRV");
            _standIn.Values[mrv.IndexSW] = 1234;
            Assert.False(_drive.SyncParameter(mrv, Direction.FromDevice));
            Assert.Equal(3000m, mrv.Value);
            // Monitoring is stopped before Dispose deactivates the drive.
            Assert.Equal(CommandExecutionState.HasBeenExecuted, _drive.StopMonitoring());
        }
    }
}
