/*
 * Converts unbound-photo sync packages to and from strings, and to and from compressed in-memory
 * byte arrays. Each Deserialize method reverses its paired serialize method.
 */
using ModelsMobileCoreProtobuf;
using System.Runtime.Serialization.Json;

namespace ModelsMobileCore
{
    public interface IHorizonUnboundPhotosProtoBufferSerializable
    {
        string Serialize(UnboundPhotoSyncPackage obj);
        UnboundPhotoSyncPackage Deserialize(string forDeserialize);

        byte[] InMemorySerializeAndCompress(UnboundPhotoSyncPackage obj);
        UnboundPhotoSyncPackage InMemoryDeserializeAndDecompress(byte[] obj);
    }
}
