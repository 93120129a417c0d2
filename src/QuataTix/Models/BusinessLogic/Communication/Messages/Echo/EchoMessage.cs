using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Models.BusinessLogic.Communication.Messages.Echo
{
    /// <summary>
    /// Represents the structure of the hratdware echo message sent to the software.
    /// </summary>
    public abstract class EchoMessage : Message
    {
        /// <summary>
        /// Takes the response that was sent from the hardware sent and checks whether there are escape sequences.
        /// </summary>
        /// <param name="escaped">The original escaped bytes.</param>
        /// <returns>An adjusted raw echo response from the hardware.<br>Retutns <code>null</code> if the response is invalid.</br></returns>
        public static byte[] RestoreRaw(byte[] escaped)
        {
            // Counts only complete escape pairs: 0xE4 followed by EscStx, EscEtx or EscEsc.
            int escapeCount = EscapesCount(escaped);
            // Every 0xE4 in the frame must start a recognised pair. A lone 0xE4 or an unknown code
            // rejects the whole frame with null.
            if (escaped.Count(t => t == (byte)KeyCharacter.Esc) != escapeCount)
            {
                return null;
            }
            // With nothing to unescape, the same array is returned rather than a new one.
            if (escapeCount == 0)
            {
                return escaped;
            }
            int len = escaped.Length;
            // Each pair collapses to one byte. For example, a 7-byte frame with one pair restores
            // to 6 bytes.
            byte[] original = new byte[len - escapeCount];
            original[0] = escaped[0];
            original[^1] = escaped.Last();
            // j counts the pairs collapsed so far, so the output position is i - j.
            for (int i = 1, j = 0; i < len - 1; i++)
            {
                // A 0xE4 just before the end byte is not read as a pair start. This matches
                // EscapesCount, which stops before that position.
                if (escaped[i] == (byte)KeyCharacter.Esc && i != len - 2)
                {
                    // The following byte selects the restored value, and i++ skips over it.
                    switch ((KeyCharacter)escaped[i + 1])
                    {
                        case KeyCharacter.EscStx:
                            original[i - j] = (byte)KeyCharacter.Stx;
                            i++;
                            j++;
                            continue;
                        case KeyCharacter.EscEtx:
                            original[i - j] = (byte)KeyCharacter.Etx;
                            i++;
                            j++;
                            continue;
                        case KeyCharacter.EscEsc:
                            original[i - j] = (byte)KeyCharacter.Esc;
                            i++;
                            j++;
                            continue;
                        default:
                            continue;
                    }
                }
                original[i - j] = escaped[i];
            }
            return original;
        }
        static int EscapesCount(IReadOnlyList<byte> escaped)
        {
            int count = 0;
            // The scan covers indexes 1 to Count-3. The start byte and the last two bytes are
            // never taken as pair starts, and i + 1 stays inside the frame.
            for (int i = 1; i < escaped.Count - 2; i++)
            {
                if (escaped[i] == (byte)KeyCharacter.Esc)
                {
                    KeyCharacter ch = (KeyCharacter)escaped[i + 1];
                    if (ch is KeyCharacter.EscStx or KeyCharacter.EscEtx or KeyCharacter.EscEsc)
                    {
                        count++;
                        // Skips the second byte of the pair so it is not itself read as an escape.
                        i++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns whether the received current message response complies with the standard. 
        /// Can be unreliable and probably will not be used in the future.
        /// </summary>
        public abstract bool IsValid { get; }
        /// <summary>
        /// Returns whether the received current message instruction code matches the standard.
        /// </summary>
        protected abstract bool IsCorrectInsCode { get; }
    }
}
