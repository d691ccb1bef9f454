/*
 * Data shapes for a category package: categories nest classifications, which nest subcategories,
 * and the package also carries a list of JSONTaskTimeLocCostListItem entries.
 */
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    /// <summary>
    /// The attribute marks the type for runtime serializers that require it; JSON serializers do
    /// not need it.
    /// </summary>
    [Serializable]
    public class JSONCategoryPackage
    {
        public List<JSONCategory> Categories { get; set; }
        public List<JSONTaskTimeLocCostListItem> TaskTimeLocCostListItems { get; set; }
    }

    [Serializable]
    public class JSONCategory
    {
        public int PK_CategoryID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public int SortOrder { get; set; }
        public List<JSONClassification> Classifications { get; set; }
        /// <summary>
        /// Flags a category that belongs to a company, alongside the shared list.
        /// </summary>
        public bool IsCompanyCategory { get; set; }
    }

    public class JSONClassification
    {
        public int PK_ClassificationID { get; set; }
        public string Name { get; set; }
        public string NameShort { get; set; }
        public int SortOrder { get; set; }
        public List<JSONSubCategory> SubCategories { get; set; }
    }
}
