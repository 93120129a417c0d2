/*
 * Checks the serial message layer: the CRC-8 used in frames, the framing of requests between start
 * and end bytes with service bytes escaped, and the parsing of echo frames back into typed
 * messages.
 */
using QuataTix.Crc;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Communication.Messages;
using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;
using QuataTix.Models.BusinessLogic.Communication.Messages.Request;
using Xunit;

namespace QuataTix.Tests
{
    public class MessageFramingTests
    {
        [Fact]
        public void Crc8_GivesTheCheckValueAndRejectsACorruptedBlock()
        {
            var block = System.Text.Encoding.ASCII.GetBytes("123456789");
            // The nine ASCII digits are the usual CRC check input.
            Assert.Equal(0xBC, Crc8.ComputeChecksum(block));
            Assert.True(Crc8.Check(block, 0xBC));
            block[4] ^= 0x01;
            Assert.False(Crc8.Check(block, 0xBC));
        }

        [Fact]
        public void Requests_AreFramedWithSequenceNumberCrcAndEscapedServiceBytes()
        {
            // Index 0xE1 is the start byte and must travel as E4 02.
            var read = MessageSerializer.Serialize(new ReadVariable(Protocol.SCPv08, 7, 0xE1));
            // The CRC covers the unescaped message bytes, with the sequence number last, and not
            // the start byte.
            var crc = Crc8.ComputeChecksum(new byte[] { 0x20, 0xE1, 7 });
            Assert.Equal(new byte[] { 0xE1, 0x20, 0xE4, 0x02, 7, crc, 0xE2 }, read);

            // The value goes out high byte first; 0xE2 and 0xE4 are escaped.
            var set = MessageSerializer.Serialize(new SetVariable(Protocol.SCPv08, 1, 0x13, new byte[] { 0xE4, 0xE2 }));
            crc = Crc8.ComputeChecksum(new byte[] { 0x40, 0x13, 0xE2, 0xE4, 1 });
            // Value {E4, E2} is stored low byte first, so E2 goes out first as E4 03 and E4 then
            // goes out as E4 00.
            Assert.Equal(new byte[] { 0xE1, 0x40, 0x13, 0xE4, 0x03, 0xE4, 0x00, 1, crc, 0xE2 }, set);

            var command = MessageSerializer.Serialize(new ControlCommand(Protocol.SCPv07, Command.Stopmnt, new byte[] { 1, 2, 3 }));
            // This SCPv07 frame has no sequence number and no CRC.
            Assert.Equal(new byte[] { 0xE1, (byte)Command.Stopmnt, 1, 2, 3, 0xE2 }, command);
        }

        [Fact]
        public void Echoes_AreDeserializedIntoTheirTypesWithTheirValues()
        {
            // SCPv08 read echo of index 0x50 holding 0x12E1: E1 inside the value is escaped.
            var crc = Crc8.ComputeChecksum(new byte[] { 0x30, 0x50, 0x12, 0xE1, 9 });
            var frame = new byte[] { 0xE1, 0x30, 0x50, 0x12, 0xE4, 0x02, 9, crc, 0xE2 };
            var read = Assert.IsType<ReadVariableEcho>(MessageSerializer.Deserialize(Protocol.SCPv08, frame));
            Assert.True(read.IsValid);
            Assert.Equal(0x50, read.IndexSW);
            // The wire's high-first 0x12, 0xE1 comes back unescaped and low byte first.
            Assert.Equal(new byte[] { 0xE1, 0x12 }, read.Value);
            Assert.Equal(9, read.SequenceNumber);

            // frame[^2] is the CRC byte, just before the end byte, and a bad CRC still yields an
            // echo, marked invalid.
            frame[^2] ^= 0x01;
            Assert.False(((EchoMessage)MessageSerializer.Deserialize(Protocol.SCPv08, frame)).IsValid);

            var rejected = Assert.IsType<SetVariableEcho>(MessageSerializer.Deserialize(new byte[] { 0xE1, 0x51, 0x13, 0xE2 }));
            Assert.True(rejected.IsValid);
            Assert.False(rejected.Status);

            var command = Assert.IsType<ControlCommandEcho>(MessageSerializer.Deserialize(new byte[] { 0xE1, 0x70, 0x03, 0xE2 }));
            Assert.Equal(CommandExecutionState.CannotBeExecuted, command.ExecutionState);
            // This code maps to no echo type, so Deserialize returns null.
            Assert.Null(MessageSerializer.Deserialize(new byte[] { 0xE1, 0x99, 0x00, 0xE2 }));
        }
    }
}
