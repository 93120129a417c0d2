/*
 * Swaps the bytes at two indexes of an array in place; an index outside the array throws
 * IndexOutOfRangeException.
 */
namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class ByteArrayExtensions
    {
        public static void SwapBytes(this byte[] buf, int i, int j)
        {
            var tmp = buf[i];
            buf[i] = buf[j];
            buf[j] = tmp;
        }
    }
}
