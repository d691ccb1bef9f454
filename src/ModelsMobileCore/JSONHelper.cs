/*
 * Implements IHorizonSerializable with ServiceStack.Text's JsonSerializer, turning objects into
 * JSON strings and back. The in-memory pair adds compression on top. Objects go to JSON, then
 * UTF-8 bytes, then through the injected ICompressable. The reverse path decompresses, decodes
 * UTF-8 and deserializes.
 */
using System;
using System.IO;
using System.Text;
using ServiceStack.Text;

namespace ModelsMobileCore
{
    public class JSONHelper : IHorizonSerializable
    {
        private ICompressable _compresser;
        /// <summary>
        /// Instances built this way have no compresser, so only the plain string methods can be
        /// used; the compress and decompress methods need the other constructor.
        /// </summary>
        public JSONHelper()
        {
        }

        public JSONHelper(ICompressable compresser)
        {
            _compresser = compresser;
        }

        public String Serialize(Object obj)
        {

            return JsonSerializer.SerializeToString(obj);


        }

        public T Deserialize<T>(String forDeserialize)
        {
            return JsonSerializer.DeserializeFromString<T>(forDeserialize);
        }

        /// <summary>
        /// Serializes using T as the type to write rather than the object's runtime type.
        /// </summary>
        public String SerializeSpecific<T>(object obj)
        {
            return JsonSerializer.SerializeToString(obj, typeof(T));
        }

        public byte[] InMemorySerializeAndCompress(object obj)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String jsonString = Serialize(obj);
            Stream uncompressedStream = new MemoryStream(encoding.GetBytes(jsonString));
            // The compresser's result is cast to MemoryStream, so it must return one or this line
            // throws InvalidCastException.
            MemoryStream compressedStream = (MemoryStream)_compresser.CompressToStream(uncompressedStream);
            return compressedStream.ToArray();
        }

        public T InMemoryDeserializeAndDecompress<T>(byte[] obj)
        {
            Stream compressedStream = new MemoryStream(obj);
            using (var uncompressedStream = (MemoryStream)_compresser.DecompressToStream(compressedStream))
            {
                String jsonString = System.Text.Encoding.UTF8.GetString(uncompressedStream.ToArray());
                uncompressedStream.Dispose();
                return Deserialize<T>(jsonString);
            }
        }
    }
}
