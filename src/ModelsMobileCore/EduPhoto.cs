/*
 * Data record for a photo tied to a node drop-down item, holding its creation date, the
 * inspection, inspector and company it came from, several note fields, a typical-for-component
 * flag, a sort order and attribution text.
 */
using System;

namespace ModelsMobileCore
{
    public class EduPhoto
    {
        public int PK_EduPhotoID { get; set; }
        public int FK_NodeDropDownItemID { get; set; }
        public DateTime DateCreated { get; set; }

        public int OriginalInspectionID { get; set; }
        /// <summary>
        /// This GUID may be null, while the int IDs default to zero when unset.
        /// </summary>
        public Guid? OriginalInspectorID { get; set; }
        public int OriginalCompanyID { get; set; }

        public string Notes { get; set; }
        public string Location { get; set; }
        public string Task { get; set; }
        public string Timeframe { get; set; }
        public string Cost { get; set; }
        public Guid? OriginalInspectionImageID { get; set; }
        public bool IsTypicalForComponent { get; set; }
        public int  SortOrder { get; set; }
        public string PhotoAttribution { get; set; }
    }

}
