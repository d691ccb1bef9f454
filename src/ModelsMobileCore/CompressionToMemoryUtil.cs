/*
 * Gzip-compresses or decompresses a whole input stream into a new in-memory stream, copying
 * through a 4096-byte buffer until Read returns 0. Each method reads the input from its current
 * position to the end and does not rewind it first.
 */
using System.IO;
using System.IO.Compression;

namespace ModelsMobileCore
{
    public class CompressionToMemoryUtil : ICompressable
    {
        public Stream CompressToStream(Stream decompressedStreamIn)
        {
            var compressedMemoryStream = new MemoryStream();
            // leaveOpen is true, so disposing the gzip wrapper does not close the memory stream
            // that is returned.
            using (GZipStream stream = new GZipStream(compressedMemoryStream, CompressionMode.Compress, true))
            {
                byte[] buffer = new byte[4096];
                int numRead;
                // Read may return fewer bytes than the buffer holds, so only numRead bytes are
                // written each pass.
                while ((numRead = decompressedStreamIn.Read(buffer, 0, buffer.Length)) != 0)
                {
                    stream.Write(buffer, 0, numRead);
                }
                // Closing the gzip stream flushes the final block and footer; compressedMemoryStream
                // is left open and rewound so the caller can read it.
                stream.Close();
            }
            compressedMemoryStream.Position = 0;
            return compressedMemoryStream;
        }

        public Stream DecompressToStream(Stream compressedStreamIn)
        {
            var decompressedStream = new MemoryStream();
            // Without leaveOpen, disposing this gzip stream also closes compressedStreamIn, so
            // callers cannot reuse it afterwards.
            using (var decompressStream = new GZipStream(compressedStreamIn, CompressionMode.Decompress))
            {
                byte[] buffer = new byte[4096];
                int numRead;

                while ((numRead = decompressStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    decompressedStream.Write(buffer, 0, numRead);
                }

                decompressStream.Close();
            }
            return decompressedStream;
        }
    }
}
