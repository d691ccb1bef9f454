/*
 * Extension methods that query a category tree (categories holding classifications, which hold
 * subcategories, which hold nodes, each node carrying drop-down items and custom notes) and answer
 * questions about it by flattening it with LINQ. Most lookups match on category, classification,
 * node, drop-down item or custom note IDs and return the first match, null or an empty result. The
 * counting methods take inspection data alongside the tree and match its entries to nodes through
 * drop-down item IDs and custom-note node IDs, skipping entries marked PendingDelete.
 * GetAllDDItemsByCategory builds the category-to-drop-down-ID dictionary that
 * CategoryContainsDataItems expects as its cache, so the cache must come from the same category
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelsMobileCore
{
    public static class CategoryListExtensionMethods
    {

        /// <summary>
        /// Returns every category whose ID matches, so the result is empty when none match and can
        /// hold more than one entry if IDs repeat.
        /// </summary>
        public static List<JSONCategory> GetCategory(this List<JSONCategory> list, int categoryID)
        {
            return ((from c in list where c.PK_CategoryID == categoryID select c).ToList());
        }

        /// <summary>
        /// Non-company categories come first, then company categories, each group sorted by
        /// SortOrder on its own.
        /// </summary>
        public static List<JSONCategory> GetAllCategories(this List<JSONCategory> list)
        {

            List<JSONCategory> orderedList = (from c in list where c.IsCompanyCategory == false orderby c.SortOrder select c).ToList();

            orderedList.AddRange((from c in list where c.IsCompanyCategory == true orderby c.SortOrder select c).ToList());

            return orderedList;
        }

        /// <summary>
        /// Flattens the subcategories of the matching category and classification, sorts them by
        /// SortOrder across all of them, then emits each subcategory's nodes in node sort order as
        /// new JSONNode objects carrying only the copied fields.
        /// </summary>
        public static List<JSONNode> GetAllNameReconciledNodesForList(this List<JSONCategory> list, int categoryID, int classificationID)
        {
            List<JSONSubCategory> listSubCats = ((from r in list where r.PK_CategoryID == categoryID select r.Classifications).SelectMany(s => s).Where(s => s.PK_ClassificationID == classificationID).Select(x => x.SubCategories).SelectMany(y => y).OrderBy(y => y.SortOrder)).ToList();

            List<JSONNode> nodeList = new List<JSONNode>();

            for (int i = 0; i < listSubCats.Count; i++)
            {
                string subCatDisplayName = listSubCats[i].DisplayName;

                //Default nodes should always be first
                //--------------------------------------------
                JSONNode generalNode = listSubCats[i].Nodes.Where(n => n.DisplayText == "General").FirstOrDefault();
                if (generalNode != null)
                {
                    // Minus one sorts this node before any sibling whose SortOrder is zero or
                    // more.
                    generalNode.SortOrder = -1;
                }

                List<JSONNode> sortedNodes = ((from n in listSubCats[i].Nodes orderby n.SortOrder select n).ToList());

                for (int x = 0; x < sortedNodes.Count; x++)
                {
                    string nodeNameToAdd = sortedNodes[x].DisplayText;

                    // For classification ID 3 the subcategory name is prefixed, so subcategory
                    // "Roof" and node "Leaks" give "Roof | Leaks".
                    if (classificationID == 3)
                    {
                        nodeNameToAdd = string.Format("{0} | {1}", subCatDisplayName, nodeNameToAdd);
                    }
                    JSONNode node = new JSONNode();
                    node.DisplayText = nodeNameToAdd;
                    node.SortOrder = sortedNodes[x].SortOrder;
                    node.IsRequired = sortedNodes[x].IsRequired;
                    node.PK_NodeID = sortedNodes[x].PK_NodeID;
                    node.NodeDropDownItems = sortedNodes[x].NodeDropDownItems;
                    node.CustomNotes = sortedNodes[x].CustomNotes;

                    nodeList.Add(node);
                }
            }

            return nodeList;
        }


        public static JSONNode GetNode(this List<JSONCategory> list, int nodeID, int categoryID, int classificationID)
        {
            // Searches only under the given category and classification, so a node ID that exists
            // elsewhere in the tree is not found here.
            List<JSONNode> nodeList = ((from a in list where a.PK_CategoryID == categoryID select a.Classifications).SelectMany(r => r).Where(b => b.PK_ClassificationID == classificationID).Select(x => x.SubCategories).SelectMany(y => y).Select(zz => zz.Nodes).SelectMany(k => k).Where(zz => zz.PK_NodeID == nodeID)).ToList();

            if (nodeList.Count > 0)
            {
                return nodeList[0];
            }

            // Null when no node under that category and classification has the ID.
            return null;
        }

        public static List<JSONClassification> GetClassifications(this List<JSONCategory> list)
        {
            // Reads only the first category's classifications, so the list must not be empty, and
            // the classifications of every other category are ignored.
            return (from c in list[0].Classifications orderby c.SortOrder select c).ToList();
        }

        public static int GetReconciledIndexForCategoryID(this List<JSONCategory> list, int categoryID)
        {
            // Pairs each category with its zero-based position in the list; First throws
            // InvalidOperationException when no category has the ID.
            return ((from item in list.Select((item, index) => new { item, index })
                     where item.item.PK_CategoryID == categoryID
                     select item.index).First());
        }

        public static JSONCustomNote GetCustomNoteForID(this List<JSONCategory> list, int customNoteID)
        {
            // Searches every category, classification, subcategory and node, returning the first
            // note found in that traversal order.
            List<JSONCustomNote> custom = ((from category in list
                                            from classification in category.Classifications
                                            from subCatClassification in classification.SubCategories
                                            from node in subCatClassification.Nodes
                                            from cnotes in node.CustomNotes
                                            where cnotes.PK_CustomNoteID == customNoteID
                                            select cnotes).ToList());

            if(custom.Count > 0)
            {
                return custom[0];
            }

            return null;
        }


        public static JSONNodeDropDownItem GetNodeDropDownItemForID(this List<JSONCategory> list, int nodeDropDownItemID)
        {
            // Same whole-tree search as for custom notes, but over each node's drop-down items.
            List<JSONNodeDropDownItem> items = ((from category in list
                                                 from classification in category.Classifications
                                                 from subCatClassification in classification.SubCategories
                                                 from node in subCatClassification.Nodes
                                                 from item in node.NodeDropDownItems
                                                 where item.PK_NodeDropDownItemID == nodeDropDownItemID
                                                 select item).ToList());

            if (items.Count > 0)
            {
                return items[0];
            }

            return null;
        }


        public static string GetFullNamePathForNodeID(this List<JSONCategory> list, int categoryID, int classID, int nodeID)
        {
            string namePath = string.Empty;

            // For classification ID 3 the path ends in "subcategory | node", as in "Cat\Class\Roof
            // | Leaks"; otherwise it ends in the node alone, as in "Cat\Class\Leaks".
            if (classID == 3)
            {
                namePath = ((from cat in list
                             where cat.PK_CategoryID == categoryID
                             from classification in cat.Classifications
                             where classification.PK_ClassificationID == classID
                             from subCat in classification.SubCategories
                             from node in subCat.Nodes
                             where node.PK_NodeID == nodeID
                             select cat.ShortName + "\\" + classification.NameShort + "\\"+ subCat.DisplayName + " | " + node.DisplayText).FirstOrDefault());
            }
            else
            {
                namePath = ((from cat in list
                             where cat.PK_CategoryID == categoryID
                             from classification in cat.Classifications
                             where classification.PK_ClassificationID == classID
                             from subCat in classification.SubCategories
                             from node in subCat.Nodes
                             where node.PK_NodeID == nodeID
                            select cat.ShortName + "\\" + classification.NameShort + "\\" + node.DisplayText).FirstOrDefault());
            }

            // Both branches assign from FirstOrDefault, so the result is null, not the initial
            // empty string, when nothing matches.
            return namePath;
        }

        public static string GetFullNamePathForCatAndClassID(this List<JSONCategory> list, int categoryID, int classID)
        {
            // Joins the category short name and classification short name with a backslash, giving
            // null when the pair is not found.
            return ((from cat in list
                         from classification in cat.Classifications
                         where cat.PK_CategoryID == categoryID && classification.PK_ClassificationID == classID
                             select cat.ShortName + "\\" + classification.NameShort).FirstOrDefault());
        }

        public static string GetMaxCharsFromString(this string item, int maxChars)
        {
            // With "Hello world" and 6, Substring gives "Hello ", Trim drops the space and the
            // result is "Hello..."; the result can be up to maxChars plus three characters long,
            // and a negative maxChars makes Substring throw.
            if (item.Length > maxChars)
            {
                return item.Substring(0, maxChars).Trim() + "...";
            }
            return item;
        }

        /// <summary>
        /// A required node counts as undone when no live NodesWithData entry points at any of its
        /// drop-down items and no live custom note names its node ID; the custom-note match checks
        /// node ID only, not category or classification.
        /// </summary>
        public static int CountRequiredItemsUndone(this JSONCategory category, ModelsMobileCoreProtobuf.JSONInspectionData inspectionData)
        {
            int count = 0;

            List<JSONNode> requiredNodes = ((from classification in category.Classifications
                                             from subCat in classification.SubCategories
                                             from node in subCat.Nodes
                                             where node.IsRequired == true
                                             select node).ToList());

            foreach (JSONNode node in requiredNodes)
            {
                int countDDItems = 0;
                int countCustom = 0;

                if (node.NodeDropDownItems != null)
                {
                    // Intersect yields distinct IDs, so only whether any ID is shared matters
                    // here, not how many entries carry it.
                    IEnumerable<int> nodeDDIDs = ((from x in node.NodeDropDownItems 
                                                  select x.PK_NodeDropDownItemID).ToList()).Intersect(from id in (inspectionData.NodesWithData.ToList()) where id.PendingDelete == false select id.FK_NodeDropDownItemID);
                    
                    countDDItems = nodeDDIDs == null ? 0 : nodeDDIDs.Count();
                }

                IEnumerable<ModelsMobileCoreProtobuf.JSONCustomNoteWithData> customNotes = from c in inspectionData.CustomNotesWithData where c.PendingDelete == false && c.FK_NodeID == node.PK_NodeID select c;
                countCustom = customNotes == null ? 0 : customNotes.Count();
                

                if (countDDItems == 0 && countCustom == 0)
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// Same rule as the overload above, restricted to required nodes in the one classification
        /// whose ID matches.
        /// </summary>
        public static int CountRequiredItemsUndone(this JSONCategory category, int classificationID,  ModelsMobileCoreProtobuf.JSONInspectionData inspectionData)
        {
            int count = 0;

            List<JSONNode> requiredNodes = ((from classification in category.Classifications where classification.PK_ClassificationID == classificationID 
                                             from subCat in classification.SubCategories
                                             from node in subCat.Nodes
                                             where node.IsRequired == true
                                             select node).ToList());

            foreach (JSONNode node in requiredNodes)
            {
                int countDDItems = 0;
                int countCustom = 0;

                if (node.NodeDropDownItems != null)
                {
                    IEnumerable<int> nodeDDIDs = ((from x in node.NodeDropDownItems
                                                   select x.PK_NodeDropDownItemID).ToList()).Intersect(from id in inspectionData.NodesWithData where id.PendingDelete == false select id.FK_NodeDropDownItemID);

                    countDDItems = nodeDDIDs == null ? 0 : nodeDDIDs.Count();
                }

                IEnumerable<ModelsMobileCoreProtobuf.JSONCustomNoteWithData> customNotes = from c in inspectionData.CustomNotesWithData where c.PendingDelete == false && c.FK_NodeID == node.PK_NodeID select c;
                countCustom = customNotes == null ? 0 : customNotes.Count();


                if (countDDItems == 0 && countCustom == 0)
                {
                    count++;
                }
            }

            return count;

        }

        /// <summary>
        /// Categories with no drop-down items get no key, and categories sharing an ID are merged
        /// into one list by GroupBy.
        /// </summary>
        public static Dictionary<int, List<int>> GetAllDDItemsByCategory(this List<JSONCategory> categories)
        {
            return ((from category in categories
                     from classification in category.Classifications
                     from subCat in classification.SubCategories
                     from node in subCat.Nodes
                     from dditems in node.NodeDropDownItems
                     select new { PK_CategoryID = category.PK_CategoryID, PK_NodeDropDownItemID = dditems.PK_NodeDropDownItemID })
                    .GroupBy(items => items.PK_CategoryID)
                    .ToDictionary(group => group.Key, group => group.Select(f => f.PK_NodeDropDownItemID).ToList()));
        }

        /// <summary>
        /// Returns true on the first kind of data found; a category missing from the cache can only
        /// be found to hold data through its notes.
        /// </summary>
        public static bool CategoryContainsDataItems(this JSONCategory category, Dictionary<int, List<int>> ddItemsInCategoryCache, ModelsMobileCoreProtobuf.JSONInspectionData inspectionData)
        {
            //Check for Notes first
            if (inspectionData.CustomNotesWithData != null)
            {
                IEnumerable<ModelsMobileCoreProtobuf.JSONCustomNoteWithData> customNotesForCategory = from c in inspectionData.CustomNotesWithData where c.FK_CategoryID == category.PK_CategoryID && c.PendingDelete == false select c;
                if ((customNotesForCategory == null ? 0 : customNotesForCategory.Count()) > 0)
                {
                    return true;
                }
            }

            //Next, check for slots in cache set aside for a category (to save CPU)
            if (ddItemsInCategoryCache.ContainsKey(category.PK_CategoryID) && inspectionData.NodesWithData != null && (inspectionData.NodesWithData.Where(i => ddItemsInCategoryCache[category.PK_CategoryID].Contains(i.FK_NodeDropDownItemID)).Any()))
            {
                return true;
            }

            return false;
        }

        public static int CountTotalItems(this JSONCategory category, ModelsMobileCoreProtobuf.JSONInspectionData inspectionData)
        {
            return 0;
        }

        /// <summary>
        /// Adds the live NodesWithData entries for each of the node's drop-down items to the live
        /// custom notes matching the category, classification and node; for items 10 and 11 with
        /// entries on 10, 10 and a pending-delete 11, plus one matching note, the result is 3.
        /// </summary>
        public static int CountTotalItems(this JSONNode node, ModelsMobileCoreProtobuf.JSONInspectionData inspectionData, int categoryID, int classificationID)
        {
            int count = 0;

            try
            {
                if (node.NodeDropDownItems != null)
                {
                    // The loop runs backward, which does not change the sum; a drop-down item
                    // listed twice on the node has its entries counted twice.
                    for (int i = node.NodeDropDownItems.Count - 1; i >= 0; i--)
                    {
                        JSONNodeDropDownItem nodeDDItem = node.NodeDropDownItems[i];

                        if (nodeDDItem != null)
                        {
                            // Entries with PendingDelete set are left out of the count.
                            count = count + (from d in inspectionData.NodesWithData where d.FK_NodeDropDownItemID == nodeDDItem.PK_NodeDropDownItemID && d.PendingDelete == false select d).Count();
                        }
                    }
                }

                count += (from c in inspectionData.CustomNotesWithData where c.PendingDelete == false && c.FK_CategoryID == categoryID && c.FK_ClassificationID == classificationID && c.FK_NodeID == node.PK_NodeID select c).Count();

            } catch (Exception e)
            {

            }
            

            return count;
        }


        /// <summary>
        /// Same matching as CountTotalItems, but sums the Photos count of each match and skips
        /// matches whose Photos is null; two entries with 2 and 3 photos and a note with 1 give 6.
        /// </summary>
        public static int CountTotalPhotos(this JSONNode node, ModelsMobileCoreProtobuf.JSONInspectionData inspectionData, int categoryID, int classificationID)
        {
            int photoCount = 0;

            try
            {
                if (node.NodeDropDownItems != null)
                {
                    for (int i = node.NodeDropDownItems.Count - 1; i >= 0; i--)
                    {
                        JSONNodeDropDownItem nodeDDItem = node.NodeDropDownItems[i];
                        if (nodeDDItem != null)
                        {
                            photoCount += (from d in inspectionData.NodesWithData where d.FK_NodeDropDownItemID == nodeDDItem.PK_NodeDropDownItemID && d.PendingDelete == false && d.Photos != null select d).Sum(d => d.Photos.Count);
                        }
                    }
                }


                photoCount += (from c in inspectionData.CustomNotesWithData where c.PendingDelete == false && c.FK_CategoryID == categoryID && c.FK_ClassificationID == classificationID && c.FK_NodeID == node.PK_NodeID && c.Photos != null select c).Sum(c => c.Photos.Count);

            }
            catch (Exception e)
            {

            }
            return photoCount;
        }

        /// <summary>
        /// The entries of one task, time, location or cost list, in their sort order.
        /// </summary>
        public static List<JSONTaskTimeLocCostListItem> GetAllListItemsForType(this List<JSONTaskTimeLocCostListItem> list, JSONTaskTimeLocCostListTypeID listTypeID)
        {
            // OrderBy is stable, so entries with the same SortOrder keep their input order.
            return list.Where(i => i.ListTypeID == listTypeID).OrderBy(i => i.SortOrder).ToList();
        }

    }
}
