using System.Linq;
using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Echo
{
    /// <summary>
    /// Contains the entire information about the control command echo about the set variable command from the hardware. 
    /// Checks data on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  STAT  N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  STAT ESTXF<br/><br/>
    /// ESTX – first protocol byte<br/>
    /// INS - instruction code<br/>
    /// STAT - variable setting status (1 is successfull)<br/>
    /// </summary>
    public sealed class SetVariableEcho : EchoMessage
    {
        /// <summary>
        /// SCPv07 echo is 4 bytes: start byte, INS, STAT and end byte. SCPv08 adds N and CRC,
        /// giving 6.
        /// </summary>
        private const byte BaseLength = 4;
        /// <summary>
        /// Constructs the entire information about the control command echo about the set variable command from the hardware using the given protocol.
        /// </summary>
        public SetVariableEcho(Protocol protocol, byte[] bytes)
        {
            // Unlike the other echoes, nothing is checked or extracted here. Every property reads
            // Raw on demand, so callers should check IsValid first.
            Protocol = protocol;
            Raw = bytes;
        }
        /// <summary>
        /// Constructs the entire information about the control command echo about the set variable command from the hardware using SCPv07.0 protocol.
        /// </summary>
        public SetVariableEcho(byte[] bytes) : this(Protocol.SCPv07, bytes) { }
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
                        // N is at index 3 in SCPv08 echoes.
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
        /// <inheritdoc/>
        protected override bool IsCorrectInsCode => Raw[1] == (byte)InstructionCode.SetVariableSuccessEcho || Raw[1] == (byte)InstructionCode.SetVariableFailedEcho;
        /// <summary>
        /// Gets the status of variable assignment (whether the variable value was successfully set).
        /// </summary>
        public bool Status => Raw[1] == (byte)InstructionCode.SetVariableSuccessEcho;
        /// <summary>
        /// Gets the software index of the variable.
        /// </summary>
        public byte IndexSW => Raw[2];
        /// <summary>
        /// Gets whether the received current message response complies with the standard. 
        /// Can be unreliable and probably will not be used in the future.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Any exception during the checks yields false instead of propagating.
                try
                {
                    // Validity does not depend on the outcome: both 0x50 and 0x51 pass, and only
                    // Status tells success (0x50) from failure.
                    return IsCorrectLength
                       && IsCorrectFormat
                       && IsCorrectInsCode
                       && IsCorrectCRC;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
