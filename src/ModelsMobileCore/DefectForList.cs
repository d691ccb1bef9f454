/*
 * Plain data item pairing defect text with a drop-down item ID, sort order and display text.
 */
namespace ModelsMobileCore
{
    public class DefectForList
    {
        public string Defect { get; set; }

        public int NodeDropDownItemID { get; set; }

        public int SortOrder { get; set; }

        public string NodeDDItemDisplayText { get; set; }
    }
}
