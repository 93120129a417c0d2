using System.Linq;
using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Echo
{
    /// <summary>
    /// Contains the entire information about the control command that reads single variable from the hardware. Checks data on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  RES  N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  RES ESTXF<br/><br/>
    /// ESTX – first protocol byte<br/>
    /// INS - instruction code<br/>
    /// RES - command execution status<br/>
    /// N - package sequence number (optional)<br/>
    /// CRC - control sum (optional)<br/>
    /// ESTXF – last protocol byte<br/>
    /// </summary>
    public sealed class ControlCommandEcho : EchoMessage
    {
        /// <summary>
        /// SCPv07 echo is 4 bytes: start byte, INS, RES and end byte. SCPv08 adds N and CRC, giving
        /// 6.
        /// </summary>
        private const byte BaseLength = 4;
        public ControlCommandEcho(Protocol protocol, byte[] bytes)
        {
            Protocol = protocol;
            Raw = bytes;
            // ExecutionState is set only for a valid frame; otherwise it keeps its default value.
            if (IsValid)
            {
                // RES is at index 2, and IsCorrectResult has already limited it to 1, 2 or 3.
                ExecutionState = (CommandExecutionState)Raw[2];
            }
        }
        /// <summary>
        /// Constructs the entire information about the control command echo from the hardware compatible with SCP v08.0 protocol. Checks data immediately on construction.
        /// </summary>
        public ControlCommandEcho(byte[] bytes) : this(Protocol.SCPv08, bytes) { }
        /// <summary>
        /// Command response sequence number (N in standard);
        /// </summary>
        public override byte SequenceNumber
        {
            get
            {
                switch (Protocol)
                {
                    // For SCPv08.0;
                    case Protocol.SCPv08:
                        // N is at index 3 in SCPv08 echoes. This getter is not guarded by IsValid,
                        // so a frame shorter than 4 bytes makes it throw.
                        return Raw[3];
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Depending on selected variable then frame composing request:<br/>
        /// SCPv07.0 - previous cmd byte ~ next stx byte inclusive <br/>
        /// SCPv8.0 - previous cmd byte ~ next stx byte inclusive
        /// </summary>
        protected override byte EstimatedLength
        {
            get
            {
                switch (Protocol)
                {
                    case Protocol.SCPv07:
                        return BaseLength;
                    case Protocol.SCPv08:
                        return BaseLength + 2;
                    default:
                        return BaseLength;
                }
            }
        }
        /// <summary>
        /// Gets whether the received current message response complies with the standard. 
        /// Can be unreliable and probably will not be used in the future.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Length is checked first, so the later index reads are in range. Any exception
                // from the checks, such as a short or null Raw, is reported as invalid.
                try
                { 
                    return IsCorrectLength
                    && IsCorrectFormat
                    && IsCorrectInsCode
                    && IsCorrectResult
                    && IsCorrectCRC;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <inheritdoc/>
        protected override bool IsCorrectInsCode => Raw[1] == (byte)InstructionCode.ControlCommandEcho;
        /// <summary>
        /// Only RES values 1, 2 and 3 are accepted. Any other status makes the whole echo invalid.
        /// </summary>
        bool IsCorrectResult => Raw[2] == (byte)CommandExecutionState.IsExecuting || Raw[2] == (byte)CommandExecutionState.CannotBeExecuted || Raw[2] == (byte)CommandExecutionState.HasBeenExecuted;

        /// <summary>
        /// Gets the result of the execution of the command.
        /// </summary>
        public CommandExecutionState ExecutionState { get; }
    }
}
