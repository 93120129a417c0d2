/*
 * Checks DatabaseContext against the shipped database. The tests cover the sets Start loads, which
 * changes SaveChanges keeps, and how a failed save is logged and undone. Each test creates the
 * database in the constructor and deletes it in Dispose. Each starts a context the way the
 * container does and polls until SamplingRates is filled. Stop turns autosave off before
 * disposing, so only explicit saves reach the file. The second test opens a new context to see
 * what was really stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NLog;
using NLog.Targets;
using QuataTix.Infrastructure;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Workspace.Settings;
using Xunit;

namespace QuataTix.Tests
{
    /// <summary>
    /// xUnit runs classes in one named collection one after another. This class and
    /// ConnectionJobTests both create and delete the database through ShippedDatabase, so they must
    /// not overlap.
    /// </summary>
    [Collection("Database")]
    public class DatabaseContextTests : IDisposable
    {
        // Every parameter and status the code looks up by abbreviation.
        private static readonly string[] Abbreviations =
            ("AINVOL CH1SEL CH2SEL CH3SEL CH4SEL DACHA DACHB DINLEV DT ENCR ENMOD F1DEN1 F1DEN2 F1FRE F1GL F1NUM0 F1NUM1 " +
             "F1NUM2 F1QUA F1TYPE F2DEN1 F2DEN2 F2FRE F2GL F2NUM0 F2NUM1 F2NUM2 F2QUA F2TYPE FVER HVER IACT IIP1U IIP2U " +
             "IIP3U IIP4U IIP1V IIP2V IIP3V IIP4V IIT INST ISET MDFRQ MDTYP1 MDTYP2 MRV MT MTMOD NTC OPMOD OSCMOD OSCTRG " +
             "PACT PCRT PERR PINFRQ PSET RCFREQ SNH SNL SVER TACT THETA TRGLEV TRGPOS TRGSRC TRGTYP TSET VACT VDC VFLEN " +
             "VRSFT VSET").Split(' ');

        /// <summary>
        /// The six statuses looked up by abbreviation, among them those ConnectionJobTests reads
        /// with GetStatus.
        /// </summary>
        private static readonly string[] StatusAbbreviations = { "PWRON", "HWEN", "SVEN", "SVDRY", "MSTA", "MIES" };

        public DatabaseContextTests() => ShippedDatabase.Create();

        public void Dispose() => ShippedDatabase.Delete();

        /// <summary>
        /// A context started as the container starts it; Start is async void and loads the sets in
        /// order, SamplingRates last.
        /// </summary>
        private static async Task<DatabaseContext> StartAsync()
        {
            var db = new DatabaseContext();
            db.Start();
            var watch = Stopwatch.StartNew();
            while (db.SamplingRates.Local.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(20)) await Task.Delay(20);
            return db;
        }

        private static void Stop(DatabaseContext db)
        {
            // With autosave off, only what a test saves explicitly reaches the database. The
            // rereading test depends on this.
            db.AutoSaveChangesEnabled = false;
            db.Dispose();
        }

        [Fact]
        public async Task Start_LoadsEverySetOfTheShippedDatabase()
        {
            var db = await StartAsync();
            try
            {
                Assert.NotEmpty(db.ParameterGroups.Local);
                Assert.NotEmpty(db.Motors.Local);
                Assert.NotEmpty(db.DriveTypes.Local);
                Assert.NotEmpty(db.Descriptions.Local);
                Assert.NotEmpty(db.UpdateConditions.Local);
                Assert.NotEmpty(db.Details.Local);
                Assert.NotEmpty(db.LogicOscilloscopeSignals.Local);
                Assert.NotEmpty(db.Units.Local);
                Assert.NotEmpty(db.SignalGroups.Local);

                var parameters = db.Parameters.Local;
                Assert.All(Abbreviations, a => Assert.Single(parameters, p => p.Abbreviation == a));
                // IndexSW must be unique because the drive's registers are keyed by it.
                Assert.Equal(parameters.Count, parameters.Select(p => p.IndexSW).Distinct().Count());
                Assert.DoesNotContain(parameters, p => p.IndexSW == 0xFF || p.Scale == 0 || p.Group == null || p.Unit == null || p.Description == null);
                Assert.All(parameters.Where(p => !p.ReadOnly), p => Assert.NotNull(p.UpdateCondition));
                // The one query that runs in the database returns the tracked parameter.
                Assert.Same(parameters.Single(p => p.Abbreviation == "INST"), db.Parameters.First(p => p.Abbreviation == "INST"));

                // Connector reads the converter type at 0x13 and the motor type at 0x50; both are known.
                var dt = parameters.Single(p => p.IndexSW == 0x13);
                var mt = parameters.Single(p => p.IndexSW == 0x50);
                Assert.Equal(("DT", "MT"), (dt.Abbreviation, mt.Abbreviation));
                // The seeded DT and MT values each name a row of a known converter and motor.
                Assert.Contains(db.DriveTypes.Local, t => t.DT == dt.Value);
                Assert.Contains(db.Motors.Local, m => m.MT == mt.Value);
                Assert.Contains(parameters, p => p.Group.NameEng == "Monitor");

                // Statuses sit on status words, and the groups the code names exist.
                var statuses = db.Statuses.Local;
                Assert.All(StatusAbbreviations, a => Assert.Single(statuses, s => s.Abbreviation == a));
                Assert.All(statuses, s => Assert.Contains(parameters, p => p.IndexSW == s.IndexSW));
                Assert.All(statuses, s => Assert.NotNull(s.Group));
                // Groups 5, 6 and 7 each have at least one status.
                Assert.True(new[] { 5, 6, 7 }.All(id => statuses.Any(s => s.GroupId == id)));
                // Equal compares in order. The statuses of invertible groups must be exactly one
                // per bit, 0 to 15, in Local's order.
                Assert.Equal(Enumerable.Range(0, 16), statuses.Where(s => s.Group.CanInverse).Select(s => s.BitNumber));

                Assert.Contains(db.InstructionTypes.Local, i => i.Value == 1 && i.IsControlMode);
                Assert.Contains(db.InstructionTypes.Local, i => i.Value == parameters.Single(p => p.Abbreviation == "INST").Value);
                var rates = db.SamplingRates.Local;
                // Asynchronous rates with codes 1 and 10 must exist, and every synchronous rate
                // must be at least 20.
                Assert.True(new[] { 1, 10 }.All(code => rates.Any(r => r.IsAsync && r.AsyncCode == code)));
                Assert.All(rates.Where(r => r.IsSync), r => Assert.True(r.Frequency >= 20));
                var signals = db.OscilloscopeSignals.Local;
                // Signal codes 0, 3, 4, 7, 8 and 65 must exist with a unit and a description.
                Assert.True(new[] { 0, 3, 4, 7, 8, 65 }.All(code => signals.Any(s => s.IndexSW == code && s.Unit != null && s.Description != null)));
                Assert.Equal(("NsetPI", "NactAF"), (signals.Single(s => s.IndexSW == 7).Abbreviation, signals.Single(s => s.IndexSW == 8).Abbreviation));
            }
            finally
            {
                Stop(db);
            }
        }

        [Fact]
        public async Task UndoneRowAndUnmarkedChangeAreNotSaved_MarkedParameterIsSavedAndReadBack()
        {
            var db = await StartAsync();
            try
            {
                var description = new Description { NameEng = "Added" };
                db.Descriptions.Add(description);
                db.Parameters.Add(new Parameter { Abbreviation = "ADDED", IndexBS = "p999", IndexSW = 0xF0, Description = description });
                // UndoChanges drops both added rows before anything is saved.
                db.UndoChanges();
                Assert.DoesNotContain(db.Parameters.Local, p => p.Abbreviation == "ADDED");

                var iset = db.Parameters.Local.Single(p => p.Abbreviation == "ISET");
                iset.Value = 12.34m;
                Assert.True(iset.NeedToUpdate);
                // The change must be marked by hand, because the context does not detect it.
                db.SetModifiedStateForParameterEntry(iset);
                // Automatic change detection is off: a change that is not marked stays unsaved.
                db.Parameters.Local.Single(p => p.Abbreviation == "MRV").Value = 1500;

                // Exactly one row is written: ISET. The added rows were undone and MRV was never
                // marked.
                Assert.Equal(1, db.SaveChanges());
            }
            finally
            {
                Stop(db);
            }

            // A new context reads the file again, so these values come from the database, not from
            // tracked objects.
            var reread = await StartAsync();
            try
            {
                Assert.Equal(12.34m, reread.Parameters.Local.Single(p => p.Abbreviation == "ISET").Value);
                Assert.Equal(3000m, reread.Parameters.Local.Single(p => p.Abbreviation == "MRV").Value);
                Assert.DoesNotContain(reread.Parameters.Local, p => p.Abbreviation == "ADDED");
                Assert.DoesNotContain(reread.Descriptions.Local, d => d.NameEng == "Added");
            }
            finally
            {
                Stop(reread);
            }
        }

        [Fact]
        public async Task FailedSaveIsLogged_UndoPutsEditedValuesBackAndDropsAddedRows_TheSettingsPageReloads()
        {
            var db = await StartAsync();
            // Each log line is the level followed by the logger name, so "Error Database" means an
            // error from the logger named Database.
            var log = new MemoryTarget { Layout = "${level} ${logger}" };
            // Replaces the global NLog configuration. The finally block sets it to null again so
            // later tests are not logged into this target.
            LogManager.Setup().LoadConfiguration(c => c.ForLogger().WriteTo(log));
            try
            {
                // The view model works on the same context; notices records each property it
                // raises.
                var groups = new ParameterGroupManagementViewModel(db);
                var notices = new List<string>();
                groups.PropertyChanged += (sender, e) => notices.Add(e.PropertyName);

                var iset = db.Parameters.Local.Single(p => p.Abbreviation == "ISET");
                var value = iset.Value;
                iset.Value = 12.34m;
                db.SetModifiedStateForParameterEntry(iset);
                db.Descriptions.Add(new Description { NameEng = "Added" });
                // A unit with the id of a saved one breaks the table's key, so the save fails.
                var unit = db.Units.Local.First();
                // Entity Framework refuses to track two units with one key, so the original is
                // detached first. The conflict then arises only in the database.
                db.Entry(unit).State = EntityState.Detached;
                db.Units.Add(new Unit { Id = unit.Id, NameEng = "Twin" });

                // The failed save returns 0 rather than throwing.
                Assert.Equal(0, db.SaveChanges());
                Assert.Contains("Error Database", log.Logs);

                // The undo puts the old value back on the tracked object, leaves no pending
                // change, and makes the settings page raise ChildGroups.
                db.UndoChanges();
                Assert.Equal(value, iset.Value);
                Assert.False(db.ChangeTracker.HasChanges());
                Assert.Contains(nameof(ParameterGroupManagementViewModel.ChildGroups), notices);
            }
            finally
            {
                LogManager.Configuration = null;
                Stop(db);
            }
        }
    }
}
