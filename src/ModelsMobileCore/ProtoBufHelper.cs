/*
 * Converts a JSONSyncPackage to and from Base64 text of its protobuf bytes written by
 * InspectionDataCacheSerializer. For transport, the Base64 string is encoded as UTF-8 bytes and
 * run through the injected ICompressable. Reading undoes the same layers in reverse order, so both
 * ends must use a matching compresser. The compress methods need the compresser set by the
 * one-argument constructor.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.IO;
using System.Text;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public class ProtoBufHelper : IHorizonProtoBufferSerializable
    {
        private ICompressable _compresser;

        public ProtoBufHelper()
        {

        }

        public ProtoBufHelper(ICompressable compresser)
        {
            this._compresser = compresser;
        }

        public string Serialize(JSONSyncPackage obj)
        {
            using (var stream = new MemoryStream())
            {
                InspectionDataCacheSerializer serializer = new InspectionDataCacheSerializer();
                serializer.Serialize(stream, obj);
                // GetBuffer returns the whole internal buffer, which can be larger than the data.
                // Passing stream.Length encodes only the bytes written: 300 bytes in a 512-byte
                // buffer give Base64 of 300 bytes.
                return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
            }
        }

        public JSONSyncPackage Deserialize(string forDeserialize)
        {
            var data = Convert.FromBase64String(forDeserialize);
            using (var stream = new MemoryStream(data))
            {
                InspectionDataCacheSerializer serializer = new InspectionDataCacheSerializer();
                // The as cast yields null, instead of throwing, when the result is not a
                // JSONSyncPackage.
                return serializer.Deserialize(stream, null, typeof(JSONSyncPackage)) as JSONSyncPackage;
            }
        }

        public byte[] InMemorySerializeAndCompress(JSONSyncPackage obj)
        {
            // Base64 is ASCII, so its UTF-8 bytes are one per character. The cast throws
            // InvalidCastException if the compresser returns anything but a MemoryStream.
            return ((MemoryStream)this._compresser.CompressToStream(new MemoryStream(new UTF8Encoding().GetBytes(this.Serialize(obj))))).ToArray();
        }

        public JSONSyncPackage InMemoryDeserializeAndDecompress(byte[] obj)
        {
            using (MemoryStream Src = (MemoryStream)this._compresser.DecompressToStream(new MemoryStream(obj)))
            {
                // The decompressed bytes are Base64 text.
                string base64 = Encoding.UTF8.GetString(Src.ToArray());
                Src.Dispose();
                return this.Deserialize(base64);
            }
        }
    }
}
