/*
 * Drives a request and echo exchange with a device over a serial port, and streams the device's
 * data-transfer packets to subscribers. OpenConnection opens the port and wires a
 * SerialPortBufferSplitter, whose finished frames arrive at MessageReceived. It also starts a
 * once-per-second silence check, while CheckPortBuffer, driven by _readTimer, moves waiting bytes
 * into the splitter. MessageReceived sends DataTransferring frames to the data events and puts
 * every other valid echo into the single _response slot. Each synchronized request method
 * increments SequenceNumber, sends through SendRequest (which empties _response first) and polls
 * that slot until ResponseVerifier accepts an echo or the timeout ends, retrying a configured
 * number of times.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using QuataTix.Exceptions;
using QuataTix.Infrastructure;
using QuataTix.Models.BusinessLogic.Communication.Messages;
using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;
using QuataTix.Models.BusinessLogic.Communication.Messages.Request;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using NLog;

namespace QuataTix.Models.BusinessLogic.Communication
{
    public class Communicator : ICommunicator
    {
        #region Fields

        /// <summary>
        /// Guards writes to _response: the port-reading side sets it and SendRequest clears it.
        /// Reads go through the volatile field without the lock.
        /// </summary>
        private readonly object _responseLocker = new object();
        /// <summary>
        /// The value is incremented before each request is built, so the first request after
        /// construction carries 2.
        /// </summary>
        private byte _sequenceNumber = 1;
        /// <summary>
        /// Attempt count for SetParameterValue and GetParameterValue, replaced from settings in
        /// OpenConnection. A value of zero or less skips the loop and goes straight to the failure
        /// path.
        /// </summary>
        private int _repeatRequestTimes = 1;
        /// <summary>
        /// Index given to each IncomingData of a transfer. 0 marks the first packet, and the
        /// counter is reset when IsDataTransfer becomes false.
        /// </summary>
        private int _dataIndexCounter;
        private SerialPortBufferSplitter _splitter;
        private SerialPort _port;
	    /// <summary>
	    /// Holds only the latest valid non-data echo, so a newer echo replaces an older one before
	    /// a poll can see it.
	    /// </summary>
	    private volatile EchoMessage _response;
	    private bool _isDataTransfer;
        private static readonly Logger Logger = LogManager.GetLogger("Communicator");
        private Protocol _protocol;
        /// <summary>
        /// Wait per attempt in ms for an echo. It is also used as the port's read and write
        /// timeouts.
        /// </summary>
        private int _timeout;
	    /// <summary>
	    /// Ms without a valid message after which CheckConnection raises ConnectionTimeoutExpired.
	    /// </summary>
	    private int _silenceTimeout;
	    /// <summary>
	    /// The wait in ms after a fire-and-forget command.
	    /// </summary>
	    private const int CommandExecutionTime = 16;

        /// <summary>
        /// Количество повторных запросов на выполнения команд
        /// </summary>
        private int _commandRepeatRequestTimes = 1;

        /// <summary>
        /// Таймер чтения буфера
        /// </summary>
        private MultimediaTimer _readTimer;

        /// <summary>
        /// Таймер проверки статуса подключения
        /// </summary>
        private System.Timers.Timer _connectionTimer;

        /// <summary>
        /// Происходит при подключении
        /// </summary>
        public event Action ConnectionEstablished;
        /// <summary>
        /// Возникает при получении данных оцифровки
        /// </summary>
        public event Action<IncomingData> DataReceived;
        /// <summary>
        /// Событие: Начался прием данных с инструментов
        /// </summary>
        public event Action DataTransferStarted;
        /// <summary>
        /// Событие: Истекло время ожидания сообщения
        /// </summary>
        public event Action ConnectionTimeoutExpired;


        #endregion

        #region Properties

        /// <summary>
        /// Empty string when no port has been opened or the port is closed.
        /// </summary>
        public string PortName => (_port != null && _port.IsOpen) ? _port.PortName : string.Empty;

        #endregion

        #region Callback member functions

        /// <summary>
        /// The callback function called for a character event and/or an error event
        /// </summary>
        /// <param name="raw"></param>
        private void MessageReceived(byte[] raw)
        {
	        // A frame needs at least a start byte, an instruction code and an end byte. Shorter
	        // ones are logged and dropped before raw[1] is read.
	        if (raw.Length < 3)
	        {
		        Logger.Warn("Message received (Length < 3): " + BitConverter.ToString(raw));
		        return;
	        }

            // Byte 1 holds the instruction code. Data packets go to the data events instead of the
            // _response slot that the request methods poll.
            if (raw[1] == (byte)InstructionCode.DataTransferring)
            {
                if (!(MessageSerializer.Deserialize(_protocol, raw) is DataTransferring message) || !message.IsValid)
                {
                    Logger.Warn("Not valid message received: " + BitConverter.ToString(raw));
                    return;
                }
                // Marks a transfer in progress. The request methods then refuse work, except a
                // Stopmnt command, until the flag is cleared.
                IsDataTransfer = true;
                UpdateFromDataTransferring(message);
            }
            else
            {
                EchoMessage message = MessageSerializer.Deserialize(_protocol, raw);
                if (message == null || !message.IsValid)
                {
                    Logger.Warn("Not valid message received: " + BitConverter.ToString(raw));
                    return;
                }
                SetResponse(message);
            }

            // Only a valid frame restarts the silence clock. Invalid frames return earlier, so a
            // stream of garbage still ends in ConnectionTimeoutExpired.
            LastMessageWatch.Restart();
        }

        #endregion

        #region Member functions

	    private void SendRequest(RequestMessage request)
	    {
			// Emptying the slot before writing keeps an echo left from an earlier request from
			// satisfying this request's poll.
			ClearResponse();
		    var req = MessageSerializer.Serialize(request);
			// With a closed port nothing is sent and no error is raised, so the caller just runs
			// out its wait.
			if (_port.IsOpen) _port.Write(req, 0, req.Length);
        }

        /// <summary>
        /// Drains every byte waiting on the port into the splitter, which calls MessageReceived
        /// synchronously for each finished frame. Any read error is swallowed and that batch is
        /// lost.
        /// </summary>
        private void CheckPortBuffer()
        {
	        try
	        {
		        if (!_port.IsOpen || _port.BytesToRead <= 0) return;
		        var readBytesCount = _port.BytesToRead;
		        var buffer = new byte[readBytesCount];
		        _port.Read(buffer, 0, readBytesCount);
		        _splitter.Append(buffer);
	        }
	        catch (Exception)
	        {
		        // ignored
	        }
        }

        /// <summary>
        /// Проверка статуса подключения
        /// </summary>
        private void CheckConnection(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Does nothing until a connection is open. IsConnected goes back to false in
            // CloseConnection.
            if (!IsConnected) return;

            // With the 1000 ms timer and, say, a 3000 ms silence timeout, the event fires on the
            // first tick at or past 3 s without a valid message. The timer is stopped so the event
            // fires once.
            if (LastMessageWatch?.ElapsedMilliseconds >= _silenceTimeout)
            {
                _connectionTimer.Stop();
                Logger.Warn("Connection timeout exceeded");
                ConnectionTimeoutExpired?.Invoke();
            }
        }
        /// <summary>
        /// Обновление сводки по полученному пакету данных
        /// </summary>
        private void UpdateFromDataTransferring(DataTransferring response)
        {
            // A counter of zero means this is the first packet of a transfer.
            if (_dataIndexCounter == 0)
            {
                Logger.Info("Data transferring started");
                DataTransferStarted?.Invoke();
            }
            // Post-increment: the first packet gets index 0, the next gets 1, and so on.
            DataReceived?.Invoke(new IncomingData(_dataIndexCounter++, response.Data));
        }

        private void ClearResponse()
        {
            lock (_responseLocker)
            {
                _response = null;
            }
        }

        private void SetResponse(EchoMessage value)
        {
            lock (_responseLocker)
            {
                _response = value;
            }
        }

        private T TryGetResponse<T>() where T : EchoMessage
        {
            // Returns null when the slot is empty or holds a different echo type.
            return _response as T;
        }

        #endregion

        public bool IsConnected { get; private set; }

        public bool IsDataTransfer {
            get => _isDataTransfer;
	        set
            {
                if (_isDataTransfer.Equals(value)) return;
                // Leaving transfer mode rewinds the packet counter, so the next transfer raises
                // DataTransferStarted again.
                if (!value) _dataIndexCounter = 0;
                _isDataTransfer = value;
            }
        }

        private byte SequenceNumber
        {
            get => _sequenceNumber;
	        set
            {
                if (value.Equals(_sequenceNumber)) return;
                // Wraps before reaching 224: incrementing 223 stores 1. Numbers cycle through
                // 1..223 and never roll past 255 to 0.
                if (value >= 224) value = 1;
                _sequenceNumber = value;
            }
        }

        /// <summary>
        /// Время последнего тестовыго сообщения
        /// </summary>
        public Stopwatch LastMessageWatch { get; private set; }

        /// <summary>
        /// If any step throws, a localized message box is shown and the error is logged instead of
        /// propagating. IsConnected is set only after Open succeeds.
        /// </summary>
        public void OpenConnection(SerialPortSettings sp)
        {
            //open port
            try
            {
				_protocol = sp.Protocol;
				_repeatRequestTimes = sp.RepeatRequestTimes;
				_timeout = sp.Timeout;
				_silenceTimeout = sp.SilenceTimeout;
				_commandRepeatRequestTimes = sp.CommandRepeatRequestTimes;
				
				_splitter = new SerialPortBufferSplitter();
				// Subscribed before the port opens, so frames are routed from the first read.
				_splitter.MessageAccumulated += MessageReceived;
				_port = new SerialPort
				{
					BaudRate = sp.BaudRate,
					PortName = sp.DeviceId,
					Parity = sp.Parity,
					DataBits = sp.DataBits,
					StopBits = sp.StopBits,
					Handshake = sp.Handshake,
					ReadBufferSize = 2048,
					ReadTimeout = sp.Timeout,
					WriteTimeout = sp.Timeout
				};
				_port.Open();
				IsConnected = true;

                // Таймер чтения буфера
                _readTimer = new MultimediaTimer();
		        _readTimer.Elapsed += CheckPortBuffer;

	            // Starts the silence clock at connect time. A device that never answers still
	            // triggers CheckConnection after _silenceTimeout.
	            LastMessageWatch = new Stopwatch();
                LastMessageWatch.Start();

                Logger.Info("Connection established: " + sp.DeviceId);

                ConnectionEstablished?.Invoke();

                // Стартуем таймер проверки статуса подключения
                _connectionTimer = new System.Timers.Timer { Interval = 1000, AutoReset = true };
                _connectionTimer.Elapsed += CheckConnection;
                _connectionTimer.Start();

            }
            catch (Exception error)
            {
                MessageBox.ShowError(WPFLocalizeExtension.Extensions.LocExtension.GetLocalizedValue<string>("Box_Error_ComPortUnableToConnect"));
                Logger.Error(error);
            }
        }

        /// <summary>
        /// Synchronized locks the instance, the same lock the request methods hold, so closing
        /// waits until an in-flight request has finished its attempts.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void CloseConnection()
        {
            ClearResponse();

            string portName = string.Empty;
            try
            {
                // Останавливаем таймер чтения буфера
	            _readTimer.Stop();
	            _readTimer.Elapsed -= CheckPortBuffer;

				portName = _port.PortName;
	            _port.Close();
                // Отписываемся от таймера проверки статуса подключения
                _connectionTimer.Elapsed -= CheckConnection;
                _connectionTimer.Dispose();
	            _splitter.MessageAccumulated -= MessageReceived;
                Logger.Info("Connection closed: " + portName);
            }
            catch (Exception error)
            {
	            Logger.Error("Error while closing port: " + portName);
                Logger.Error(error);
            }
            finally
            {
                // Cleared even when a step above threw, so callers see the connection as down.
                IsConnected = false;
            }
        }

	    /// <summary>
	    /// Returns true without sending when the port is missing or closed, and false during a data
	    /// transfer. Otherwise it returns the echo's Status, or false once every attempt has timed
	    /// out or failed to transmit.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.Synchronized)]
		public bool SetParameterValue(byte indexSW, byte[] valueBytes)
	    {
		    SequenceNumber++;
		    var watch = new Stopwatch();
		    // The request is built once, so every retry resends the same sequence number.
		    var request = new SetVariable(_protocol, SequenceNumber, indexSW, valueBytes);
		    for (var i = 0; i < _repeatRequestTimes; i++)
		    {
			    if (_port == null || !_port.IsOpen) return true; // suppress all exceptions when connection is closed
		        if (IsDataTransfer) return false;
			    if (i > 0) Logger.Trace($"Repeat set variable 0x{indexSW:X2}: Id #{SequenceNumber}, Attempt #{i + 1}");
			    try
			    {
				    SendRequest(request);
			    }
			    catch
			    {
				    Logger.Trace($"Set variable 0x{indexSW:X2} transmit error: Id #{SequenceNumber}, Attempt #{i + 1}");
					// A transmit error skips the wait and goes straight to the next attempt.
					continue;
			    }
			    watch.Restart();
			    // Polls the slot about every 1 ms. With _timeout 100 and 3 attempts, the call can
			    // block about 300 ms before failing.
			    while (watch.ElapsedMilliseconds < _timeout)
			    {
				    var response = TryGetResponse<SetVariableEcho>();
				    if (ResponseVerifier.Verify(request, response))
				    {
					    watch.Stop();
					    return response.Status;
				    }
				    Thread.Sleep(1);
			    }
				watch.Stop();
			    Logger.Trace($"Set variable 0x{indexSW:X2} timeout exceeded: ID #{SequenceNumber}, Attempt #{i + 1}");
			}
		    Logger.Error($"Failed to get the result of the set (0x{indexSW:X2}) variable, the number of repeats was exceeded");
			return false;
        }

	    /// <summary>
	    /// Uses the same retry scheme as SetParameterValue, but every failure throws. A closed port
	    /// or exhausted attempts give CommunicationException, and a data transfer gives
	    /// ProtocolRestrictionException.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    public byte[] GetParameterValue(byte indexSW)
	    {
		    SequenceNumber++;
		    var watch = new Stopwatch();
		    var request = new ReadVariable(_protocol, SequenceNumber, indexSW);
		    for (var i = 0; i < _repeatRequestTimes; i++)
		    {
				if (_port == null || !_port.IsOpen) throw new CommunicationException("Connection was closed");
			    if (IsDataTransfer) throw new ProtocolRestrictionException("Attempting to query a parameter value during data transfer");
			    if (i > 0) Logger.Trace($"Repeat read variable 0x{indexSW:X2}: Id #{SequenceNumber}, Attempt #{i + 1}");
			    try
			    {
				    SendRequest(request);
			    }
			    catch
			    {
				    Logger.Trace($"Read variable 0x{indexSW:X2} transmit error: Id #{SequenceNumber}, Attempt #{i + 1}");
					continue;
			    }
			    watch.Restart();
				while (watch.ElapsedMilliseconds < _timeout)
				{
					var response = TryGetResponse<ReadVariableEcho>();
					if (ResponseVerifier.Verify(request, response))
					{
						watch.Stop();
						return response.Value;
					}
					Thread.Sleep(1);
				}
				watch.Stop();
				Logger.Trace($"Read variable 0x{indexSW:X2} timeout exceeded: Id #{SequenceNumber}, Attempt #{i + 1}");
			}
		    Logger.Error($"Failed to get the result of the read 0x{indexSW:X2} variable, the number of repeats was exceeded");
		    throw new CommunicationException("Failed to get parameter value");
	    }

	    [MethodImpl(MethodImplOptions.Synchronized)]
	    public CommandExecutionState ExecuteCommand(Command command, IReadOnlyList<byte> para = null)
	    {
		    SequenceNumber++;
		    var watch = new Stopwatch();
		    var request = new ControlCommand(_protocol, SequenceNumber, command, para);
		    // Uses its own attempt count, _commandRepeatRequestTimes, not the one for parameters.
		    for (var i = 0; i < _commandRepeatRequestTimes; i++)
		    {
				if (_port == null || !_port.IsOpen) throw new CommunicationException("Connection was closed");
				// Stopmnt is the only command allowed during a transfer.
				if (IsDataTransfer && command != Command.Stopmnt) throw new ProtocolRestrictionException("An attempt to execute a command during data transfer");
			    if (i > 0) Logger.Trace($"Repeat command {command:G}: Id #{SequenceNumber}, Attempt #{i + 1}");
			    try
			    {
				    SendRequest(request);
			    }
			    catch
			    {
				    Logger.Trace($"Command {command:G} transmit error: Id #{SequenceNumber}, Attempt #{i + 1}");
					continue;
			    }
			    // Under SCPv07, Stopmnt and Reset are not polled. After a fixed 16 ms the current
			    // echo is taken without verification, and a missing echo counts as executed.
			    if ((command == Command.Stopmnt || command == Command.Reset) && _protocol == Protocol.SCPv07)
				{
					Thread.Sleep(CommandExecutionTime);
					var response = TryGetResponse<ControlCommandEcho>();
					if (response != null) return response.ExecutionState;
					Logger.Trace($"Failed to get a {command:G} command echo. Assume that the result is equal to 'Command has been executed'");
					return CommandExecutionState.HasBeenExecuted;
				}
			    watch.Restart();
			    while (watch.ElapsedMilliseconds < _timeout)
			    {
				    var response = TryGetResponse<ControlCommandEcho>();
				    if (ResponseVerifier.Verify(request, response))
				    {
					    watch.Stop();
					    return response.ExecutionState;
				    }
				    Thread.Sleep(1);
			    }
				watch.Stop();
			    Logger.Trace($"Command {command:G} timeout exceeded: Id #{SequenceNumber}, Attempt #{i + 1}");
		    }
			// Exhausted attempts, including all transmits failing, are reported as executed and
			// not as an error.
			Logger.Warn($"Failed to get the result of the {command:G} command execution (the number of repeats was exceeded). Assume that the result is equal to 'Command has been executed'");
		    return CommandExecutionState.HasBeenExecuted;
	    }

	    /// <summary>
	    /// Sends once, with no state checks, no retries and no wait for an echo. Any exception,
	    /// such as from a missing port, is swallowed, and the sequence number still advances.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    public void ExecuteCommandForcibly(Command command)
	    {
		    SequenceNumber++;
		    try
		    {
			    var request = new ControlCommand(_protocol, SequenceNumber, command, null);
			    SendRequest(request);
			    Logger.Info($"Forced sending a {command:G} command");
		    }
		    catch (Exception)
		    {
			    // ignored
		    }
	    }
    }
}
