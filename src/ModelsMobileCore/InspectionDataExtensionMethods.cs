/*
 * Extension methods that keep a client-side JSONSyncPackage of inspection data in step with the
 * list of inspections and with the server. Packages are first normalized so that no list is null.
 * They are then trimmed or padded to match the inspection list, edited by inserting or deleting
 * note and node entries, and filtered into upload packages of entries whose IsSynced is false.
 * When server results come back, they are merged in by client-side GUID. IsSynced and
 * PendingDelete are the shared flags that carry an entry through this cycle, and a parallel set of
 * methods pads, trims and normalizes the per-inspection dictionary of an UnboundPhotoSyncPackage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCoreProtobuf;
using ModelsMobileCore;
using System.Diagnostics.Contracts;

namespace ModelsMobileCore
{
    /// <summary>
    /// Many methods change the receiver in place and return that same object so that calls can be
    /// chained. The GetPackage methods instead build and return a new package, leaving the source
    /// untouched.
    /// </summary>
    public static class InspectionDataExtensionMethods
    {
        /// <summary>
        /// Prevents a performance hit caused by sending null list to the server.
        /// </summary>
        /// <param name="syncPackage"></param>
        public static void FixNullPhotoLists(this JSONSyncPackage syncPackage)
        {
            // Ensures every list down to the photo level exists, so later LINQ calls in this class
            // can enumerate without null checks.
            if (syncPackage.InspectionData == null)
                syncPackage.InspectionData = new List<JSONInspectionData>();

            // Each inspection is visited once: its own lists are created first, and then the photo
            // lists of their entries are filled in.
            foreach (var inData in syncPackage.InspectionData)
            {
                if (inData.CustomNotesWithData == null)
                    inData.CustomNotesWithData = new List<JSONCustomNoteWithData>();

                // ToList is needed because ForEach is a List method; the Where result only selects
                // entries whose Photos is null, and each one gets an empty list.
                inData.CustomNotesWithData.Where(c => c.Photos == null).ToList().ForEach(x =>
                {
                    x.Photos = new List<JSONPhoto>();
                });

                if (inData.NodesWithData == null)
                    inData.NodesWithData = new List<JSONNodeWithData>();

                inData.NodesWithData.Where(c => c.Photos == null).ToList().ForEach(x =>
                {
                    x.Photos = new List<JSONPhoto>();
                });
            }
        }

        /// <summary>
        /// Removes inspectionID from list if no inspection data exists for it.
        /// This indicates that the inspection did *not* get any previous data
        /// and has no cache.  
        /// </summary>
        public static List<InspectionForList> CleanOldInspections
        (
            this List<InspectionForList> inspectionsForList,
            JSONSyncPackage package
        )
        {
            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            // Requires package.InspectionData to be non-null, which FixNullPhotoLists ensures.
            for (int i = inspectionsForList.Count - 1; i >= 0; i--)
            {
                // An inspection is kept when at least one package entry shares its InspectionID;
                // for example, list IDs 4, 7 with package IDs 7 leave only 7.
                if (!(package.InspectionData.Where(p => p.InspectionID == inspectionsForList[i].InspectionID)).Any())
                {
                    inspectionsForList.RemoveAt(i);
                }
            }
            // The same list instance is returned after in-place removal, so the caller's list is
            // changed too.
            return inspectionsForList;
        }

        /// <summary>
        /// The inverse of CleanOldInspections: it drops package entries whose inspection is not in
        /// inspectionsForList and keeps the rest in order.
        /// </summary>
        public static JSONSyncPackage CleanPackage(this JSONSyncPackage package, List<InspectionForList> inspectionsForList)
        {
            // An empty package skips the ID lists entirely and is returned as is.
            if (package.InspectionData.Count > 0)
            {
                List<int> inspectionIDsToUpdate = inspectionsForList.Select(r => r.InspectionID).ToList();
                // This snapshot of IDs stays aligned with package.InspectionData only because the
                // loop below removes from the end backwards, so every index not yet visited is
                // still unshifted.
                List<int> inspectionIDsInPackage = package.InspectionData.Select(r => r.InspectionID).ToList();
                for (int i = package.InspectionData.Count - 1; i >= 0; i--)
                {
                    // For example, list IDs [3] with package IDs [3, 5]: i=1 finds 5 missing and
                    // removes it, then i=0 keeps 3.
                    if (!inspectionIDsToUpdate.Contains(inspectionIDsInPackage[i]))
                    {
                        package.InspectionData.RemoveAt(i);
                    }
                }
            }
            return package;
        }

        /// <summary>
        /// Pads the package so that every listed inspection has an entry, giving new ones empty
        /// node and note lists. A null InspectionData is left null and nothing is added.
        /// </summary>
        public static JSONSyncPackage PlaceDefaultInspectionsInPackage(this JSONSyncPackage package, List<InspectionForList> inspectionsForList)
        {
            if (package.InspectionData != null)
            {
                // Collects the IDs from inspectionsForList that no package entry has; for example,
                // list 1, 2, 3 with package 2 yields [1, 3]. A listed ID that appears twice is
                // added twice.
                var missingInspections = inspectionsForList.Where(i => !package.InspectionData.Select(x => x.InspectionID).Contains(i.InspectionID)).Select(i => i.InspectionID).ToList();

                // Each added entry starts with empty lists but no photo lists at the entry level,
                // since there are no entries yet.
                for (var i = 0; i < missingInspections.Count(); i++)
                {
                    package.InspectionData.Add(new JSONInspectionData()
                    {
                        InspectionID = missingInspections[i],
                        NodesWithData = new List<JSONNodeWithData>(),
                        CustomNotesWithData = new List<JSONCustomNoteWithData>()
                    });
                }
            }

            return package;
        }

        /// <summary>
        /// Applies server results onto the local package, matching inspections by InspectionID and
        /// entries by their client-side GUID. Only results the server marks IsSynced are applied.
        /// </summary>
        public static JSONSyncPackage MergeSyncResults(this JSONSyncPackage package, JSONSyncPackage syncResults)
        {

            foreach (var inspectionUpdate in syncResults.InspectionData)
            {
                // The local inspection is looked up by ID and must exist, because its lists are
                // used directly below.
                var dataToAlter = package.InspectionData.GetInspectionDataForInspectionID(inspectionUpdate.InspectionID);

                // Entries with IsSynced false in the results are ignored, so they stay pending
                // locally and are picked up again by the next upload.
                foreach (var custItem in inspectionUpdate.CustomNotesWithData.Where(c => c.IsSynced))
                {
                    // A synced result with PendingDelete set confirms a delete requested by
                    // DeleteCustomNoteWithDataItem, so the local copy is dropped; if nothing
                    // matches, Remove gets null and the list is unchanged.
                    if (custItem.PendingDelete)
                    {
                        //Remove it from the set.
                        dataToAlter.CustomNotesWithData.Remove(dataToAlter.CustomNotesWithData.Where(c => c.ClientSideCustomNotesWithDataID == custItem.ClientSideCustomNotesWithDataID).FirstOrDefault());
                    }
                    else
                    {
                        // Otherwise the server's object replaces the local one at the same index;
                        // SetCustomNoteWithDataForClientID uses First, so a result with no local
                        // entry of that GUID throws.
                        dataToAlter.CustomNotesWithData.SetCustomNoteWithDataForClientID(custItem, custItem.ClientSideCustomNotesWithDataID);
                    }
                }

                // Node entries follow the same rules as custom notes: only synced results apply,
                // pending deletes are removed and others replace the local entry in place.
                foreach (var nodeWDataItem in inspectionUpdate.NodesWithData.Where(c => c.IsSynced))
                {
                    if (nodeWDataItem.PendingDelete)
                    {
                        //Remove it from the set.
                        dataToAlter.NodesWithData.Remove(dataToAlter.NodesWithData.Where(c => c.ClientSideNodeWithDataID == nodeWDataItem.ClientSideNodeWithDataID).FirstOrDefault());
                    }
                    else
                    {
                        // Replaces the local node entry with the server's object; First inside the
                        // setter throws if the GUID is not already present locally.
                        dataToAlter.NodesWithData.SetNodeWithDataForClientID(nodeWDataItem, nodeWDataItem.ClientSideNodeWithDataID);
                    }
                }

            }

            // The receiver, now updated, is returned; syncResults itself is not changed.
            return package;
        }

        /// <summary>
        /// Builds a fresh package holding only entries with IsSynced false, cloned so that edits to
        /// the upload copy do not touch the local package.
        /// </summary>
        public static JSONSyncPackage GetPackageWithItemsAwaitingSync(this JSONSyncPackage package)
        {
            var packageToUpload = new JSONSyncPackage();
            packageToUpload.InspectionData = new List<JSONInspectionData>();

            // Each inspection's InspectionData lists must be non-null here; FixNullPhotoLists
            // ensures that.
            foreach (var inspectionData in package.InspectionData)
            {
                // A new inspection shell is filled only with pending entries; synced entries are
                // left out.
                var newInspectionData = new JSONInspectionData();
                newInspectionData.CustomNotesWithData = new List<JSONCustomNoteWithData>();
                newInspectionData.NodesWithData = new List<JSONNodeWithData>();

                for (int i = 0; i < inspectionData.CustomNotesWithData.Count; i++)
                {
                    if (!inspectionData.CustomNotesWithData[i].IsSynced)
                    {
                        // Pending entries include those that DeleteCustomNoteWithDataItem flagged
                        // with PendingDelete, so deletes travel in the same upload.
                        newInspectionData.CustomNotesWithData.Add(inspectionData.CustomNotesWithData[i].Clone());
                    }
                }

                for (int i = 0; i < inspectionData.NodesWithData.Count; i++)
                {
                    if (!inspectionData.NodesWithData[i].IsSynced)
                    {
                        newInspectionData.NodesWithData.Add(inspectionData.NodesWithData[i].Clone());
                    }
                }

                // Inspections with nothing pending are omitted. For example, an inspection with
                // two synced notes and one unsynced node yields an entry holding just that node.
                if (newInspectionData.CustomNotesWithData.Count > 0
                    || newInspectionData.NodesWithData.Count > 0)
                {
                    // InspectionID is set only on shells that are kept, since discarded shells
                    // never need it.
                    newInspectionData.InspectionID = inspectionData.InspectionID;
                    packageToUpload.InspectionData.Add(newInspectionData);
                }
            }

            return packageToUpload;
        }

        /// <summary>
        /// Sums the lengths of every NodesWithData and CustomNotesWithData list across all
        /// inspections; IsSynced is not consulted. Null or empty InspectionData gives 0.
        /// </summary>
        public static int GetCountOfItemsAwaitingSync(this JSONSyncPackage package)
        {

            if (package.InspectionData != null)
            {


                if (package.InspectionData != null && package.InspectionData.Count > 0)
                {
                    // The result selector simply flattens the entries; Count of the flattened
                    // sequence is the total across inspections, for example lists of 2 and 3 nodes
                    // give 5.
                    var notDefaultCount = package.InspectionData.SelectMany(p => p.NodesWithData, (p, n) => n).Count();
                    var individualCount = package.InspectionData.SelectMany(p => p.CustomNotesWithData, (p, c) => c).Count();
                    return notDefaultCount + individualCount;
                }
            }


            // Reached when InspectionData is null or empty.
            return 0;
        }

        /// <summary>
        /// Returns full inspection data sets for any inspection that has at least one un-synced
        /// item (specific location or custom note).
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public static JSONSyncPackage GetPackageWithFullInspectionsOwningAnyItemsAwaitingSync(this JSONSyncPackage package)
        {
            // Unlike GetPackageWithItemsAwaitingSync, each qualifying inspection is cloned whole,
            // so synced entries are uploaded alongside the pending ones.
            var packageToUpload = new JSONSyncPackage();
            packageToUpload.InspectionData = new List<JSONInspectionData>();

            foreach (var inspectionData in package.InspectionData)
            {
                // A single entry with IsSynced false in either list is enough to include the
                // inspection.
                var hasPendingCustomNote = inspectionData.CustomNotesWithData.Where(s => !s.IsSynced).Any();
                var hasPendingNodeWithData = inspectionData.NodesWithData.Where(s => !s.IsSynced).Any();

                if (hasPendingCustomNote || hasPendingNodeWithData)
                    packageToUpload.InspectionData.Add(inspectionData.Clone());
            }
            // Inspections with no pending entries do not appear in the result.
            return packageToUpload;
        }

        #region FIND_VALUES
        /// <summary>
        /// Pairs each element with its position so that the first match's index can be returned;
        /// returns -1 when no entry has the ID.
        /// </summary>
        public static int GetIndexForInspectionID(this List<JSONInspectionData> list, int id)
        {
            // FirstOrDefault yields null for the anonymous pair when nothing matches, which the
            // check below turns into -1.
            var itemWithIndex = list.Select((c, i) => new { Item = c, Index = i }).FirstOrDefault(x => x.Item.InspectionID == id);
            if (itemWithIndex != null)
                return itemWithIndex.Index;
            return -1;
        }

        /// <summary>
        /// Returns the first match or null; callers such as MergeSyncResults use the result without
        /// a null check.
        /// </summary>
        public static JSONInspectionData GetInspectionDataForInspectionID(this List<JSONInspectionData> inspectionData, int id)
        {
            return inspectionData.Where(i => i.InspectionID == id).FirstOrDefault();
        }

        /// <summary>
        /// Looks up by client-side GUID, the key that stays stable before and after the server
        /// assigns its own ID.
        /// </summary>
        public static JSONCustomNoteWithData GetCustomNoteWithDataForClientID(this List<JSONCustomNoteWithData> customNotesWithData, Guid id)
        {
            return customNotesWithData.Where(c => c.ClientSideCustomNotesWithDataID == id).FirstOrDefault();
        }

        /// <summary>
        /// Looks up a node entry by client-side GUID, returning null when none has it.
        /// </summary>
        public static JSONNodeWithData GetNodeWithDataForClientID(this List<JSONNodeWithData> nodeWithData, Guid id)
        {
            return nodeWithData.Where(c => c.ClientSideNodeWithDataID == id).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the entry in place so that its list position is kept; the entry with the given
        /// GUID must exist, since First throws otherwise.
        /// </summary>
        public static void SetCustomNoteWithDataForClientID(this List<JSONCustomNoteWithData> customNotesWithData, JSONCustomNoteWithData item, Guid id)
        {
            var indexItem = customNotesWithData.Select((c, i) => new { item = c, Index = i }).Where(x => x.item.ClientSideCustomNotesWithDataID == id).First().Index;
            customNotesWithData[indexItem] = item;
        }

        /// <summary>
        /// Same in-place replacement for node entries; the list order is preserved, and a missing
        /// GUID throws from First.
        /// </summary>
        public static void SetNodeWithDataForClientID(this List<JSONNodeWithData> nodeWithData, JSONNodeWithData item, Guid id)
        {
            var indexItem = nodeWithData.Select((c, i) => new { item = c, Index = i }).Where(x => x.item.ClientSideNodeWithDataID == id).First().Index;
            nodeWithData[indexItem] = item;
        }
#endregion

        /// <summary>
        /// Adds a new unsynced custom note for the current context; itemSource.ID 0 means a
        /// free-form note with no template.
        /// </summary>
        public static JSONInspectionData InsertCustomNoteWithDataItem(this JSONInspectionData inspectionData, List<JSONCategory> categoryCache, ItemForList itemSource, CurrentRWContext rwContext, Guid newID)
        {
            // The free-form branch fills every text field with empty text, so FK_CustomNoteID is
            // 0, which MergeExistingDataSelections uses to list user-written notes.
            if (itemSource.ID == 0)
            {
                inspectionData.CustomNotesWithData.Add(new JSONCustomNoteWithData()
                {
                    ClientSideCustomNotesWithDataID = newID,
                    FK_CustomNoteID = itemSource.ID,
                    FK_CategoryID = rwContext.CategoryID,
                    FK_ClassificationID = rwContext.ClassificationID,
                    FK_SubCategoryID = rwContext.SubCategoryID,
                    FK_NodeID = rwContext.NodeID,
                    FK_InspectionID = rwContext.Inspection.InspectionID,
                    DeleteConfirmed = false,
                    IsInBottomLine = false,
                    IsSynced = false,
                    FreeFormNote = string.Empty,
                    TemplatedNote = string.Empty,
                    PendingDelete = false,
                    Photos = new List<JSONPhoto>(),
                    Task = string.Empty,
                    Timeframe = string.Empty,
                    Cost = string.Empty,
                    Location = string.Empty,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty,
                    Implications = string.Empty,
                    LinkText = string.Empty,
                    LinkURL = string.Empty
                });
            }
            else
            {
                // A template note takes its text and link URL from the category cache entry for
                // the ID; the result is used without a null check.
                var finding = categoryCache.GetCustomNoteForID(itemSource.ID);

                inspectionData.CustomNotesWithData.Add(new JSONCustomNoteWithData()
                {
                    ClientSideCustomNotesWithDataID = newID,
                    FK_CustomNoteID = itemSource.ID,
                    FK_CategoryID = rwContext.CategoryID,
                    FK_ClassificationID = rwContext.ClassificationID,
                    FK_SubCategoryID = rwContext.SubCategoryID,
                    FK_NodeID = rwContext.NodeID,
                    FK_InspectionID = rwContext.Inspection.InspectionID,
                    DeleteConfirmed = false,
                    IsInBottomLine = false,
                    IsSynced = false,
                    TemplatedNote = finding.Note,
                    FreeFormNote = string.Empty,
                    PendingDelete = false,
                    Photos = new List<JSONPhoto>(),
                    Task = string.Empty,
                    Timeframe = string.Empty,
                    Cost = string.Empty,
                    Location = string.Empty,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty,
                    Implications = string.Empty,
                    LinkText = string.Empty,
                    LinkURL = finding.URL
                });
            }

            // Marks the list item chosen so the display reflects the insert.
            itemSource.Selected = true;

            // The new entry has IsSynced false, so it shows up in the next
            // GetPackageWithItemsAwaitingSync.
            return inspectionData;
        }

        /// <summary>
        /// Same as the CurrentRWContext overload, but with the category, classification,
        /// sub-category, node and inspection IDs passed in directly.
        /// </summary>
        public static JSONInspectionData InsertCustomNoteWithDataItem(this JSONInspectionData inspectionData, List<JSONCategory> categoryCache, ItemForList itemSource, int categoryID, int classificationID, int subCategoryID, int nodeID, int inspectionID, Guid newID)
        {
            // As above, ID 0 creates a free-form note and any other ID copies the template text
            // and URL from the cache.
            if (itemSource.ID == 0)
            {
                inspectionData.CustomNotesWithData.Add(new JSONCustomNoteWithData()
                {
                    ClientSideCustomNotesWithDataID = newID,
                    FK_CustomNoteID = itemSource.ID,
                    FK_CategoryID = categoryID,
                    FK_ClassificationID = classificationID,
                    FK_SubCategoryID = subCategoryID,
                    FK_NodeID = nodeID,
                    FK_InspectionID = inspectionID,
                    DeleteConfirmed = false,
                    IsInBottomLine = false,
                    IsSynced = false,
                    FreeFormNote = string.Empty,
                    TemplatedNote = string.Empty,
                    PendingDelete = false,
                    Photos = new List<JSONPhoto>(),
                    Task = string.Empty,
                    Timeframe = string.Empty,
                    Cost = string.Empty,
                    Location = string.Empty,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty,
                    Implications = string.Empty,
                    LinkText = string.Empty,
                    LinkURL = string.Empty,
                });
            }
            else
            {
                // The cache entry for a non-zero ID provides the templated text and the link URL.
                var finding = categoryCache.GetCustomNoteForID(itemSource.ID);

                inspectionData.CustomNotesWithData.Add(new JSONCustomNoteWithData()
                {
                    ClientSideCustomNotesWithDataID = newID,
                    FK_CustomNoteID = itemSource.ID,
                    FK_CategoryID = categoryID,
                    FK_ClassificationID = classificationID,
                    FK_SubCategoryID = subCategoryID,
                    FK_NodeID = nodeID,
                    FK_InspectionID = inspectionID,
                    DeleteConfirmed = false,
                    IsInBottomLine = false,
                    IsSynced = false,
                    TemplatedNote = finding.Note,
                    FreeFormNote = string.Empty,
                    PendingDelete = false,
                    Photos = new List<JSONPhoto>(),
                    Task = string.Empty,
                    Timeframe = string.Empty,
                    Cost = string.Empty,
                    Location = string.Empty,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty,
                    Implications = string.Empty,
                    LinkText = string.Empty,
                    LinkURL = finding.URL
                });
            }

            // Marks the list item chosen, as the other insert methods do.
            itemSource.Selected = true;

            return inspectionData;
        }

        /// <summary>
        /// Adds a new unsynced node entry, seeded with the defaults of the matching drop-down item
        /// when the cache has it.
        /// </summary>
        public static JSONInspectionData InsertNodeWithDataItem(this JSONInspectionData inspectionData, List<JSONCategory> categoryCache, ItemForList itemSource, CurrentRWContext rwContext, Guid newID)
        {
            // The cache lookup result can be null, which selects the branch of empty values below.
            var itemSourceInCache = categoryCache.GetNodeDropDownItemForID(itemSource.ID);

            if (itemSourceInCache != null)
            {
                // Only Notes falls back to empty text when its default is null; Task, Timeframe,
                // Cost and Location copy the cache defaults as they are.
                inspectionData.NodesWithData.Add(new JSONNodeWithData()
                {
                    ClientSideNodeWithDataID = newID,
                    FK_InspectionID = rwContext.Inspection.InspectionID,
                    FK_NodeDropDownItemID = itemSource.ID,
                    IsInBottomLine = itemSourceInCache.DefaultIsInBottomLine,
                    PendingDelete = false,
                    IsSynced = false,
                    Notes = itemSourceInCache.DefaultNotes ?? string.Empty,
                    Photos = new List<JSONPhoto>(),
                    Task = itemSourceInCache.DefaultTask,
                    Timeframe = itemSourceInCache.DefaultTime,
                    Cost = itemSourceInCache.DefaultCost,
                    Location = itemSourceInCache.DefaultLocation,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty
                });
            }
            else
            {
                // With no cache entry, every text field is empty and IsInBottomLine is false.
                inspectionData.NodesWithData.Add(new JSONNodeWithData()
                {
                    ClientSideNodeWithDataID = newID,
                    FK_InspectionID = rwContext.Inspection.InspectionID,
                    FK_NodeDropDownItemID = itemSource.ID,
                    IsInBottomLine = false,
                    PendingDelete = false,
                    IsSynced = false,
                    Notes = string.Empty,
                    Photos = new List<JSONPhoto>(),
                    Task = string.Empty,
                    Timeframe = string.Empty,
                    Cost = string.Empty,
                    Location = string.Empty,
                    SerialNumber = string.Empty,
                    ModelNumber = string.Empty
                });
            }

            // Marks the list item chosen, as the custom note inserts do.
            itemSource.Selected = true;

            return inspectionData;
        }

        /// <summary>
        /// Deletes a custom note by client GUID; an unknown GUID changes nothing.
        /// </summary>
        public static JSONInspectionData DeleteCustomNoteWithDataItem(this JSONInspectionData inspectionData, Guid clientSideID)
        {
            var customNote = inspectionData.CustomNotesWithData.GetCustomNoteWithDataForClientID(clientSideID);

            if (customNote != null)
            {
                // With no server key the entry has never reached the server, so removing it
                // locally is enough.
                if (!customNote.PK_CustomNotesWithDataID.HasValue)
                {
                    //Hasn't been written to core yet. Just remove it and assume the previous
                    //call got complete.
                    inspectionData.CustomNotesWithData.Remove(customNote);
                }
                else
                {
                    //populated by the cache engine
                    customNote.PendingDelete = true;
                    // Clearing IsSynced puts the pending delete into the next upload;
                    // MergeSyncResults removes the entry once the server returns it synced with
                    // PendingDelete.
                    customNote.IsSynced = false;
                }
            }

            return inspectionData;
        }

        /// <summary>
        /// Deletes a node entry by client GUID using the same two-way rule as custom notes.
        /// </summary>
        public static JSONInspectionData DeleteNodeWithDataItem(this JSONInspectionData inspectionData, Guid clientSideID)
        {
            var nodeWithData = inspectionData.NodesWithData.GetNodeWithDataForClientID(clientSideID);

            if (nodeWithData != null)
            {
                // An entry with no server key is dropped at once, since there is nothing on the
                // server to delete.
                if (!nodeWithData.PK_NodeWithDataID.HasValue)
                {
                    //Hasn't been written to core yet. Just remove it and assume the previous
                    //call got through since we never established the server return.
                    inspectionData.NodesWithData.Remove(nodeWithData);
                }
                else
                {
                    //populated by the cache engine
                    nodeWithData.PendingDelete = true;
                    // The entry stays in the list, flagged as a pending delete, until a synced
                    // server result removes it in MergeSyncResults.
                    nodeWithData.IsSynced = false;
                }
            }
            return inspectionData;
        }

        #region MERGE_DATA
        /// <summary>
        /// Builds the display list for one category and classification: template notes and their
        /// saved entries, then user-written notes, then drop-down items with their saved entries,
        /// then a final Blank Item.
        /// </summary>
        public static List<ItemForList> MergeExistingDataSelections
        (
            this List<ItemForList> itemsForList,
            int categoryID,
            int classID,
            int nodeID,
            List<JSONNodeDropDownItem> nodeDropDownItems,
            List<JSONNodeWithData> nodesWithData,
            List<JSONCustomNote> customNotes,
            List<JSONCustomNoteWithData> customNotesWithData
        )
        {

            // Drop-down items are gathered here separately so they can be sorted on their own and
            // appended after the custom note section.
            var tempItemsForList = new List<ItemForList>();


            // Adds items straight into the caller's list, so the caller's original list also
            // receives these custom note items.
            for (int i = 0; i < customNotes.Count; i++)
            {
                var currentCustomNote = customNotes[i];

                // Saved entries match by template ID, category and classification only, not by
                // node, and pending deletes are hidden.
                var matchingCustomNotesWithData = customNotesWithData.Where(c => c.FK_CustomNoteID == currentCustomNote.PK_CustomNoteID
                    && c.FK_CategoryID == categoryID
                    && c.FK_ClassificationID == classID
                    && !c.PendingDelete).ToList();

                foreach (var customNoteWithData in matchingCustomNotesWithData)
                {
                    // One selected item is added per saved entry, so a template used twice appears
                    // twice, each with its own ClientID and photo count.
                    itemsForList.Add(new ItemForList()
                    {
                        ClientID = customNoteWithData.ClientSideCustomNotesWithDataID,
                        DisplayText = string.Format("*{0}", currentCustomNote.Note),
                        PhotoCount = customNoteWithData.Photos.Count,
                        IsMyItem = true,
                        Note = customNoteWithData.FreeFormNote,
                        Selected = true,
                        ID = currentCustomNote.PK_CustomNoteID,
                        NativeSortOrder = currentCustomNote.SortOrder
                    });
                }

                // Every template also gets an unselected placeholder with NativeSortOrder 0, which
                // is the row used to add a new entry.
                itemsForList.Add(new ItemForList()
                {
                    ClientID = null,
                    DisplayText = string.Format("*{0}", currentCustomNote.Note),
                    PhotoCount = 0,
                    IsMyItem = true,
                    Note = string.Empty,
                    Selected = false,
                    ID = currentCustomNote.PK_CustomNoteID,
                    NativeSortOrder = 0
                });
            }

            // Every item here is selected, so the descending sort by Selected has no effect, and
            // the stable OrderBy that follows orders them by NativeSortOrder.
            var selectedItems = itemsForList.Where(s => s.Selected).OrderByDescending(x => x.Selected).ToList();
            selectedItems = selectedItems.OrderBy(s => s.NativeSortOrder).ToList();
            // For example, template A (SortOrder 2) with one saved entry and template B with none
            // give [A selected, A placeholder, B placeholder]: the placeholders all have 0 and
            // keep their insertion order.
            var notSelected = itemsForList.Where(s => !s.Selected).OrderBy(x => x.NativeSortOrder).ToList();
            // From here on the method works on a new list, so items added later reach only the
            // returned list, not the caller's.
            itemsForList = selectedItems;
            itemsForList.AddRange(notSelected);

            // User-written notes are those with FK_CustomNoteID 0; unlike template entries, they
            // are also filtered by nodeID.
            var userCustomNotesWithData = customNotesWithData.Where(c => c.FK_NodeID == nodeID
                && c.FK_CategoryID == categoryID
                && c.FK_ClassificationID == classID
                && c.FK_CustomNoteID == 0
                && !c.PendingDelete).ToList();

            // User-written notes are appended in stored order without sorting, after the template
            // section.
            foreach (var userCustomNoteWithData in userCustomNotesWithData)
            {
                itemsForList.Add(new ItemForList()
                {
                    ClientID = userCustomNoteWithData.ClientSideCustomNotesWithDataID,
                    DisplayText = string.Format("*{0}", userCustomNoteWithData.FreeFormNote),
                    PhotoCount = userCustomNoteWithData.Photos.Count,
                    IsMyItem = true,
                    Note = userCustomNoteWithData.FreeFormNote,
                    Selected = true,
                    ID = 0,
                    NativeSortOrder = 100000000
                });
            }

            // Saved node entries match only on drop-down item ID and PendingDelete; categoryID,
            // classID and nodeID are not applied here.
            for (int i = 0; i < nodeDropDownItems.Count; i++)
            {
                var currentNodeDropDownItem = nodeDropDownItems[i];

                var nodesWithDatum = nodesWithData.Where(c => c.FK_NodeDropDownItemID == currentNodeDropDownItem.PK_NodeDropDownItemID
                    && !c.PendingDelete).ToList();

                foreach (var n in nodesWithDatum)
                {
                    // Node notes are trimmed for display; the list itself is not changed.
                    tempItemsForList.Add(new ItemForList()
                    {
                        ClientID = n.ClientSideNodeWithDataID,
                        DisplayText = currentNodeDropDownItem.DisplayText,
                        PhotoCount = n.Photos.Count,
                        IsMyItem = false,
                        Note = n.Notes.Trim(),
                        Selected = true,
                        ID = currentNodeDropDownItem.PK_NodeDropDownItemID,
                        NativeSortOrder = currentNodeDropDownItem.SortOrder
                    });
                }

                // Each drop-down item gets an unselected placeholder that keeps its real
                // SortOrder, unlike the custom note placeholders.
                tempItemsForList.Add(new ItemForList()
                {
                    ClientID = null,
                    DisplayText = currentNodeDropDownItem.DisplayText,
                    PhotoCount = 0,
                    IsMyItem = false,
                    Note = string.Empty,
                    Selected = false,
                    ID = currentNodeDropDownItem.PK_NodeDropDownItemID,
                    NativeSortOrder = currentNodeDropDownItem.SortOrder
                });
            }

            // As with custom notes, selected drop-down items are ordered by SortOrder and come
            // before the unselected placeholders.
            var tempItemsForListSel = tempItemsForList.Where(s => s.Selected).OrderByDescending(x => x.Selected).ToList();
            tempItemsForListSel = tempItemsForListSel.OrderBy(s => s.NativeSortOrder).ToList();
            var tempItemsForListNotSel = tempItemsForList.Where(s => !s.Selected).OrderBy(x => x.NativeSortOrder).ToList();
            itemsForList.AddRange(tempItemsForListSel);
            itemsForList.AddRange(tempItemsForListNotSel);

            // The Blank Item is added after all sorting, so its NativeSortOrder does not affect
            // where it appears in this result.
            itemsForList.Add(new ItemForList()
            {
                ClientID = null,
                DisplayText = "Blank Item",
                PhotoCount = 0,
                IsMyItem = true,
                Note = string.Empty,
                Selected = false,
                ID = 0,
                NativeSortOrder = 10000000
            });

            return itemsForList;
        }

        /// <summary>
        /// Matches on the server primary key, not on the client-side GUID used by the other
        /// lookups; returns null when none match.
        /// </summary>
        public static JSONCustomNoteWithData GetCustomNoteWithData(this JSONInspectionData data, Guid id)
        {
            return data.CustomNotesWithData.Where(x => x.PK_CustomNotesWithDataID == id).FirstOrDefault();
        }

        /// <summary>
        /// Also matches on the server key, so a node entry that has not yet been saved on the
        /// server is never found.
        /// </summary>
        public static JSONNodeWithData GetNodeWithData(this JSONInspectionData data, Guid id)
        {
            return data.NodesWithData.Where(x => x.PK_NodeWithDataID == id).FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// Gives each listed inspection an empty photo list in the dictionary when it has no key
        /// yet; a null dictionary is left as is.
        /// </summary>
        public static UnboundPhotoSyncPackage PlaceDefaultInspectionsInPackage(this UnboundPhotoSyncPackage package, List<InspectionForList> inspectionsForList)
        {
            if (package.UnboundPhotos != null)
            {
                // inspectionsForList must not repeat an InspectionID that is missing from the
                // dictionary, since Dictionary.Add throws on a key already added.
                List<int> missingInspections = inspectionsForList.Where(i => !(package.UnboundPhotos.Select(x => x.Key).Contains(i.InspectionID)))
                        .Select(i => i.InspectionID).ToList();
                for (var i = 0; i < missingInspections.Count(); i++)
                {
                    package.UnboundPhotos.Add(missingInspections[i], new List<JSONPhoto>());
                }
            }

            return package;
        }

        /// <summary>
        /// Keeps only the keys that belong to a listed inspection, replacing the dictionary with a
        /// new one; for example, keys 1, 2, 9 with list 1, 2 keep 1 and 2.
        /// </summary>
        public static UnboundPhotoSyncPackage RemoveOrphanedUnboundPhotosInPackage(this UnboundPhotoSyncPackage package, List<InspectionForList> inspectionsForList)
        {
            if (package.UnboundPhotos != null)
            {
                package.UnboundPhotos = package.UnboundPhotos
                                         .Where(p => inspectionsForList.Select(i => i.InspectionID).Contains(p.Key))
                                         .ToDictionary(t => t.Key, t => t.Value);
            }

            return package;
        }

        /// <summary>
        /// Replaces a null dictionary and any null photo list with empty ones, as the
        /// JSONSyncPackage overload does for inspection data.
        /// </summary>
        public static void FixNullPhotoLists(this UnboundPhotoSyncPackage syncPackage)
        {
            if (syncPackage.UnboundPhotos == null)
                syncPackage.UnboundPhotos = new Dictionary<int, List<JSONPhoto>>();

            // Taking a snapshot of the keys lets the loop assign into the dictionary without
            // enumerating it at the same time.
            var listOfKeys = syncPackage.UnboundPhotos.Keys.Select(s => s).ToList<int>();

            foreach (var key in listOfKeys)
            {
                // Only null values are replaced; existing photo lists, even empty ones, are kept.
                if (syncPackage.UnboundPhotos[key] == null)
                    syncPackage.UnboundPhotos[key] = new List<JSONPhoto>();
            }
        }
    }
}
