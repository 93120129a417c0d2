/*
 * Declares the link to the drive over a port described by SerialPortSettings. It reads and writes
 * parameters as raw bytes by a byte index and sends commands; ExecuteCommand returns a
 * CommandExecutionState, while ExecuteCommandForcibly returns nothing. Events report connection,
 * timeout, received data and transfer start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Communication
{
	public interface ICommunicator
	{
		event Action ConnectionEstablished;
		event Action ConnectionTimeoutExpired;
		event Action<IncomingData> DataReceived;
		event Action DataTransferStarted;

		bool IsConnected { get; }
		string PortName { get; }
		bool IsDataTransfer { get; set; }
		Stopwatch LastMessageWatch { get; }

		bool SetParameterValue(byte indexSW, byte[] valueBytes);

		byte[] GetParameterValue(byte indexSW);

		CommandExecutionState ExecuteCommand(Command command, IReadOnlyList<byte> para);

		void ExecuteCommandForcibly(Command command);

		void OpenConnection(SerialPortSettings sp);

		void CloseConnection();
	}
}
