/*
 * Carries each level of a resolved path (category, class, subcategory, node and item), giving each
 * level's name and sort order. It also holds the classification key and a fully built display path
 * string.
 */
using ModelsMobileCoreProtobuf;


namespace ModelsMobileCore
{
    public class ResolvedPathNameStructure
    {
        public string CategoryName { get; set; }
        public int PK_ClassificationID { get; set; }
        public string ClassName { get; set; }
        public string SubCatName { get; set; }
        public string NodeName { get; set; }
        public string ItemName { get; set; }
        public int CategeorySortOrder { get; set; }
        public int SubCatSortOrder { get; set; }
        public int ClassSortOrder { get; set; }
        public int NodeSortOrder { get; set; }
        public int ItemSortOrder { get; set; }
        public string FullyResolvedDisplayPath { get; set; }
    }
}
