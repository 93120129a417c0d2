/*
 * Scans the serial ports for responding drives and produces the port settings used to connect.
 * PickPortSettings runs the scan on a background thread. For each port, TestPort opens it, sends a
 * Stopmnt command in both protocol versions, and then probes with a read in SCPv07, falling back
 * to SCPv08. For a recognised port, GetDriveId reads the drive-type and motor-type codes and maps
 * them to names from the database. All port I/O is synchronous: each request is followed by a
 * fixed sleep, and then whatever bytes have arrived are read. Zero devices gives an error box, one
 * device gives settings directly, and several devices open a selection dialog.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Communication.Messages;
using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;
using QuataTix.Models.BusinessLogic.Communication.Messages.Request;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using QuataTix.ViewModels.Dialogs;
using System;
using System.Linq;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Core
{
    public static class Connector
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("Connector");
        /// <summary>
        /// Computed once when the class is initialised, as a quarter of the default timeout. It is
        /// the wait between each write and reading the reply; for example, a default of 400 gives
        /// 100.
        /// </summary>
        private static readonly int Timeout = SerialPortSettings.Default.Timeout / 4;

        public static async Task<SerialPortSettings?> PickPortSettings(IDatabaseContext db, IDialogManager dialogManager)
        {
            // The scan runs on the thread pool so the UI is not blocked. The dialogs below run
            // after the await.
            var drivePorts = await Task.Run(() => SearchDrives(SerialPortSettings.GetComPorts(), db));
            switch (drivePorts.Count)
            {
                case 0:
                    {
                        Logger.Trace("No devices found.");
                        Infrastructure.MessageBox.ShowError(LocExtension.GetLocalizedValue<string>("Box_Error_NoDevicesFound"));
                        break;
                    }
                case 1:
                    // The settings use the port and the protocol detected for the single device
                    // found.
                    return InitializeSettings(drivePorts[0].DeviceId, drivePorts.First().Protocol);
                default:
                    // Returns whatever settings the selection dialog yields.
                    return await dialogManager.ShowDialog(new DriveSelectionViewModel(drivePorts, dialogManager));
            }
            // Reached only when no devices were found.
            return null;
        }

        /// <summary>
        /// Every field except the port name and protocol is copied from SerialPortSettings.Default.
        /// </summary>
        public static SerialPortSettings InitializeSettings(string id, Protocol protocol) =>
            new SerialPortSettings
            {
                DeviceId = id,
                BaudRate = SerialPortSettings.Default.BaudRate,
                Parity = SerialPortSettings.Default.Parity,
                StopBits = SerialPortSettings.Default.StopBits,
                Handshake = SerialPortSettings.Default.Handshake,
                DataBits = SerialPortSettings.Default.DataBits,
                RepeatRequestTimes = SerialPortSettings.Default.RepeatRequestTimes,
                Timeout = SerialPortSettings.Default.Timeout,
                SilenceTimeout = SerialPortSettings.Default.SilenceTimeout,
                Protocol = protocol
            };

        private static List<DrivePort> SearchDrives(IReadOnlyCollection<string> comPorts, IDatabaseContext db)
        {
            Logger.Trace($"Searching for connected devices. Ports available: {comPorts.Count}");
            var drivePorts = new List<DrivePort>();
            foreach (var comPort in comPorts)
            {
                // Protocol.Unknown is used because the protocol is not known yet. The read and
                // write timeouts below are twice settings.Timeout.
                var settings = InitializeSettings(comPort, Protocol.Unknown);
                var serialPort = new SerialPort
                {
                    PortName = settings.DeviceId,
                    BaudRate = settings.BaudRate,
                    Parity = settings.Parity,
                    DataBits = settings.DataBits,
                    StopBits = settings.StopBits,
                    ReadBufferSize = SerialPortSettings.Default.ReadBufferSize,
                    WriteTimeout = settings.Timeout * 2,
                    ReadTimeout = settings.Timeout * 2
                };
                // TestPort closes the port on every path, and GetDriveId reopens it.
                var protocol = TestPort(serialPort);
                if (protocol != Protocol.Unknown)
                {
                    var driveId = GetDriveId(serialPort, db, protocol);
                    var drivePort = new DrivePort { DriveType = driveId.Type, Motor = driveId.Motor, DeviceId = comPort, Protocol = protocol };
                    Logger.Debug($"Device detected: {drivePort.InvariantName}, Protocol: {drivePort.Protocol:G}");
                    drivePorts.Add(drivePort);
                }
                // Closes the port that GetDriveId left open, and also covers ports that failed the
                // probe.
                serialPort.Close();
            }
            return drivePorts;
        }

        public static Protocol TestPort(SerialPort serialPort)
        {
            // The stop command is sent in both protocol versions because the protocol is still
            // unknown. Discarding the input buffer after the wait keeps any replies from being
            // read as the probe's answer.
            void StopOscilloscopes()
            {
                var message = MessageSerializer.Serialize(new ControlCommand(Protocol.SCPv07, 0xF5, Command.Stopmnt, null));
                var messageV08 = MessageSerializer.Serialize(new ControlCommand(Protocol.SCPv08, 0xF5, Command.Stopmnt, null));
                serialPort.Write(message, 0, message.Length);
                serialPort.Write(messageV08, 0, messageV08.Length);
                Thread.Sleep(Timeout);
                serialPort.DiscardInBuffer();
            }

            Logger.Trace("Start searching for a device on the port: " + serialPort.PortName);
            try
            {
                serialPort.Open();

                StopOscilloscopes();

                var protocol = Protocol.SCPv07;
                var command = new ReadVariable(protocol, 0xf0, 0xff);
                var message = MessageSerializer.Serialize(command);
                serialPort.Write(message, 0, message.Length);
                Thread.Sleep(Timeout);

                // More than 12 pending bytes after the SCPv07 probe rejects the port without
                // trying SCPv08.
                if (serialPort.BytesToRead > 12)
                {
                    serialPort.Close();
                    Logger.Trace("Too many data received. Protocol not recognized");
                    return Protocol.Unknown;
                }
                
                // Only a completely silent port is retried with SCPv08, using the same empty and
                // more-than-12-byte rules.
                if (serialPort.BytesToRead == 0)
                {
                    protocol = Protocol.SCPv08;
                    command = new ReadVariable(protocol, 0xf0, 0xff);
                    message = MessageSerializer.Serialize(command);
                    serialPort.Write(message, 0, message.Length);
                    Thread.Sleep(Timeout);

                    if (serialPort.BytesToRead == 0)
                    {
                        Logger.Trace("No response. Protocol not recognized.");
                        serialPort.Close();
                        return Protocol.Unknown;
                    }
                    if (serialPort.BytesToRead > 12)
                    {
                        Logger.Trace("Too many data received. Protocol not recognized.");
                        serialPort.Close();
                        return Protocol.Unknown;
                    }
                }

                // All pending bytes are deserialized with the protocol that produced them. The
                // port counts as recognised only if the echo is a ReadVariableEcho, IsValid holds,
                // and ResponseVerifier matches it to the command sent.
                var buffer = new byte[serialPort.BytesToRead];
                serialPort.Read(buffer, 0, buffer.Length);
                var echo = MessageSerializer.Deserialize(protocol, buffer);
                serialPort.Close();
                if (echo is ReadVariableEcho driveTypeEcho && driveTypeEcho.IsValid && ResponseVerifier.Verify(command, driveTypeEcho))
                {
                    Logger.Trace($"Valid response received. Protocol {protocol:G}");
                    return protocol;
                }
                else
                {
                    Logger.Trace("Invalid response received. Protocol not recognized");
                    return Protocol.Unknown;
                }
            }
            catch
            {
                // Any exception, such as a port already in use failing to open, leaves the port
                // closed and unrecognised.
                serialPort.Close();
                Logger.Error("An error has occurred. Protocol not recognized");
                return Protocol.Unknown;
            }
        }

        /// <summary>
        /// Both codes stay 0 when a read fails or its echo is rejected, and they are then looked up
        /// as 0 in the database.
        /// </summary>
        private static DriveIdentificator GetDriveId(SerialPort serialPort, IDatabaseContext db, Protocol protocol)
        {
            var driveId = new DriveIdentificator();
            ushort mtValue = 0;
            ushort dtValue = 0;

            try
            {
                serialPort.Open();

                var command = new ReadVariable(protocol, 0xf1, 0x13);
                var message = MessageSerializer.Serialize(command);
                serialPort.Write(message, 0, message.Length);
                Thread.Sleep(Timeout);
                var buffer = new byte[serialPort.BytesToRead];
                serialPort.Read(buffer, 0, buffer.Length);
                var echo = MessageSerializer.Deserialize(protocol, buffer);
                if (echo is ReadVariableEcho driveTypeEcho && driveTypeEcho.IsValid && ResponseVerifier.Verify(command, driveTypeEcho))
                    dtValue = BitConverter.ToUInt16(driveTypeEcho.Value, 0);

                command = new ReadVariable(protocol, 0xf2, 0x50);
                message = MessageSerializer.Serialize(command);
                serialPort.Write(message, 0, message.Length);
                Thread.Sleep(Timeout);
                buffer = new byte[serialPort.BytesToRead];
                serialPort.Read(buffer, 0, buffer.Length);
                echo = MessageSerializer.Deserialize(protocol, buffer);
                if (echo is ReadVariableEcho motorTypeEcho && motorTypeEcho.IsValid && ResponseVerifier.Verify(command, motorTypeEcho))
                    mtValue = BitConverter.ToUInt16(motorTypeEcho.Value, 0);
            }
            catch
            {
                // The port is not closed here; SearchDrives closes it afterwards. An exception
                // keeps whichever codes were read before it.
                Logger.Error("An error has occurred. Device not recognized");
            }

            try
            {
                var type = db.DriveTypes.Local.FirstOrDefault(dt => dt.DT == dtValue);
                driveId.Type = type != null ? type.Type : LocExtension.GetLocalizedValue<string>("Drive_UnknownСonverter");
                var mType = db.Motors.Local.FirstOrDefault(mt => mt.MT == mtValue);
                driveId.Motor = mType != null ? mType.Type : LocExtension.GetLocalizedValue<string>("Drive_UnknownMotor");
            }
            catch
            {
                // If either lookup throws, both names fall back to the unknown labels, even if one
                // of them had already matched.
                driveId.Type = LocExtension.GetLocalizedValue<string>("Drive_UnknownСonverter");
                driveId.Motor = LocExtension.GetLocalizedValue<string>("Drive_UnknownMotor");
            }
            return driveId;
        }
    }
}
