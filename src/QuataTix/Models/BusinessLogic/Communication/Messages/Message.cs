using System;
using System.Linq;
using QuataTix.Crc;

namespace QuataTix.Models.BusinessLogic.Communication.Messages
{
    /// <summary>
    /// Сообщение.
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// Порядковый номер.
        /// </summary>
        public abstract byte SequenceNumber { get; }
        /// <summary>
        /// Сырый формат.
        /// </summary>
        public byte[] Raw { get; protected set; }
        /// <summary>
        /// Информационная часть сообщения - без символов начала и конца (0xE1 и 0xE2).
        /// </summary>
        public byte[] PartData
        {
            get
            {
                // Drops the start and end bytes; Raw must hold at least two bytes.
                var length = Raw.Length - 2;
                var part = new byte[length];
                Array.Copy(Raw, 1, part, 0, length);
                return part;
            }
        }

        /// <summary>
        /// Информационная часть сообщения без контрольной суммы - без символов начала и конца (0xE1 и 0xE2).
        /// </summary>
        public byte[] PartDataWithoutCRC
        {
            get
            {
	            if (Protocol == Protocol.SCPv07) throw new InvalidOperationException("CRC not supported in base protocol");
				// Drops the start byte and the last two, taken as the checksum and end byte.
				return Raw.Skip(1).Take(Raw.Length - 3).ToArray();
            }
        }

        /// <summary>
        /// Используемый протокол
        /// </summary>
        public Protocol Protocol { get; protected set; }

        /// <summary>
        /// Ожидаемая длина сообщения
        /// </summary>
        protected abstract byte EstimatedLength { get; }

        public override string ToString()
        {
            return BitConverter.ToString(Raw);
        }

        /// <summary>
        /// Проверка контрольной суммы (только для протокола 0x08)
        /// </summary>
        protected bool IsCorrectCRC => Protocol != Protocol.SCPv08 || Crc8.Check(PartData);

		/// <summary>
        /// Проверка ожидаемой длины сообщения
        /// </summary>
        protected bool IsCorrectLength => Raw.Length == EstimatedLength;

        /// <summary>
        /// Проверка формата сообщения
        /// </summary>
        protected bool IsCorrectFormat => (Raw[0] == (byte)KeyCharacter.Stx && Raw[Raw.Length - 1] == (byte)KeyCharacter.Etx);
    }
}
