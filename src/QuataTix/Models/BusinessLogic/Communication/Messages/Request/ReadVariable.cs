using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Request
{
    /// <summary>
    /// Contains the entire information about the control command that reads single variable from the hardware. Checks and escapes data immediately on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  ADn  N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  ADn   ESTXF<br/><br/>
    /// ESTX – первый служебный байт пакета<br/>
    /// INS - instruction code<br/>
    /// ADn - software (not hardware) index of the variable fo read in custom software variables table. Its base it the hardware base varialbe index.<br/>
    /// N - package sequence number (optional)<br/>
    /// CRC - control sum (optional)<br/>
    /// OSTXF – последний служебный байт пакета<br/>
    /// </summary>
    public sealed class ReadVariable : RequestMessage
    {
        /// <summary>
        /// SCPv07 frame is 4 bytes: start byte, INS, ADn and end byte. SCPv08 adds N and CRC,
        /// giving 6.
        /// </summary>
        private const byte BaseLength = 4;

        /// <summary>
        /// Main constructor; the other overloads chain here. The instruction code is always 0x20.
        /// </summary>
        public ReadVariable(Protocol protocol, byte number, byte indexSW)
        {
            Protocol = protocol;
            IndexSW = indexSW;
            // Protocol must be assigned before this line because EstimatedLength depends on it.
            Raw = new byte[EstimatedLength];
            Raw[0] = (byte)KeyCharacter.Stx;
            Raw[1] = (byte)InstructionCode.ReadVariable;
            // ADn is sent exactly as given. It is also stored in IndexSW for comparison with the
            // echo.
            Raw[2] = indexSW;
            // N at index 3 and CRC at index 4 exist only in SCPv08. In an SCPv07 frame, index 3 is
            // the end byte.
            if (protocol == Protocol.SCPv08)
            {
                Raw[3] = number;
                // Computed after N is stored, so the checksum input holds the final sequence
                // number.
                Raw[4] = Crc8.ComputeChecksum(PartDataWithoutCRC);

            }
            // Written from the array end: index 3 for SCPv07, index 5 for SCPv08.
            Raw[^1] = (byte)KeyCharacter.Etx;
        }
        /// <summary>
        /// Constructs the entire information about the control command to read single variable from the hardware compatible with SCP v08.0 protocol. 
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ReadVariable(byte number, byte indexSW): this(Protocol.SCPv08, number, indexSW) { }
        /// <summary>
        /// Constructs the entire information about the control command to read single variable from the hardware compatible with SCP v08.0 protocol. 
        /// Sets the sequence number to zero response.
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ReadVariable(Protocol protocol, byte indexSW) : this(protocol, 0, indexSW) { }
        /// <summary>
        /// Constructs the entire information about the control command to read single variable from the hardware compatible with SCP v07.0 protocol.
        /// Sets the sequence number to zero.
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ReadVariable(byte indexSW) : this(Protocol.SCPv07, indexSW) { }
        /// <summary>
        /// Software index.
        /// </summary>
        public byte IndexSW { get; }
        /// <summary>
        /// Command response sequence number (N in standard);
        /// </summary>
        public override byte SequenceNumber
        {
            get
            {
                // N is read back from index 3. Frames without N report 0.
                return Protocol switch
                {
                    // For SCPv08.0;
                    Protocol.SCPv08 => Raw[3],
                    _ => 0,
                };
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
                // Must match the indexes written in the constructor.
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
    }
}
