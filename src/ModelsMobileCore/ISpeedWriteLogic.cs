/*
 * Declares the contract for finding required nodes that lack inspection data and listing the
 * pickable items under them, plus the two records those calls exchange.
 */
using System;
using System.Collections.Generic;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface ISpeedWriteLogic
    {
        List<MobileQuickViewItem> GetFilteredRequiredNodeItems(iHorizonMobileApp app, List<MobileRequiredNode> reqNodes);

        List<MobileRequiredNode> GetAllFixedAndSortedMissingRequiredNodes(iHorizonMobileApp app, int inspectionID);

        List<MobileRequiredNode> GetAllMissingNodesForInspection(iHorizonMobileApp app, int inspectionID);
    }

    /// <summary>
    /// A required node flattened with its category, classification and subcategory names, IDs and
    /// sort orders, and the IDs of its drop-down items and custom notes.
    /// </summary>
    public class MobileRequiredNode
    {
        public int CategoryID { get; set; }

        public int NodeID { get; set; }

        public string CategoryName { get; set; }

        public int CategorySortOrder { get; set; }

        public int ClassificationID { get; set; }

        public string ClassificationName { get; set; }

        public int ClassificationSortOrder { get; set; }

        public string SubcategoryName { get; set; }

        public int SubCategoriesSortOrder { get; set; }

        public string NodeName { get; set; }

        public int NodesSortOrder { get; set; }

        public int NextNodeID { get; set; }

        public int PrevNodeID { get; set; }

        public List<int> NodeDropDownItemIDs { get; set; }

        public List<int> CustomNoteIDs { get; set; }

        public int SubCategoryID { get; set; }
    }

    public class MobileQuickViewItem
    {
        public int SourceID { get; set; }

        public string DisplayText { get; set; }

        public int SortOrder { get; set; }

        public int NodeID { get; set; }

        /// <summary>
        /// When true, SourceID holds a custom note ID; when false, a drop-down item ID.
        /// </summary>
        public bool IsMyItem { get; set; }

        /// <summary>
        /// Guid.Empty when the inspection has no data row for the source item.
        /// </summary>
        public Guid PopulatedID { get; set; }
    }
}
