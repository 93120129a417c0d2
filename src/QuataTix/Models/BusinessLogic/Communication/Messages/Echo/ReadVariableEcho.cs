using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Echo
{
    /// <summary>
    /// Contains the entire information about the control command echo about the read variable command from the hardware. 
    /// Checks data on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  ADn UDn0 UDn1 N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  ADn UDn0 UDn1  ESTXF<br/><br/>
    /// ESTX – first protocol byte<br/>
    /// INS - instruction code<br/>
    /// ADn - software (not hardware) index of the variable fo read in custom software variables table. Its base it the hardware base varialbe index.<br/>
    /// UDn0 and UDn1 - first byte is high, second byte is low corresponding to little-endian variable type<br/>
    /// </summary>
    public sealed class ReadVariableEcho : EchoMessage
    {
        /// <summary>
        /// SCPv07 echo is 6 bytes: start byte, INS, ADn, two value bytes and end byte. SCPv08 adds
        /// N and CRC, giving 8.
        /// </summary>
        private const byte BaseLength = 6;
        /// <summary>
        /// Constructs the entire information about the control command echo about the read variable command from the hardware using the given protocol.
        /// Checks data immediately on construction.
        /// </summary>
        public ReadVariableEcho(Protocol protocol, byte[] bytes)
        {
            Protocol = protocol;
            Raw = bytes;
            // On an invalid frame, IndexSW stays 0 and Value stays null.
            if(!IsValid)
            {
                return;
            }
            // Read back from the echo so ResponseVerifier can compare it with the request's index.
            IndexSW = Raw[2];
            Value = new byte[2];
            // The bytes are swapped: Raw[3], Raw[4] = 0x12, 0x34 gives Value {0x34, 0x12}. This is
            // the inverse of SetVariable's order, so Value has the same layout as SetVariable's
            // valueBytes.
            Value[0] = Raw[4];
            Value[1] = Raw[3];
            
        }
        /// <summary>
        /// Constructs the entire information about the control command echo about the read variable command from the hardware using SCPv07.0 protocol.
        /// Checks data immediately on construction.
        /// </summary>
        public ReadVariableEcho(byte[] bytes) : this(Protocol.SCPv07, bytes) { }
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
                        // N is at index 5 in SCPv08 echoes. Reading it on a shorter frame throws.
                        return Raw[5];
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Gets the software index of the variable.
        /// </summary>
        public byte IndexSW { get; }
        /// <summary>
        /// Gets the variable value.
        /// </summary>
        public byte[] Value { get; }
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
        protected override bool IsCorrectInsCode => Raw[1] == (byte)InstructionCode.ReadVariableEcho;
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
