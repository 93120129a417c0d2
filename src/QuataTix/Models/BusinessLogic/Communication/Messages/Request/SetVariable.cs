using System.Collections.Generic;
using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Request
{
    /// <summary>
    /// Contains the entire information about the control command that writes single variable from the hardware. Checks and escapes data immediately on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  ADn  UDn0  UDn1  N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  ADn  UDn0  UDn1   ESTXF<br/><br/>
    /// ESTX – first protocol byte<br/>
    /// INS - instruction code<br/>
    /// ADn - software (not hardware) index of the variable fo read in custom software variables table. Its base it the hardware base varialbe index.<br/>
    /// UDn0 and UDn1 - value for the variable (first byte is low, second byte is high corresponding to big-endian variable type)<br/>
    /// N - package sequence number (optional)<br/>
    /// CRC - control sum (optional)<br/>
    /// OSTXF – last protocol byte<br/>
    /// </summary>
    public sealed class SetVariable : RequestMessage
    {
        /// <summary>
        /// SCPv07 frame is 6 bytes: start byte, INS, ADn, two value bytes and end byte. SCPv08 adds
        /// N and CRC, giving 8.
        /// </summary>
        private const byte BaseLength = 6;

        /// <summary>
        /// valueBytes needs at least two elements; fewer makes the indexing below throw. The
        /// instruction code is always 0x40.
        /// </summary>
        public SetVariable(Protocol protocol, byte number, byte indexSW, IReadOnlyList<byte> valueBytes)
        {
            Protocol = protocol;
            IndexSW = indexSW;
            // Protocol must be assigned first because EstimatedLength depends on it.
            Raw = new byte[EstimatedLength];
            Raw[0] = (byte)KeyCharacter.Stx;
            Raw[1] = (byte)InstructionCode.SetVariable;
            Raw[2] = indexSW;
            // The value bytes go out in reverse order. For example, {0x34, 0x12} is sent as 0x12
            // 0x34.
            Raw[3] = valueBytes[1];
            Raw[4] = valueBytes[0];
            // N at index 5 and CRC at index 6 exist only in SCPv08.
            if (protocol == Protocol.SCPv08)
            {
                Raw[5] = number;
                // Computed after N and both value bytes are in place.
                Raw[6] = Crc8.ComputeChecksum(PartDataWithoutCRC);
            }
            // Written from the array end: index 5 for SCPv07, index 7 for SCPv08.
            Raw[^1] = (byte)KeyCharacter.Etx;
        }
        /// <summary>
        /// Constructs the entire information about the control command to set a value to a single variable of the hardware compatible with SCP v08.0 protocol. Checks and escapes data immediately on construction.
        /// </summary>
        public SetVariable(byte number, byte indexSW, IReadOnlyList<byte> valueBytes) : this(Protocol.SCPv08, number, indexSW, valueBytes) { }
        /// <summary>
        /// Constructs the entire information about the control command to set a value to a single variable of the hardware compatible with SCP v08.0 protocol. Sets the valiable package sequence number to zero. Checks and escapes data immediately on construction. 
        /// </summary>
        public SetVariable(Protocol protocol, byte indexSW, IReadOnlyList<byte> valueBytes) : this(protocol, 0, indexSW, valueBytes) { }
        /// <summary>
        /// Constructs the entire information about the control command to set a value to a single variable of the hardware compatible with SCP v07.0 protocol.
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public SetVariable(byte indexSW, IReadOnlyList<byte> valueBytes) : this(Protocol.SCPv07, indexSW, valueBytes) { }
        /// <summary>
        /// Command response sequence number (N in standard);
        /// </summary>
        public override byte SequenceNumber
        {
            get
            {
                // N is read back from index 5. Frames without N report 0.
                return Protocol switch
                {
                    // For SCPv08.0;
                    Protocol.SCPv08 => Raw[5],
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
        /// <summary>
        /// Gets the software index of the variable.
        /// </summary>
        public byte IndexSW { get; }
    }
}
