using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Oscillography.Triggers;
using Xunit;

namespace QuataTix.Tests
{
    /// <summary>
    /// In the Database collection, because triggers take their drive from IoC, which the
    /// oscilloscope jobs' fixture sets for the collection.
    /// </summary>
    [Collection("Database")]
    public class TriggerTests
    {
        /// <summary>
        /// An IDrive that records the commands it is given and answers each with the state set for
        /// it (executed unless told otherwise).
        /// </summary>
        public class CommandRecorder : DispatchProxy
        {
            public List<Command> Commands { get; } = new List<Command>();
            public Dictionary<Command, CommandExecutionState> States { get; } = new Dictionary<Command, CommandExecutionState>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name != nameof(IDrive.ExecuteCommand))
                    return null;
                var command = (Command)args[0];
                Commands.Add(command);
                return States.TryGetValue(command, out var state) ? state : CommandExecutionState.HasBeenExecuted;
            }
        }

        [Fact]
        public async Task FallingEdge_RunsTheGeneratorFromFireToCleanUp()
        {
            var drive = DispatchProxy.Create<IDrive, CommandRecorder>();
            var recorder = (CommandRecorder)(object)drive;
            var getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => drive;
            ExecutableTrigger trigger;
            try
            {
                trigger = new FallingEdgeTrigger();
            }
            finally
            {
                IoC.GetInstance = getInstance;
            }

            Assert.True(await trigger.Prepare());
            Assert.Empty(recorder.Commands);
            Assert.True(await trigger.Fire());
            Assert.Equal(new[] { Command.Enable, Command.Start }, recorder.Commands);

            // A refused stop fails the clean-up, but the servo is still disabled.
            recorder.Commands.Clear();
            recorder.States[Command.Stop] = CommandExecutionState.CannotBeExecuted;
            Assert.False(await trigger.CleanUp());
            Assert.Equal(new[] { Command.Stop, Command.Disable }, recorder.Commands);
        }
    }
}
