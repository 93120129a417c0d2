using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using QuataTix.Models.BusinessLogic.Communication;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// Settings of the serial connection to a drive. The static lists hold one item per choice
    /// the settings dialog offers; each item carries the chosen value and its display text.
    /// </summary>
    public class SerialPortSettings
    {
        /// <summary>
        /// The settings a drive answers with out of the box.
        /// </summary>
        public static readonly SerialPortSettings Default = new SerialPortSettings();

        public string DeviceId { get; set; }
        public int BaudRate { get; set; } = 115200;
        public Parity Parity { get; set; } = Parity.None;
        public int DataBits { get; set; } = 8;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Handshake Handshake { get; set; } = Handshake.None;
        /// <summary>
        /// Read and write timeout, ms.
        /// </summary>
        public int Timeout { get; set; } = 1000;
        /// <summary>
        /// Time without any message after which the link counts as lost, ms.
        /// </summary>
        public int SilenceTimeout { get; set; } = 4000;
        /// <summary>
        /// Tries of a read or set request; at least one, or nothing is sent.
        /// </summary>
        public int RepeatRequestTimes { get; set; } = 3;
        /// <summary>
        /// Tries of a control command; at least one, or nothing is sent.
        /// </summary>
        public int CommandRepeatRequestTimes { get; set; } = 3;
        public int ReadBufferSize { get; set; } = 4096;
        public Protocol Protocol { get; set; } = Protocol.Unknown;
        /// <summary>
        /// Display text of a list item.
        /// </summary>
        public string Name { get; set; }

        public static IReadOnlyList<string> GetComPorts() => SerialPort.GetPortNames();

        public static IReadOnlyList<SerialPortSettings> GetBaudRates() =>
            new[] { 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 }
                .Select(b => new SerialPortSettings { BaudRate = b, Name = b.ToString() }).ToList();

        public static IReadOnlyList<SerialPortSettings> GetParities() =>
            new[] { Parity.None, Parity.Odd, Parity.Even, Parity.Mark, Parity.Space }
                .Select(p => new SerialPortSettings { Parity = p, Name = p.ToString() }).ToList();

        public static IReadOnlyList<SerialPortSettings> GetStopBits() =>
            new[] { StopBits.One, StopBits.OnePointFive, StopBits.Two }
                .Select(s => new SerialPortSettings { StopBits = s, Name = s.ToString() }).ToList();

        public static IReadOnlyList<SerialPortSettings> GetHandshakes() =>
            new[] { Handshake.None, Handshake.XOnXOff, Handshake.RequestToSend, Handshake.RequestToSendXOnXOff }
                .Select(h => new SerialPortSettings { Handshake = h, Name = h.ToString() }).ToList();
    }
}
