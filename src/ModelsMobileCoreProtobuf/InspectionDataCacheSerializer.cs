using System;
using System.IO;
using ProtoBuf.Meta;

namespace ModelsMobileCoreProtobuf
{
    /// <summary>
    /// The protobuf serializer of the inspection data cache, built by protobuf-net from the
    /// contracts' ProtoMember numbers.
    /// </summary>
    public class InspectionDataCacheSerializer
    {
        public void Serialize(Stream dest, object value)
        {
            RuntimeTypeModel.Default.Serialize(dest, value);
        }

        public object Deserialize(Stream source, object value, Type type)
        {
            return RuntimeTypeModel.Default.Deserialize(source, value, type);
        }
    }
}
