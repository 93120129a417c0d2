/*
 * Computes a table-driven CRC-8 with polynomial 0xD5, a zero initial value and no final XOR. The
 * static constructor fills the lookup table before any checksum is computed. The Check methods
 * rely on a correct CRC appended to its data giving zero.
 */
namespace QuataTix.Crc
{
	public static class Crc8
	{
		
		private static readonly byte[] Table = new byte[256];

        private const byte Poly = 0xD5;

        private const byte HashSize = 8;

        public static byte ComputeChecksum(byte[] bytes)
        {
            byte crc = 0;
            // Null or empty input yields 0.
            if (bytes != null && bytes.Length > 0)
            {
                foreach (byte b in bytes)
                {
                    // One lookup replaces eight shift steps for the byte crc ^ b.
                    crc = Table[crc ^ b];
                }
            }

            return crc;
        }

        public static bool Check(byte[] bytes, byte crc)
        {
            var all = new byte[bytes.Length + 1];
            bytes.CopyTo(all, 0);
            all[all.Length - 1] = crc;
            return ComputeChecksum(all) == 0;
        }

        public static bool Check(byte[] bytes)
        {
            return ComputeChecksum(bytes) == 0;

        }

        private static byte CreateTableEntry(int index)
        {
            int curByte = index;
            for (int bit = 0; bit < HashSize; ++bit)
            {
                if ((curByte & 0x80) != 0)
                {
                    // Bits shifted past bit 7 never reach bit 7 again, so dropping them at the
                    // final cast leaves the result unchanged.
                    curByte = (curByte << 1) ^ Poly;
                }
                else
                {
                    curByte = (curByte << 1);
                }
            }

            return (byte)curByte;
        }

        private static void FillTable()
        {
            for (int index = 0; index < Table.Length; ++index)
            {
                Table[index] = CreateTableEntry(index);
            }
        }

        static Crc8()
        {
            FillTable();
        }
    }
}
