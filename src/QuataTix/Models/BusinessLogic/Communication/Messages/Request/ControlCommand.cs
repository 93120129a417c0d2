using System.Collections.Generic;
using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Request
{
    /// <summary>
    /// Contains the entire information about the control command to send to the hardware. Checks and escapes data immediately on construction.<br/><br/>
    /// Structure for SCP v08.0:<br/>
    /// ESTX  INS  Par0 Par1 Par2 N CRC ESTXF<br/><br/>
    /// Structure for SCP v07.0:<br/>
    /// ESTX  INS  Par0 Par1 Par2 ESTXF<br/><br/>
    /// ESTX - first protocol byte<br/>
    /// INS - instruction code<br/>
    /// Par - up to three instruction parameters<br/>
    /// N - package sequence number (optional)<br/>
    /// CRC - control sum (optional)<br/>
    /// OSTXF - last protocol byte<br/>
    /// </summary>
    public sealed class ControlCommand : RequestMessage
    {
        /// <summary>
        /// SCPv07 frame is 6 bytes: start byte, INS, three parameters and end byte. SCPv08 adds N
        /// and CRC, giving 8.
        /// </summary>
        private const byte BaseLength = 6;

        /// <summary>
        /// Constructs the entire information about the control command to send to the hardware.
        /// </summary>
        public ControlCommand(Protocol protocol, byte number, Command command, IReadOnlyList<byte> para = null)
        {
            Protocol = protocol;
            // The array is sized from Protocol, so Protocol must be assigned before this line.
            Raw = new byte[EstimatedLength];
            Raw[0] = (byte)KeyCharacter.Stx;
            Raw[1] = (byte)command;
            // Parameters are copied only when exactly three are given. With null or any other
            // count, Par0..Par2 stay 0.
            if (para != null && para.Count == 3)
            {
                Raw[2] = para[0];
                Raw[3] = para[1];
                Raw[4] = para[2];
            }
            // Only SCPv08 frames carry N at index 5 and CRC at index 6. In an SCPv07 frame, index
            // 5 is the end byte.
            if (protocol == Protocol.SCPv08)
            {
                Raw[5] = number;
                // The checksum is computed after every other payload byte, including N, is in
                // place.
                Raw[6] = Crc8.ComputeChecksum(PartDataWithoutCRC);

            }
            // The end byte is written relative to the array end, so it lands at index 5 for SCPv07
            // and at index 7 for SCPv08.
            Raw[^1] = (byte)KeyCharacter.Etx;
            Command = command;
        }
        /// <summary>
        /// Constructs the entire information about the control command to send to the hardware compatible with SCP v08.0 protocol.
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ControlCommand(byte number, Command command, IReadOnlyList<byte> para = null): this(Protocol.SCPv08, number, command, para) { }
        /// <summary>
        /// Constructs the entire information about the control command to send to the hardware compatible with SCP v08.0 protocol setting to the response sequence number. 
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ControlCommand(Protocol protocol, Command command, IReadOnlyList<byte> para = null) : this(protocol, 0, command, para) { }
        /// <summary>
        /// Constructs the entire information about the control command to send to the hardware compatible with SCP v07.0 protocol.
        /// Checks and escapes data immediately on construction.
        /// </summary>
        public ControlCommand(Command command, IReadOnlyList<byte> para = null) : this(Protocol.SCPv07, command, para) { }

        /// <summary>
        /// Command response sequence number (N in standard);
        /// </summary>
        public override byte SequenceNumber
        {
            get
            {
                // N is read back from the frame. Frames without N report 0, and ResponseVerifier
                // compares that value.
                switch (Protocol)
                {
                    // For control command only for SCPv08.0;
                    case Protocol.SCPv08:
                        return Raw[5];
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
                // Must agree with the indexes the constructor writes. Any protocol other than
                // SCPv08 gets the 6-byte length, and the constructor writes no N or CRC for it
                // either.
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
        /// Gets the number of the command to send.<br></br>
        /// The calling device identifies the command to execute by hexadecimal number stored in this property.
        /// </summary>
        public Command Command { get; }
    }
}
