using System.Linq;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Echo
{
    /// <summary>
    /// Contains the entire information about the control command echo about the meas or hist messages from the hardware. 
    /// Checks data on construction.<br/>
    /// It was predetermined that this software will operate only in SCPv07.0 protocol and therefore doesn't care
    /// of this message structure compatibility with the SCPv08.0.<br/><br/>
    /// Structure for SCP v08.0 and v07.0:<br/>
    /// ESTX  INS  D0 D1 D2 D3  CRC ESTXF<br/><br/>
    /// ESTX – first protocol byte<br/>
    /// INS - instruction code<br/>
    /// D0, D1, D2, D3 - data of current oscillogram  or histogram point<br/>
    /// CRC - control sum (meausurement message has CRC, histogram measurement message doesn't)<br/>
    /// ESTXF – last protocol byte<br/>
    /// </summary>
    public sealed class DataTransferring : EchoMessage
    {
        /// <summary>
        /// 7 bytes: start byte, INS, four data bytes, CRC and end byte.
        /// </summary>
        private const byte BaseLength = 7;
        public DataTransferring(Protocol protocol, byte[] bytes)
        {
            Protocol = protocol;
            Raw = bytes;
            // These echoes carry no N, so the sequence number is always 0 and ResponseVerifier
            // only checks for null.
            SequenceNumber = 0;
            // Data stays null when the frame is invalid, so callers must check IsValid or null
            // before reading it.
            if (IsValid)
            {
                Data = new byte[4];
                for (int i = 0; i < Data.Length; i++)
                {
                    // D0..D3 sit at indexes 2..5, directly after INS.
                    Data[i] = Raw[i + 2];
                }
            }
        }
        /// <summary>
        /// Constructs the entire information about the control command echo about the meas or hist messages from the hardware using SCPv07.0 protocol.
        /// Checks data immediately on construction.
        /// </summary>
        public DataTransferring(byte[] bytes) : this(Protocol.SCPv07, bytes) { }
        /// <summary>
        /// Command response sequence number (N in standard);
        /// </summary>
        public override byte SequenceNumber { get; }
        /// <summary>
        /// Depending on selected variable then frame composing request:<br/>
        /// SCPv07.0 - previous cmd byte ~ next stx byte inclusive <br/>
        /// SCPv8.0 - previous cmd byte ~ next stx byte inclusive
        /// </summary>
        protected override byte EstimatedLength
        {
            get
            {
                // SCPv08 adds only one byte, because the CRC is already counted in the base
                // length.
                switch (Protocol)
                {
                    case Protocol.SCPv07:
                        return BaseLength;
                    case Protocol.SCPv08:
                        return BaseLength + 1;
                    default:
                        return BaseLength;
                }
            }
        }
        /// <summary>
        /// Gets the data from the messages. Length is defined to be constant and is not affected by the transfered data analysis mode.
        /// </summary>
        public byte[] Data { get; }
        /// <inheritdoc/>
        protected override bool IsCorrectInsCode => Raw[1] == (byte)InstructionCode.DataTransferring;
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
