/*
 * Works out which required nodes of the current inspection still have no data, and which items can
 * fill them. Each query walks the app's category, classification, subcategory and node tree and
 * keeps nodes flagged IsRequired. GetAllFixedAndSortedMissingRequiredNodes caches the missing
 * nodes' IDs in app.RWContext so the list stays fixed across calls, then sorts it.
 * GetFilteredRequiredNodeItems turns such a list into drop-down and custom-note entries linked to
 * any existing data row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public class SpeedWriteLogic : ISpeedWriteLogic
    {
        /// <summary>
        /// Pools the drop-down item and custom note IDs of all passed nodes, then emits drop-down
        /// entries first and custom-note entries after, each in tree order rather than by sort
        /// order.
        /// </summary>
        public List<MobileQuickViewItem> GetFilteredRequiredNodeItems(iHorizonMobileApp app, List<MobileRequiredNode> reqNodes)
        {
            JSONInspectionData inspectionData = app.DataCache.InspectionData[app.DataCache.InspectionData.GetIndexForInspectionID(app.RWContext.Inspection.InspectionID)];

            List<int> reqNodeDropDownItemIDs = new List<int>();
            List<int> reqCustomNoteIDs = new List<int>();
            foreach (var node in reqNodes)
            {
                // Each node's ID lists must be non-null, since AddRange throws on null; nodes
                // built by this class always have both lists.
                reqNodeDropDownItemIDs.AddRange(node.NodeDropDownItemIDs);
                reqCustomNoteIDs.AddRange(node.CustomNoteIDs);
            }

            // An item qualifies only if its node is required and its ID was pooled above.
            // PopulatedID takes the first NodesWithData row for that item; when none exists,
            // FirstOrDefault gives null, which becomes Guid.Empty.
            var noteItems = app.Categories.SelectMany(category => category.Classifications, (category, classification) => new { category, classification })
                    .SelectMany(a => a.classification.SubCategories, (a, subCat) => new { a, subCat })
                    .SelectMany(a => a.subCat.Nodes, (a, node) => new { a, node })
                    .SelectMany(a => a.node.NodeDropDownItems, (a, nodeDDItems) => new { a, nodeDDItems })
                    .Where(a => a.a.node.IsRequired && reqNodeDropDownItemIDs.Contains(a.nodeDDItems.PK_NodeDropDownItemID))
                    .Select(a => new MobileQuickViewItem
                    {
                        SourceID = a.nodeDDItems.PK_NodeDropDownItemID,
                        DisplayText = a.nodeDDItems.DisplayText,
                        IsMyItem = false,
                        NodeID = a.a.node.PK_NodeID,
                        PopulatedID = inspectionData.NodesWithData
                            .Where(i => i.FK_NodeDropDownItemID == a.nodeDDItems.PK_NodeDropDownItemID)
                            .Select(d => d.PK_NodeWithDataID).FirstOrDefault() ?? Guid.Empty
                    }).ToList();

            // Same walk over custom notes, shown by ShortName; it stays deferred and is evaluated
            // only by the ToList on the return line.
            var myNoteItems = app.Categories.SelectMany(category => category.Classifications, (category, classification) => new { category, classification })
                .SelectMany(a => a.classification.SubCategories, (a, subCat) => new { a, subCat })
                .SelectMany(a => a.subCat.Nodes, (a, node) => new { a, node })
                .SelectMany(a => a.node.CustomNotes, (a, customNote) => new { a, customNote })
                .Where(a => a.a.node.IsRequired && reqCustomNoteIDs.Contains(a.customNote.PK_CustomNoteID))
                .Select(a => new MobileQuickViewItem
                {
                    SourceID = a.customNote.PK_CustomNoteID,
                    DisplayText = a.customNote.ShortName,
                    IsMyItem = true,
                    NodeID = a.a.node.PK_NodeID,
                    PopulatedID = inspectionData.CustomNotesWithData
                        .Where(c => c.FK_CustomNoteID == a.customNote.PK_CustomNoteID)
                        .Select(d => d.PK_CustomNotesWithDataID).FirstOrDefault() ?? Guid.Empty
                });

            return noteItems.Concat(myNoteItems).ToList();
        }

        /// <summary>
        /// Fixes the set of nodes on first use: while RWContext holds no IDs, the missing nodes are
        /// computed and their IDs stored. Later calls rebuild nodes from those stored IDs, so a
        /// node stays listed after data is entered for it.
        /// </summary>
        public List<MobileRequiredNode> GetAllFixedAndSortedMissingRequiredNodes(iHorizonMobileApp app, int inspectionID)
        {
            var nodeIDInclusions = new List<int>();
            if (app.RWContext.SpeedWriteNodeIDInclusions != null)
            {
                nodeIDInclusions = app.RWContext.SpeedWriteNodeIDInclusions;
            }

            List<MobileRequiredNode> reqNodes;

            // A null or empty stored list both take this branch, so when nothing is missing an
            // empty list is stored and the next call computes again.
            if (nodeIDInclusions.Count == 0)
            {
                reqNodes = GetAllMissingNodesForInspection(app, inspectionID);
                nodeIDInclusions = reqNodes.Select(r => r.NodeID).ToList();
                app.RWContext.SpeedWriteNodeIDInclusions = nodeIDInclusions;
            }
            else
            {
                // Rebuilds records for the stored IDs only and still requires IsRequired, so a
                // stored ID whose node is no longer required or no longer in the tree drops out.
                reqNodes = app.Categories.SelectMany(category => category.Classifications, (category, classification) => new { category, classification })
                    .SelectMany(a => a.classification.SubCategories, (a, subCat) => new { a, subCat })
                    .SelectMany(a => a.subCat.Nodes, (a, node) => new { a, node })
                    .Where(a => a.node.IsRequired && nodeIDInclusions.Contains(a.node.PK_NodeID))
                    .Select(a => new MobileRequiredNode
                    {
                        NodeID = a.node.PK_NodeID,
                        NodesSortOrder = a.node.SortOrder,
                        NodeName = a.node.DisplayText,
                        CategoryID = a.a.a.category.PK_CategoryID,
                        CategoryName = a.a.a.category.Name,
                        CategorySortOrder = a.a.a.category.SortOrder,
                        ClassificationID = a.a.a.classification.PK_ClassificationID,
                        ClassificationName = a.a.a.classification.NameShort,
                        ClassificationSortOrder = a.a.a.classification.SortOrder,
                        SubcategoryName = a.a.subCat.DisplayName,
                        SubCategoriesSortOrder = a.a.subCat.SortOrder,
                        NodeDropDownItemIDs = a.node.NodeDropDownItems.Select(n => n.PK_NodeDropDownItemID).ToList(),
                        CustomNoteIDs = a.node.CustomNotes.Select(c => c.PK_CustomNoteID).ToList(),
                        SubCategoryID = a.a.subCat.PK_SubCategoryID
                    }).ToList();
            }

            // Sorts by category, then classification, subcategory and node sort order; for
            // example, a node with category order 1 and node order 9 comes before one with
            // category order 2 and node order 1. OrderBy is stable, so full ties keep tree order.
            return reqNodes.OrderBy(r => r.CategorySortOrder).ThenBy(x => x.ClassificationSortOrder)
                .ThenBy(y => y.SubCategoriesSortOrder).ThenBy(z => z.NodesSortOrder).ToList();


        }

        /// <summary>
        /// Returns every required node with no live data. A node counts as filled when a
        /// non-pending-delete NodesWithData row points at one of its drop-down items, or a
        /// non-pending-delete CustomNotesWithData row points at the node itself.
        /// </summary>
        public List<MobileRequiredNode> GetAllMissingNodesForInspection(iHorizonMobileApp app, int inspectionID)
        {
            // The inspection comes from app.RWContext rather than from the inspectionID argument.
            var inspectionData = app.DataCache.InspectionData[app.DataCache.InspectionData
                .GetIndexForInspectionID(app.RWContext.Inspection.InspectionID)];

            // Deferred query pairing each record with its source node; it is enumerated twice
            // below, building fresh records each time.
            var allReqNodes = app.Categories.SelectMany(category => category.Classifications, (category, classification) => new
            {
                category,
                classification
            })
                .SelectMany(a => a.classification.SubCategories, (a, subCat) => new { a, subCat })
                .SelectMany(a => a.subCat.Nodes, (a, node) => new { a, node })
                .Where(a => a.node.IsRequired)
                .Select(a => new
                {
                    ReqNode = new MobileRequiredNode
                    {
                        NodeID = a.node.PK_NodeID,
                        NodesSortOrder = a.node.SortOrder,
                        NodeName = a.node.DisplayText,
                        CategoryID = a.a.a.category.PK_CategoryID,
                        CategoryName = a.a.a.category.Name,
                        CategorySortOrder = a.a.a.category.SortOrder,
                        ClassificationID = a.a.a.classification.PK_ClassificationID,
                        ClassificationName = a.a.a.classification.NameShort,
                        ClassificationSortOrder = a.a.a.classification.SortOrder,
                        SubcategoryName = a.a.subCat.DisplayName,
                        SubCategoriesSortOrder = a.a.subCat.SortOrder,
                        NodeDropDownItemIDs = a.node.NodeDropDownItems.Select(n => n.PK_NodeDropDownItemID).ToList(),
                        CustomNoteIDs = a.node.CustomNotes.Select(c => c.PK_CustomNoteID).ToList(),
                        SubCategoryID = a.a.subCat.PK_SubCategoryID
                    },
                    OriginalNode = a.node
                });
            var nodeIDsWithData = new List<int>();

            foreach (var node in allReqNodes)
            {
                var originalNode = node.OriginalNode;
                if (originalNode.NodeDropDownItems != null)
                {
                    // Example: a node with items 70 and 71 counts as filled if a live row has
                    // FK_NodeDropDownItemID 71, but not if that row is marked PendingDelete.
                    if (originalNode.NodeDropDownItems.Select(x => x.PK_NodeDropDownItemID).ToList().Intersect(
                        inspectionData.NodesWithData.Where(id => !id.PendingDelete).Select(id => id.FK_NodeDropDownItemID)).Any()
                    && !nodeIDsWithData.Contains(originalNode.PK_NodeID))
                        nodeIDsWithData.Add(originalNode.PK_NodeID);
                }

                // Custom-note data is matched by node ID, not by note ID, so any live custom-note
                // row on the node counts.
                if (inspectionData.CustomNotesWithData.Any(c => c.PendingDelete == false && c.FK_NodeID == originalNode.PK_NodeID)
                    && !nodeIDsWithData.Contains(originalNode.PK_NodeID))
                    nodeIDsWithData.Add(originalNode.PK_NodeID);
            }

            var missingReqNodes = allReqNodes.Where(n => !nodeIDsWithData.Contains(n.OriginalNode.PK_NodeID));

            return missingReqNodes.Select(n => n.ReqNode).ToList();
        }
    }
}
