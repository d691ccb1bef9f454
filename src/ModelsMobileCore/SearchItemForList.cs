/*
 * Holds one entry of a searchable list: its display text, its position, several numeric ids,
 * ownership and selection flags, and a keyword string.
 */
using System;

namespace ModelsMobileCore
{
    public class SearchItemForList
    {
        public string DisplayText { get; set; }
        public int Index { get; set; }

        public int NodeID { get; set; }
        public int NodeDropDownItemID { get; set; }
        public int CategoryID { get; set; }
        public int ClassificationID { get; set; }
        public bool IsMyItem { get; set; }
        public bool IsSelected { get; set; }

        public string Keywords { get; set; }

        public SearchItemForList()
        {

        }
    }
}
