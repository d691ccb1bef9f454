/*
 * Mutable holder for the current position in an inspection: the inspection, its category,
 * classification, subcategory and node IDs, two optional client-side GUIDs and a list of node IDs.
 */
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public class CurrentRWContext
    {
        public InspectionForList Inspection { get; set; }
        public int CategoryID { get; set; }
        public int ClassificationID { get; set; }
        public int SubCategoryID { get; set; }
        public int NodeID { get; set; }
        /// <summary>
        /// Null means no client-side record is set.
        /// </summary>
        public Guid? ClientSideNodeWithDataID { get; set; }
        public Guid? ClientSideCustomNotesWithDataID { get; set; }
        public List<int> SpeedWriteNodeIDInclusions { get; set; }
    }


}
