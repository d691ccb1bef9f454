/*
 * Compresses a stream and decompresses one back, each method returning a stream.
 */
using System.IO;

namespace ModelsMobileCore
{
    public interface ICompressable
    {
        Stream CompressToStream(Stream decompressedStreamIn);

        Stream DecompressToStream(Stream compressedStreamIn);
    }
}
