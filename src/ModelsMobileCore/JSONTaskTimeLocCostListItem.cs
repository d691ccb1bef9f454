using System;

namespace ModelsMobileCore
{
    /// <summary>
    /// One entry of a task, time, location or cost list; the list it belongs to is its type ID.
    /// </summary>
    [Serializable]
    public class JSONTaskTimeLocCostListItem
    {
        public JSONTaskTimeLocCostListTypeID ListTypeID { get; set; }
        public string DisplayText { get; set; }
        public int SortOrder { get; set; }
    }
}
