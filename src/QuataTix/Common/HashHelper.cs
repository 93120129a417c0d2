namespace QuataTix.Common
{
    internal sealed class HashHelper
    {
        // Compute the fnv-1a hash.
        // 2166136261 is the 32-bit FNV_offset_basis, 16777619 is the 32-bit FNV_prime.
        internal static uint ComputeStringHash(string s)
        {
            // Null input hashes to 0 rather than throwing, so a null string and any string whose
            // FNV-1a value happens to be 0 collide.
            uint hashVal = 0;

            if (s is object)
            {
                hashVal = 2166136261u;
                for (int i = 0; i < s.Length; i++)
                {
                    hashVal ^= s[i];
                    // Multiplication wraps modulo 2^32 in the default unchecked context; a checked
                    // build would throw here instead.
                    hashVal *= 16777619u;
                }
            }
            return hashVal;
        }
    }
}
