/*
 * One subcategory as serialized in the category data: its integer key, display name, sort position
 * and list of JSONNode.
 */
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    [Serializable]
    public class JSONSubCategory
    {
        public int PK_SubCategoryID { get; set; }
        public string DisplayName { get; set; }
        public int SortOrder { get; set; }
        public List<JSONNode> Nodes { get; set; }
    }
}
