/*
 * Defines three asynchronous trigger steps, Prepare, Fire and CleanUp, each reporting success as a
 * bool, and hands out each trigger kind through a static factory. Each factory creates its
 * instance on the first call and returns that same object afterwards. As a result, callers share
 * one trigger per kind along with any state it holds.
 */
using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    public abstract class ExecutableTrigger : IExecutableTrigger
    {
        private static FunctionalGeneratorTrigger _functionalGenerator;
        /// <summary>
        /// The ?? assignment constructs only while the field is null, so a trigger's field
        /// initializers, such as its drive lookup, run once per kind.
        /// </summary>
        public static ExecutableTrigger CreateFunctionalGeneratorTrigger()
        {
            return _functionalGenerator ?? (_functionalGenerator = new FunctionalGeneratorTrigger());
        }

        private static BufferTriggerWithFunctionalGenerator _buffer;
        public static ExecutableTrigger CreateBufferTriggerWithFunctionalGenerator()
        {
            return _buffer ?? (_buffer = new BufferTriggerWithFunctionalGenerator());
        }

        private static EmptyTrigger _empty;
        public static ExecutableTrigger CreateEmptyTrigger()
        {
            return _empty ?? (_empty = new EmptyTrigger());
        }

        private static FallingEdgeTrigger _fallingEdge;
        public static ExecutableTrigger CreateFallingEdgeTrigger()
        {
            return _fallingEdge ?? (_fallingEdge = new FallingEdgeTrigger());
        }

        private static RisingEdgeTrigger _risingEdge;
        public static ExecutableTrigger CreateRisingEdgeTrigger()
        {
            return _risingEdge ?? (_risingEdge = new RisingEdgeTrigger());
        }

        private static RisingEdgeTriggerWithFunctionalGenerator _risingEdgeWithFunctionalGenerator;
        public static ExecutableTrigger CreateRisingEdgeTriggerWithFunctionalGenerator()
        {
            return _risingEdgeWithFunctionalGenerator ?? (_risingEdgeWithFunctionalGenerator = new RisingEdgeTriggerWithFunctionalGenerator());
        }

        private static NoneTrigger _none;
        public static ExecutableTrigger CreateNoneTrigger()
        {
            return _none ?? (_none = new NoneTrigger());
        }

        public abstract Task<bool> Prepare();
        public abstract Task<bool> Fire();
        public abstract Task<bool> CleanUp();
    }
}
