/*
 * Declares the drive as the rest of the program sees it: connection state and port, parameters,
 * statuses split into errors and warnings, drive type, motor, oscilloscope mode and the
 * data-transfer packet. Its methods connect, sync parameters in a given Direction and execute
 * commands. Most events are parameterless Actions that report changes, while DataReceived carries
 * DataReceivedEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Communication;
using QuataTix.Models.BusinessLogic.Oscillography;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;

namespace QuataTix.Models.BusinessLogic.Core
{
	public interface IDrive
	{
		#region Properties

		bool IsOnline { get; }

		string PortName { get; }

		IEnumerable<Parameter> Parameters { get; }

		IEnumerable<Status> Statuses { get; }

		IEnumerable<Status> Errors { get; }

		IEnumerable<Status> Warnings { get; }

		OscilloscopeMode OscilloscopeMode { get; set; }

		bool IsDataTransfer { get; set; }

		IncomingData[] DataPacket { get; }

		int DataPacketSize { get; set; }

		DriveType DriveType { get; }

		Motor Motor { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Syncs one parameter synchronously and returns success as a bool, unlike the
		/// Task-returning batch overloads below.
		/// </summary>
		bool SyncParameter(Parameter parameter, Direction direction);

		Task SyncParameters(Direction direction);

        Task SyncParameters(IEnumerable<Parameter> parameters, Direction direction);

		/// <summary>
		/// Because para is a params array, a command without arguments can be called as
		/// ExecuteCommand(command).
		/// </summary>
		CommandExecutionState ExecuteCommand(Command command, params byte[] para);

		void CheckModified(Parameter parameter);

        Task Connect(SerialPortSettings port);

        void Disconnect();

		void SetDefaultOperationMode();

		void SuspendMonitoring();

		void ResumeMonitoring();

		#endregion

		#region Events

		event Action ConnectionStatusChanged;

		event Action Synchronized;

		event Action StatusUpdated;

		event Action MonitorUpdated;

		event Action OperationModeChanged;

		event Action InstructionInterfaceChanged;

		event Action DriveTypeChanged;

		event Action MotorChanged;

		event Action SerialNumberChanged;

		event Action DataTransferStarted;

		event Action DataTransferFinished;

		event Action Deactivated;

		event EventHandler<QuataTix.Events.DataReceivedEventArgs> DataReceived;

        #endregion

        void Deactivate();
	}
}
