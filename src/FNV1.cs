/// <summary>
/// Helper class for FNV-1a hasher version 1.
/// </summary>
internal static class FNV1
{
    /// <summary>
    /// Evaluate a FNV-1a hash for a given byte array.
    /// </summary>
    /// <param name="bytes">Bytes to create the hash from.</param>
    /// <returns>The hash of the bytes.</returns>
    public static ulong Hash(byte[] bytes)
    {
        // unchecked lets the 64-bit multiply wrap modulo 2^64 instead of throwing.
        unchecked
        {
            const ulong FNV1_BASIS = 14695981039346656037;
            const ulong FNV1_PRIME = 1099511628211;

            ulong hash = FNV1_BASIS;

            for (int i = 0; i < bytes.Length; i++)
            {
                // XOR before multiply is the FNV-1a order. An empty array returns the basis
                // unchanged.
                hash ^= bytes[i];
                hash *= FNV1_PRIME;
            }

            return hash;
        }
    }
}
