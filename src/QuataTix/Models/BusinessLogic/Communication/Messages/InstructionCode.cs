namespace QuataTix.Models.BusinessLogic.Communication.Messages
{
	/// <summary>
	/// Различные типы входящих и исходящих сообщений, обозначают код инструкции в пакете
	/// </summary>
	/// <remarks>
	/// Транспортный слой. Байты: 1, 6
	/// </remarks>
	public enum InstructionCode : byte
	{
		/// <summary>
		/// Код инструкции. Чтение данных.
		/// </summary>
		ReadVariable = 0x20,

		/// <summary>
		/// Код инструкции. Чтение данных. Ответ ведомого на запрос ведущего.
		/// </summary>
		ReadVariableEcho = 0x30,

		/// <summary>
		/// Код инструкции. Передача данных. Ведущий передаёт данные ведомому.
		/// Доступен только для параметров с признаком доступа 2: только запись, чтение и запись или запись при 0-м состоянии.
		/// </summary>
		SetVariable = 0x40,

		/// <summary>
		/// Код инструкции. Передача данных. Сигнал о начале передачи данных.
		/// </summary>
		DataTransferring = 0x10,

		/// <summary>
		/// Код инструкции. Передача данных. Ответ ведомого на запрос ведущего об успешной операции.
		/// </summary>
		SetVariableSuccessEcho = 0x50,

		/// <summary>
		/// Код инструкции. Передача данных. Ответ ведомого на запрос ведущего о неуспешной операции.
		/// </summary>
		SetVariableFailedEcho = 0x51,

		/// <summary>
		/// Код инструкции. Команда ведущего. Выдается без данных.
		/// </summary>
		ControlCommandEcho = 0x70
	}
}
