// Stand-in for the maker's S63Lib, which can't be had: the CRC-32 that the SENC writer appends,
// handed on to System.IO.Hashing (the CRC-32 that zlib computes).
using System.IO.Hashing;

namespace S63Lib
{
    public static class CRC_32
    {
        public static int GetCRC32(byte[] data)
        {
            return (int)Crc32.HashToUInt32(data);
        }
    }
}
