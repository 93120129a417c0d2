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
        /// An IDrive that records the commands it is given and answers each as executed.
        /// </summary>
        public class CommandRecorder : DispatchProxy
        {
            public List<Command> Commands { get; } = new List<Command>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name != nameof(IDrive.ExecuteCommand))
                    return null;
                Commands.Add((Command)args[0]);
                return CommandExecutionState.HasBeenExecuted;
            }
        }

        [Fact]
        public async Task FallingEdge_WaitsForTheInputsEdgeWithoutADriveAction()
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
            Assert.True(await trigger.Fire());
            Assert.True(await trigger.CleanUp());
            Assert.Empty(recorder.Commands);
        }
    }
}
