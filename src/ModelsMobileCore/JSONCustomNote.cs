/*
 * Plain data shape for a custom note: ID, text, short name, URL and sort order.
 */
using ModelsMobileCore;

namespace ModelsMobileCore
{
    public class JSONCustomNote
    {
        public int PK_CustomNoteID { get; set; }
        public string Note { get; set; }
        public string ShortName { get; set; }
        public string URL { get; set; }
        public int SortOrder { get; set; }
    }
}
