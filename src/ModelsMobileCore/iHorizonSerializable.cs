/*
 * General serializer that turns objects into strings and compressed byte arrays. Its generic
 * methods restore a chosen type T, and SerializeSpecific also takes a type argument.
 */
using System.Runtime.Serialization.Json;

namespace ModelsMobileCore
{
    public interface IHorizonSerializable
    {
        string Serialize(object obj);
        T Deserialize<T>(string forDeserialize);

        byte[] InMemorySerializeAndCompress(object obj);
        T InMemoryDeserializeAndDecompress<T>(byte[] obj);
        string SerializeSpecific<T>(object obj);
    }
}
