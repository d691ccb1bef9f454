/*
 * Pairs a subcategory name with a node name in one object.
 */
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public class SubCatNameAndNodeName
    {
        public string SubCatName { get; set; }
        public string NodeName { get; set; }
    }
}
