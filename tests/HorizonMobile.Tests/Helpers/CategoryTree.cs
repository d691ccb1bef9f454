/*
 * Builds the JSON model objects for tests: the category tree (category, classification,
 * subcategory, node, then drop-down items and custom notes), recorded inspection rows, and the
 * sync package that holds them. Every params array is copied with ToList, so each call makes new
 * lists, and leaving out the children gives empty lists rather than null. Node and Data take a
 * mixed object array and split it by type with OfType. Their arguments may therefore come in any
 * order, and an object of any other type is dropped without an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonMobile.Tests.Helpers
{
    /// <summary>
    /// Short builders of category trees and inspection data for tests. Names double as short
    /// names; a node takes its drop-down items and custom notes in any order.
    /// </summary>
    public static class CategoryTree
    {
        public static JSONCategory Cat(int id, string name, int sort, params JSONClassification[] classifications)
        {
            // ShortName gets the same text as Name, so a test cannot tell from the output which of
            // the two a rule read.
            return new JSONCategory { PK_CategoryID = id, Name = name, ShortName = name, SortOrder = sort, Classifications = classifications.ToList() };
        }

        public static JSONClassification Cls(int id, string name, int sort, params JSONSubCategory[] subCategories)
        {
            // Classifications use NameShort rather than ShortName, and it gets the same text as
            // Name.
            return new JSONClassification { PK_ClassificationID = id, Name = name, NameShort = name, SortOrder = sort, SubCategories = subCategories.ToList() };
        }

        public static JSONSubCategory Sub(int id, string name, int sort, params JSONNode[] nodes)
        {
            // Subcategories carry only DisplayName, which classification 3 paths use as a prefix.
            return new JSONSubCategory { PK_SubCategoryID = id, DisplayName = name, SortOrder = sort, Nodes = nodes.ToList() };
        }

        /// <summary>
        /// Node(311, "Leak", 0, true, Item(3110, "Drip"), Item(3111, "Stain")) gives two drop-down
        /// items and no custom notes, and a node given no extras gets two empty lists.
        /// </summary>
        public static JSONNode Node(int id, string text, int sort, bool required, params object[] itemsAndNotes)
        {
            return new JSONNode
            {
                PK_NodeID = id, DisplayText = text, SortOrder = sort, IsRequired = required,
                NodeDropDownItems = itemsAndNotes.OfType<JSONNodeDropDownItem>().ToList(),
                CustomNotes = itemsAndNotes.OfType<JSONCustomNote>().ToList()
            };
        }

        /// <summary>
        /// SortOrder defaults to 0, so items built without a sort order keep the order they were
        /// passed in.
        /// </summary>
        public static JSONNodeDropDownItem Item(int id, string text, int sort = 0)
        {
            return new JSONNodeDropDownItem { PK_NodeDropDownItemID = id, DisplayText = text, SortOrder = sort };
        }

        /// <summary>
        /// The note text also fills ShortName.
        /// </summary>
        public static JSONCustomNote Note(int id, string note, int sort = 0)
        {
            return new JSONCustomNote { PK_CustomNoteID = id, Note = note, ShortName = note, SortOrder = sort };
        }

        /// <summary>
        /// A recorded drop-down item with empty text fields, as the insert rule leaves it.
        /// </summary>
        public static JSONNodeWithData NodeData(int ddItemID, Guid? serverID = null, bool synced = false, bool pendingDelete = false)
        {
            // Each call draws a new client-side Guid, so two rows built alike are still distinct.
            // Photos starts empty rather than null; tests that need null set it themselves.
            return new JSONNodeWithData
            {
                ClientSideNodeWithDataID = Guid.NewGuid(), PK_NodeWithDataID = serverID, FK_NodeDropDownItemID = ddItemID,
                IsSynced = synced, PendingDelete = pendingDelete, Photos = new List<JSONPhoto>(),
                Notes = string.Empty, Location = string.Empty, Task = string.Empty, Timeframe = string.Empty,
                Cost = string.Empty, ModelNumber = string.Empty, SerialNumber = string.Empty
            };
        }

        /// <summary>
        /// A recorded custom note (customNoteID 0: user-written) on a node, with empty text fields.
        /// </summary>
        public static JSONCustomNoteWithData NoteData(int customNoteID, int categoryID, int classificationID, int nodeID, Guid? serverID = null, bool synced = false, bool pendingDelete = false)
        {
            // Argument order is note, category, classification, node, so NoteData(0, 1, 3, 311) is
            // a user-written note on node 311 under category 1, classification 3.
            return new JSONCustomNoteWithData
            {
                ClientSideCustomNotesWithDataID = Guid.NewGuid(), PK_CustomNotesWithDataID = serverID, FK_CustomNoteID = customNoteID,
                FK_CategoryID = categoryID, FK_ClassificationID = classificationID, FK_NodeID = nodeID,
                IsSynced = synced, PendingDelete = pendingDelete, Photos = new List<JSONPhoto>(),
                FreeFormNote = string.Empty, Location = string.Empty, Task = string.Empty, Timeframe = string.Empty,
                Cost = string.Empty, ModelNumber = string.Empty, SerialNumber = string.Empty
            };
        }

        /// <summary>
        /// Rows are split into item rows and note rows by type, and anything else passed is
        /// ignored.
        /// </summary>
        public static JSONInspectionData Data(int inspectionID, params object[] rows)
        {
            return new JSONInspectionData
            {
                InspectionID = inspectionID,
                NodesWithData = rows.OfType<JSONNodeWithData>().ToList(),
                CustomNotesWithData = rows.OfType<JSONCustomNoteWithData>().ToList()
            };
        }

        /// <summary>
        /// Wraps the inspections in a sync package, the form the app's data cache takes.
        /// </summary>
        public static JSONSyncPackage Package(params JSONInspectionData[] inspections)
        {
            return new JSONSyncPackage { InspectionData = inspections.ToList() };
        }
    }
}
