/*
 * Same shape as the unbound-photos serializer, but for JSONSyncPackage: a string round trip, plus
 * serializing and compressing to bytes in memory and the reverse.
 */
using ModelsMobileCoreProtobuf;
using System.Runtime.Serialization.Json;

namespace ModelsMobileCore
{
    public interface IHorizonProtoBufferSerializable
    {
        string Serialize(JSONSyncPackage obj);
        JSONSyncPackage Deserialize(string forDeserialize);

        byte[] InMemorySerializeAndCompress(JSONSyncPackage obj);
        JSONSyncPackage InMemoryDeserializeAndDecompress(byte[] obj);
    }
}
