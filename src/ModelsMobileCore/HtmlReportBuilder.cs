/*
 * Builds a standalone HTML page that summarizes one inspection's node entries and custom notes.
 * Each entry is resolved to a backslash-separated path through the app's category tree (category,
 * classification, optional subcategory, node, item). Entries whose path contains the private notes
 * path are skipped. Each remaining entry is rendered as its path, with the last segment in bold,
 * followed by indented lines for notes, pricing and model/serial. The resolved structures carry
 * sort orders, so the entries are sorted through the category tree and a line break is placed
 * between categories. The resolvers read inspection data from app.DataCache and return null when
 * an exception occurs, which the path builders turn into a placeholder message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Net;
using ModelsMobileCoreProtobuf;
using System.Text.RegularExpressions;

namespace ModelsMobileCore
{

    /// <summary>
    /// Holds no instance state; every method reads what it needs from the iHorizonMobileApp passed
    /// to it.
    /// </summary>
    public class HtmlReportBuilder : iHtmlReportBuilder
    {
        /// <summary>
        /// Matched case-insensitively as a substring of a resolved display path. Because of the
        /// trailing backslash, a path such as Roofing\Descriptions\Private Notes\X is excluded,
        /// while a path that ends at Private Notes with nothing after it is not.
        /// </summary>
        public const string PRIVATE_NOTES_PATH = @"Roofing\Descriptions\Private Notes\";

        /// <summary>
        /// Returns a complete HTML document. If anything throws, it returns a plain-text error
        /// message instead, so callers receive a string in both cases.
        /// </summary>
        public string GetReportDataAsHtml(iHorizonMobileApp app, bool isBackupMode, InspectionForList inspectionDetails, JSONInspectionData inspection)
        {

            try
            {
                // Collects one structure per rendered entry. Here FullyResolvedDisplayPath is
                // reused to hold the entry's HTML fragment rather than its path, while the
                // sort-order fields drive the ordering further down.
                var allSelectedComponents = new List<ResolvedPathNameStructure>();
                var replistcontents = new StringBuilder();
                // The class names 'i' (indented detail line), 'h' (heading line) and 'w' (wrapper
                // per entry) match the CSS rules written into the document head at the end.
                string divwithindenttemplate = "<div class='i'>{0}</div>\n";
                string divwithbottommargintemplate = "<div class='h'>{0}</div>\n";
                string divwithbottommargintemplateReverse = "<div class='w'>{0}</div>\n";

                replistcontents.AppendFormat("<div><h2>Report {0}, {1}</h2></div>\n", HtmlText(inspectionDetails.ReportNumber), HtmlText(inspectionDetails.Address));

                foreach (var nodeData in inspection.NodesWithData)
                {
                    var nodeTags = new StringBuilder();
                    // Passing the inspection's own ID makes the resolver look up this inspection
                    // in DataCache; an ID of 0 would make it fall back to the inspection in
                    // app.RWContext.
                    var parentstructure = GetFullResolvedPathToParent(app, nodeData.ClientSideNodeWithDataID, inspection.InspectionID);
                    if (!parentstructure.FullyResolvedDisplayPath.ToLower().Contains(PRIVATE_NOTES_PATH.ToLower()))
                    {
                        // The heading shows the resolved path, HTML-encoded, with only its last
                        // segment bolded.
                        nodeTags.AppendFormat(divwithbottommargintemplate, GetLastItemBoldedPath(parentstructure.FullyResolvedDisplayPath.Trim()));
                        nodeTags.AppendFormat(divwithindenttemplate, HtmlText(nodeData.Notes.Trim()));

                        // The four pricing fields are joined with single spaces, so empty fields
                        // leave runs of spaces. Each Replace pass only shortens a run, hence the
                        // loop. For example, Location "Roof", empty Task and Timeframe, and Cost
                        // "$50" give "Roof   $50". One pass turns this into "Roof  $50", and a
                        // second pass gives "Roof $50".
                        string pricingstring = String.Format("{0} {1} {2} {3}", nodeData.Location.Trim(), nodeData.Task.Trim(), nodeData.Timeframe.Trim(), nodeData.Cost.Trim()).Trim();
                        while (pricingstring.Contains("  "))
                        {
                            pricingstring = pricingstring.Replace("  ", " ");
                        }

                        nodeTags.AppendFormat(divwithindenttemplate, HtmlText(pricingstring));
                        // When both model and serial number are blank, this yields an empty
                        // indented div, which the Regex.Replace below strips out.
                        nodeTags.AppendFormat(divwithindenttemplate, HtmlText(String.Format("{0} {1}", nodeData.ModelNumber.Trim(), nodeData.SerialNumber.Trim()).Trim()));

                        if (isBackupMode)
                        {
                            // Only written in backup mode. The value is a Guid string, so it is
                            // inserted without HTML encoding.
                            nodeTags.AppendFormat(divwithindenttemplate, String.Format("System ID: {0}", nodeData.ClientSideNodeWithDataID.ToString()));
                        }

                        // Removing empty indented divs keeps blank fields from leaving gaps
                        // between the lines of an entry.
                        parentstructure.FullyResolvedDisplayPath = Regex.Replace(nodeTags.ToString(), "<div class='i'></div>", String.Empty);
                        if (parentstructure.FullyResolvedDisplayPath.Trim().Length > 0)
                        {
                            // Each entry's fragment is wrapped in a 'w' div, which gives the
                            // bottom margin between entries.
                            parentstructure.FullyResolvedDisplayPath = string.Format(divwithbottommargintemplateReverse, parentstructure.FullyResolvedDisplayPath);
                            allSelectedComponents.Add(parentstructure);
                        }
                    }
                }

                foreach (var customNoteData in inspection.CustomNotesWithData)
                {
                    var customNoteTags = new StringBuilder();
                    // Same rendering as the node loop above, but the path comes from the
                    // custom-note resolver and the body text is FreeFormNote instead of Notes.
                    var parentstructure = GetFullResolvedPathToParentForCustomNote(app, customNoteData.ClientSideCustomNotesWithDataID, inspection.InspectionID);
                    if (parentstructure != null && !parentstructure.FullyResolvedDisplayPath.ToLower().Contains(PRIVATE_NOTES_PATH.ToLower()))
                    {
                        customNoteTags.AppendFormat(divwithbottommargintemplate, GetLastItemBoldedPath(parentstructure.FullyResolvedDisplayPath.Trim()));
                        customNoteTags.AppendFormat(divwithindenttemplate, HtmlText(customNoteData.FreeFormNote.Trim()));

                        string pricingstring = String.Format("{0} {1} {2} {3}", customNoteData.Location.Trim(), customNoteData.Task.Trim(), customNoteData.Timeframe.Trim(), customNoteData.Cost.Trim()).Trim();
                        while (pricingstring.Contains("  "))
                        {
                            pricingstring = pricingstring.Replace("  ", " ");
                        }

                        customNoteTags.AppendFormat(divwithindenttemplate, HtmlText(pricingstring.Trim()));
                        customNoteTags.AppendFormat(divwithindenttemplate, HtmlText(String.Format("{0} {1}", customNoteData.ModelNumber.Trim(), customNoteData.SerialNumber.Trim()).Trim()));

                        if (isBackupMode)
                        {
                            customNoteTags.AppendFormat(divwithindenttemplate, String.Format("System ID: {0}", customNoteData.ClientSideCustomNotesWithDataID.ToString()));
                        }

                        parentstructure.FullyResolvedDisplayPath = Regex.Replace(customNoteTags.ToString(), "<div class='i'></div>", String.Empty);
                        if (parentstructure.FullyResolvedDisplayPath.Trim().Length > 0)
                        {
                            parentstructure.FullyResolvedDisplayPath = string.Format(divwithbottommargintemplateReverse, parentstructure.FullyResolvedDisplayPath);
                            allSelectedComponents.Add(parentstructure);
                        }
                    }
                }

                // Starting empty means no break is written before the first category.
                var lastCategoryName = string.Empty;
                // OrderBy and ThenBy are stable, so entries with equal keys keep their insertion
                // order, with node entries ahead of custom notes. Node items carry ItemSortOrder +
                // 1000. A custom note with sort order 5 therefore comes before a dropdown item
                // with sort order 2 (which becomes 1002) under the same node. Unresolved entries
                // have all keys at 0, so they sort first.
                var sortedAllSelectedComponents = allSelectedComponents.OrderBy(i => i.CategeorySortOrder).ThenBy(i => i.ClassSortOrder).ThenBy(i => i.SubCatSortOrder).ThenBy(i => i.NodeSortOrder).ThenBy(i => i.ItemSortOrder).ToList();
                sortedAllSelectedComponents.ForEach(
                    i =>
                    {
                        // A break is added only when the category changes after a named category.
                        // An entry with an empty category name resets the tracker, so the entry
                        // after it gets no break.
                        if (lastCategoryName != String.Empty && lastCategoryName != i.CategoryName)
                        {
                            replistcontents.AppendLine("<br/>");
                        }
                        lastCategoryName = i.CategoryName;

                        // With Multiline, the pattern removes lines that hold only whitespace,
                        // along with their line endings, from the fragment.
                        replistcontents.AppendLine(Regex.Replace(i.FullyResolvedDisplayPath, @"^\s+$[\r\n]*", "", RegexOptions.Multiline));
                    }
                );

                // The doubled braces are escapes for literal CSS braces inside string.Format. The
                // title is encoded once here through HtmlText, while the body fragments were
                // encoded piece by piece as they were built.
                return string.Format("<!DOCTYPE html>\n<html>\n<head>\n<title>{0}</title>\n<style>\nbody {{ font-family: 'arial', 'sans-serif'; margin: 14px; }}\n.w {{ margin-bottom: 14px; }}\ndiv.w div.i {{ margin-bottom:6px; margin-left:12px; }}\ndiv.w div.h {{ margin-bottom:6px; }}\n</style>\n</head>\n<body>\n{1}\n</body>\n</html>", HtmlText(String.Format("Horizon report {0}, {1}", inspectionDetails.ReportNumber, inspectionDetails.Address)), replistcontents.ToString());
            }
            catch (Exception E)
            {
                // The message is plain text, not HTML, and includes the inspection ID to show
                // which report failed.
                return String.Format("Error generating HTML summary of for inspectionID {0}, error: {1}", inspection.InspectionID.ToString(), E.Message);
            }
        }

        /// <summary>
        /// Turns a custom-note entry into a display path whose shape depends on whether the note
        /// has a node, an item and a classification of 3. The path is stored on the returned
        /// structure, and that structure also keeps the sort orders from the resolver.
        /// </summary>
        public ResolvedPathNameStructure GetFullResolvedPathToParentForCustomNote(iHorizonMobileApp app, Guid customNoteWithDataID, int inspectionID = 0)
        {
            var returnResolvedDisplayPath = String.Empty;
            var resolvedDisplayFormat = "{0}\\{1}\\{2}\\{3}";

            var nameResolutionStruct = GetFullyResolvedPathNameForCustomNotesWithDataItem(app, customNoteWithDataID, inspectionID);
            // The resolver returns null only after an exception. In that case a bare structure
            // with default sort orders carries the placeholder text instead of a path.
            if (nameResolutionStruct == null)
            {
                returnResolvedDisplayPath = "Could not resolve selected name context.";
                nameResolutionStruct = new ResolvedPathNameStructure()
                {
                    FullyResolvedDisplayPath = returnResolvedDisplayPath
                };
            }

            else
            {
                // The classification name is looked up from the app's category data by ID, rather
                // than taken from the resolved structure. The "Hidden" fallback's classification 0
                // has none, so its name stays empty.
                string ClassNameString = app.Categories.GetClassifications().FirstOrDefault(classItem => classItem.PK_ClassificationID == nameResolutionStruct.PK_ClassificationID)?.Name;

                string returnItemName = nameResolutionStruct.ItemName;
                //if node is empty, then we're dealing with a root level node, so print the whole thing.
                if (nameResolutionStruct.NodeName == string.Empty)
                {
                    //if item name is empty - show the category and the class.
                    if (returnItemName == string.Empty)
                    {
                        // For example, category Roofing with classification Descriptions and no
                        // item gives Roofing\Descriptions\General.
                        resolvedDisplayFormat = "{0}\\{1}\\{2}";
                        returnResolvedDisplayPath = String.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, ClassNameString, "General");
                    }
                    else //otherwise we have an item.
                    {
                        resolvedDisplayFormat = "{0}\\{1}\\{2}\\{3}";
                        // For the "Hidden" fallback, the empty category and missing classification
                        // name give \\General\Hidden.
                        returnResolvedDisplayPath = String.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, ClassNameString, "General", returnItemName);
                    }
                }
                else
                {
                    // Classification 3 is the only case that puts the subcategory into the path.
                    if (nameResolutionStruct.PK_ClassificationID == 3)
                    {
                        //print the subcat too
                        resolvedDisplayFormat = "{0}\\{1}\\{2}\\{3}\\{4}"; //{0-cat}\\{1-class}\\{2-subcat}\\{3-node}\\{4-ddItem}
                        returnResolvedDisplayPath = string.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, ClassNameString, nameResolutionStruct.SubCatName, nameResolutionStruct.NodeName, returnItemName);
                    }
                    else
                    {
                        // All other classifications use the four-part format set at the top:
                        // category, classification, node, item.
                        returnResolvedDisplayPath = string.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, ClassNameString, nameResolutionStruct.NodeName, returnItemName);
                    }
                        
                    

                }
            }


            nameResolutionStruct.FullyResolvedDisplayPath = returnResolvedDisplayPath;
            return nameResolutionStruct;
        }


        /// <summary>
        /// Finds the dropdown item chosen in a node entry, then searches the whole category tree
        /// for that item to collect its names and sort orders. It returns null only if an exception
        /// is thrown.
        /// </summary>
        public ResolvedPathNameStructure GetFullyResolvedPathNameForNodesWithDataItem(iHorizonMobileApp app, Guid clientSideNodesWithDataID,  int inspectionID = 0)
        {
            try
            {
                // An ID of 0 means the inspection currently open in app.RWContext.
                if (inspectionID == 0)
                {
                    inspectionID = app.RWContext.Inspection.InspectionID;
                }

                //Format: Cat\Class\Node\DropDownItem

                var currentInspectionData = app.DataCache.InspectionData.FirstOrDefault(i => i.InspectionID == inspectionID);

                ResolvedPathNameStructure returnPathNameStructure = null;

                if (currentInspectionData != null)
                {
                    // If no entry has this client-side ID, FirstOrDefault yields the default value
                    // of the ID type rather than throwing.
                    var nodeDDItemId = currentInspectionData.NodesWithData.Where(n => n.ClientSideNodeWithDataID == clientSideNodesWithDataID).Select(n => n.FK_NodeDropDownItemID).FirstOrDefault();
                       

                        // The nested from clauses flatten category, classification, subcategory,
                        // node and dropdown item into one sequence. The first item with a matching
                        // ID, in tree order, wins.
                        returnPathNameStructure = (from cat in app.Categories from classification in cat.Classifications from subcat in classification.SubCategories from node in subcat.Nodes from ddItem in node.NodeDropDownItems where ddItem.PK_NodeDropDownItemID == nodeDDItemId select new ResolvedPathNameStructure()
                        {
                        CategoryName = cat.Name,
                        PK_ClassificationID = classification.PK_ClassificationID,                     
                        ClassName = classification.Name,
                        SubCatName = subcat.DisplayName,
                        NodeName = node.DisplayText,
                        ItemName = ddItem.DisplayText,                        
                        CategeorySortOrder = cat.SortOrder,
                        SubCatSortOrder = subcat.SortOrder,
                        ClassSortOrder = classification.SortOrder,
                        NodeSortOrder = node.SortOrder,
                        ItemSortOrder = ddItem.SortOrder + 1000
                        }).FirstOrDefault();                  
                }       

                // Whether the inspection or the item was not found, the result is a "Hidden"
                // structure with classification 0. GetFullResolvedPathToParent replaces its path
                // with the hidden-item message, and its zero sort orders place it first.
                if (returnPathNameStructure == null)
                {
                    returnPathNameStructure = new ResolvedPathNameStructure()
                    {
                        CategoryName = String.Empty,
                        PK_ClassificationID = 0,
                        ClassName = String.Empty,
                        SubCatName = String.Empty,
                        NodeName = String.Empty,
                        ItemName = "Hidden",                      
                    };
                }

                return returnPathNameStructure;
            }
            catch
            {
                // Any exception becomes null, which the callers turn into "Could not resolve
                // selected name context."
                return null;
            }
        }

        /// <summary>
        /// Resolves a custom-note entry in one of two ways. Notes attached to a node are resolved
        /// through the node's place in the tree. Other notes are resolved only through their
        /// category and classification IDs.
        /// </summary>
        public ResolvedPathNameStructure GetFullyResolvedPathNameForCustomNotesWithDataItem(iHorizonMobileApp app, Guid clientSideCustomNoteWithDataID, int inspectionID = 0)
        {
            try
            {
                if (inspectionID == 0)
                {
                    inspectionID = app.RWContext.Inspection.InspectionID;
                }

                //Format: Cat\Class\Node\CustomNote\User-SuppliedTag

                var currentInspectionData = app.DataCache.InspectionData.FirstOrDefault(i => i.InspectionID == inspectionID);

                ResolvedPathNameStructure returnPathNameStructure = null;
                if (currentInspectionData != null)
                {
                    var custNoteWithData = app.DataCache.InspectionData[InspectionDataExtensionMethods.GetIndexForInspectionID(app.DataCache.InspectionData, inspectionID)].CustomNotesWithData.Where(c => c.ClientSideCustomNotesWithDataID == clientSideCustomNoteWithDataID).FirstOrDefault();
                    // A positive FK_NodeID means the note hangs off a specific node. Otherwise it
                    // belongs directly to a category and classification.
                    if (custNoteWithData != null && custNoteWithData.FK_NodeID > 0)
                    {
                        //Format: Cat\\Class\Node\CustomNote\User-SuppliedTag

                        var shortName = (from cat in app.Categories from classification in cat.Classifications from subcat in classification.SubCategories from node in subcat.Nodes from customNote in node.CustomNotes where customNote.PK_CustomNoteID == custNoteWithData.FK_CustomNoteID.GetValueOrDefault() select new { Note = customNote.Note, SortOrder = customNote.SortOrder }).FirstOrDefault();
                            // If the custom note ID matches no defined note, the entry's own
                            // free-form text is used as the item name, with sort order 0.
                            if (shortName == null)
                            {
                                // This replacement must have the same property names and types as
                                // the query's anonymous type, or it cannot be assigned to
                                // shortName.
                                shortName = new { Note = custNoteWithData.FreeFormNote, SortOrder = 0 };
                            }

                        // Returns null if no node in the tree has this ID. The caller then builds
                        // the path from null names.
                        returnPathNameStructure = (from cat in app.Categories from classification in cat.Classifications from subcat in classification.SubCategories from node in subcat.Nodes where node.PK_NodeID == custNoteWithData.FK_NodeID select new ResolvedPathNameStructure()
                        {
                            CategoryName = cat.Name,
                            PK_ClassificationID = classification.PK_ClassificationID,                           
                            ClassName = classification.Name,
                            SubCatName = subcat.DisplayName,
                            NodeName = node.DisplayText,
                            ItemName = shortName.Note,
                            CategeorySortOrder = cat.SortOrder,
                            SubCatSortOrder = subcat.SortOrder,
                            ClassSortOrder = classification.SortOrder,
                            NodeSortOrder = node.SortOrder,
                            ItemSortOrder = shortName.SortOrder
                        }).FirstOrDefault();
                    }
                    else
                    {
                        //Format: Cat\Class\CustomNote\User-SuppliedTag

                        var shortName = (from cat in app.Categories from classification in cat.Classifications from subcat in classification.SubCategories from node in subcat.Nodes from customNote in node.CustomNotes where customNote.PK_CustomNoteID == custNoteWithData.FK_CustomNoteID.GetValueOrDefault() select new { Note = customNote.Note, SortOrder = customNote.SortOrder }).FirstOrDefault();
                        if (shortName == null)
                        {
                            // Notes outside any node that match no defined custom note are labeled
                            // "Blank Item".
                            shortName = new { Note = "Blank Item", SortOrder = 0 };
                        }

                        // Both the category ID and the classification ID must match. The
                        // subcategory and node sort orders are fixed at 0, so these notes sort
                        // ahead of node-level entries in the same classification.
                        returnPathNameStructure = (from cat in app.Categories from classification in cat.Classifications where cat.PK_CategoryID == custNoteWithData.FK_CategoryID && classification.PK_ClassificationID == custNoteWithData.FK_ClassificationID select new ResolvedPathNameStructure()
                        {
                            CategoryName = cat.Name,
                            PK_ClassificationID = classification.PK_ClassificationID,                             
                            ClassName = classification.Name,
                            SubCatName = String.Empty,
                            NodeName = String.Empty,
                            ItemName = shortName.Note,
                            CategeorySortOrder = cat.SortOrder,
                            SubCatSortOrder = 0,
                            ClassSortOrder = classification.SortOrder,
                            NodeSortOrder = 0,
                            ItemSortOrder = shortName.SortOrder
                        }).FirstOrDefault();
                    }

                }
                else
                {
                    // No data is cached for this inspection, so the note is shown as hidden, with
                    // classification 0.
                    returnPathNameStructure = new ResolvedPathNameStructure()
                    {
                        CategoryName = String.Empty,
                        PK_ClassificationID = 0,
                        ClassName = String.Empty,
                        SubCatName = String.Empty,
                        NodeName = String.Empty,
                        ItemName = "Hidden"
                    };
                }

                return returnPathNameStructure;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the display path for a node entry. It chooses among the placeholder for a failed
        /// lookup, the hidden-item message for classification 0, the five-part subcategory form for
        /// classification 3, and the four-part form otherwise.
        /// </summary>
        public ResolvedPathNameStructure GetFullResolvedPathToParent(iHorizonMobileApp app, Guid clientSideNodeWithDataID, int inspectionID = 0)
        {
            var returnResolvedDisplayPath = String.Empty;
            var resolvedDisplayFormat = "{0}\\{1}\\{2}\\{3}";

            var nameResolutionStruct = GetFullyResolvedPathNameForNodesWithDataItem(app, clientSideNodeWithDataID, inspectionID);
            if (nameResolutionStruct == null)
            {
                // A new structure with default values carries the placeholder message, so the
                // report still gets a non-null path to filter and render.
                returnResolvedDisplayPath = "Could not resolve selected name context.";
                nameResolutionStruct = new ResolvedPathNameStructure();
            }
            else if (nameResolutionStruct.PK_ClassificationID == 3)
            {
                //print the subcat too
                resolvedDisplayFormat = "{0}\\{1}\\{2}\\{3}\\{4}"; //{0-cat}\\{1-class}\\{2-subcat}\\{3-node}\\{4-ddItem}                        
                returnResolvedDisplayPath = string.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, nameResolutionStruct.ClassName, nameResolutionStruct.SubCatName, nameResolutionStruct.NodeName, nameResolutionStruct.ItemName);

            }
            else if (nameResolutionStruct.PK_ClassificationID == 0)
            {
                // Classification 0 comes only from the "Hidden" fallback in the resolver. This
                // message contains no backslash, so GetLastItemBoldedPath encodes it whole without
                // any bold.
                returnResolvedDisplayPath = "This item is in the report, but the path to this item is likely hidden via the web's Hide/Show feature, so we can't resolve its name here.";
            }
            else
            {   
                //try resolving Category, class, node, DropDownItem
                returnResolvedDisplayPath = string.Format(resolvedDisplayFormat, nameResolutionStruct.CategoryName, nameResolutionStruct.ClassName, nameResolutionStruct.NodeName, nameResolutionStruct.ItemName);
            }

            nameResolutionStruct.FullyResolvedDisplayPath = returnResolvedDisplayPath;
            return nameResolutionStruct;
        
        }

        /// <summary>
        /// Splits at the last backslash, encodes both parts, and wraps the final segment in bold.
        /// For example, Roofing\Shingles\Worn becomes Roofing\Shingles\&lt;b&gt;Worn&lt;/b&gt;. A
        /// backslash at index 0, or none at all, leaves the whole path unbolded.
        /// </summary>
        private string GetLastItemBoldedPath(string path)
        {
            var lastBackslash = path.LastIndexOf(@"\");
            if (lastBackslash > 0)
            {
                string innerText = path.Substring(lastBackslash + 1);
                // Removing only the inner text's length keeps the trailing backslash in the plain
                // part.
                path = HtmlText(path.Substring(0, path.Length - innerText.Length));
                path += String.Format("<b>{0}</b>", HtmlText(innerText));
                return path;
            }
            return HtmlText(path);
        }

        /// <summary>
        /// Convert.ToString returns an empty string for null, so null fields render as nothing.
        /// HtmlEncode escapes characters such as &lt;, &gt; and &amp; so that field text cannot
        /// inject markup.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

    }
}
