/*
 * Gives UnboundPhotoSyncPackage the same layered format as the JSONSyncPackage helper. Protobuf
 * bytes from InspectionDataCacheSerializer become Base64 text, and that text becomes UTF-8 bytes
 * compressed by the injected ICompressable. Decompression reverses each layer in the opposite
 * order, ending in Deserialize. The compress methods use _compresser, which only the one-argument
 * constructor assigns.
 */
using ModelsMobileCoreProtobuf;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Text;
using System.IO;


namespace ModelsMobileCore
{
    public class ProtoBufUnboundPhotosHelper : IHorizonUnboundPhotosProtoBufferSerializable
    {
        private ICompressable _compresser;

        public ProtoBufUnboundPhotosHelper()
        {

        }

        public ProtoBufUnboundPhotosHelper(ICompressable compresser)
        {
            this._compresser = compresser;
        }

        public string Serialize(UnboundPhotoSyncPackage obj)
        {
            using (var stream = new MemoryStream())
            {
                InspectionDataCacheSerializer serializer = new InspectionDataCacheSerializer();
                serializer.Serialize(stream, obj);
                // Encoding is limited to stream.Length because GetBuffer can include unused
                // trailing capacity.
                return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
            }
        }

        public UnboundPhotoSyncPackage Deserialize(string forDeserialize)
        {
            var data = Convert.FromBase64String(forDeserialize);
            using (var stream = new MemoryStream(data))
            {
                InspectionDataCacheSerializer serializer = new InspectionDataCacheSerializer();
                // Returns null instead of throwing if the deserialized object is some other type.
                return serializer.Deserialize(stream, null, typeof(UnboundPhotoSyncPackage)) as UnboundPhotoSyncPackage;
            }
        }

        public byte[] InMemorySerializeAndCompress(UnboundPhotoSyncPackage obj)
        {
            // Compressing the Base64 text rather than the raw protobuf bytes means the receiver
            // must reverse both layers.
            return ((MemoryStream)this._compresser.CompressToStream(new MemoryStream(new UTF8Encoding().GetBytes(this.Serialize(obj))))).ToArray();
        }

        public UnboundPhotoSyncPackage InMemoryDeserializeAndDecompress(byte[] obj)
        {
            using (MemoryStream Src = (MemoryStream)this._compresser.DecompressToStream(new MemoryStream(obj)))
            {
                // The bytes are read back as UTF-8, matching the encoding used when compressing.
                string base64 = Encoding.UTF8.GetString(Src.ToArray());
                Src.Dispose();
                return this.Deserialize(base64);
            }
        }
    }
}
