namespace QuataTix.Models.BusinessLogic.Communication.Messages.Request
{
    using System.Linq;

    /// <summary>
    /// Represents the structure of the request message sent to the hardware.
    /// </summary>
    public abstract class RequestMessage : Message
    {
        /// <summary>
        /// Takes the response that should bu sent to the hard and puts escape characters into the content <br></br>
        /// depending on whether there are service charachers encountered
        /// </summary>
        /// <param name="original">The original response ro escape.</param>
        /// <returns>An escaped response to be sent to hardware.</returns>
        public static byte[] EscapeRaw(byte[] original)
        {
            // Each service byte inside the frame grows to two bytes. The -2 offsets the start and
            // end delimiters, which Count also matches when they are service characters but which
            // are written unescaped.
            var escaped = new byte[original.Length + original.Count(t => t is (byte)KeyCharacter.Esc or (byte)KeyCharacter.Etx or (byte)KeyCharacter.Stx) - 2];
            // Delimiters are written directly and never escaped.
            escaped[0] = (byte)KeyCharacter.Stx;
            escaped[^1] = (byte)KeyCharacter.Etx;
            // i walks only the interior of the original frame. j counts the bytes inserted so far,
            // so the output position is i + j.
            for (int i = 1, j = 0; i < original.Length - 1; i++)
            {
                // Copied first. For a service byte it is then overwritten with 0xE4, and the
                // substitute byte follows.
                escaped[i + j] = original[i];
                switch (original[i])
                {
                    case (byte)KeyCharacter.Stx:
                        escaped[i + j] = (byte)KeyCharacter.Esc;
                        j++;
                        escaped[i + j] = (byte)KeyCharacter.EscStx;
                        break;
                    case (byte)KeyCharacter.Etx:
                        escaped[i + j] = (byte)KeyCharacter.Esc;
                        j++;
                        escaped[i + j] = (byte)KeyCharacter.EscEtx;
                        break;
                    case (byte)KeyCharacter.Esc:
                        escaped[i + j] = (byte)KeyCharacter.Esc;
                        j++;
                        escaped[i + j] = (byte)KeyCharacter.EscEsc;
                        break;
                }
            }
            return escaped;
        }
    }
}
