/*
 * Rebuilds serial bytes into frames bounded by the Stx and Etx key characters. Each finished
 * frame, delimiters included, is handed synchronously to MessageAccumulated.
 */
using System;
using System.Collections.Generic;
using QuataTix.Models.BusinessLogic.Communication.Messages;
using NLog;

namespace QuataTix.Models.BusinessLogic.Communication
{
    public class SerialPortBufferSplitter
    {
        private readonly Queue<byte> _buffer = new Queue<byte>(16);
        private readonly Logger _logger = LogManager.GetLogger("SerialPortBuffer");

        public event Action<byte[]> MessageAccumulated;

        public void Append(byte part)
        {
            // A new Stx while bytes are pending discards the unfinished frame with a warning, so a
            // lost Etx costs only one frame.
            if (part == (byte)KeyCharacter.Stx && _buffer.Count > 0)
            {
                _logger.Warn("Buffer overwritten: " + BitConverter.ToString(_buffer.ToArray()));
                _buffer.Clear();
            }
            _buffer.Enqueue(part);
            // Bytes that arrive before any Stx are kept and delivered with the next Etx.
            if (part != (byte)KeyCharacter.Etx) return;
            MessageAccumulated?.Invoke(_buffer.ToArray());
            _buffer.Clear();
        }

        public void Append(byte[] buffer)
        {
            var length = buffer.Length;
            for (var i = 0; i < length; i++)
            {
                Append(buffer[i]);
            }
        }
    }
}
