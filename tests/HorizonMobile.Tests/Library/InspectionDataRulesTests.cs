/*
 * Exercises the rules that edit inspection records and sync packages. These include inserting node
 * and note entries from the category tree, deleting entries based on whether they were sent,
 * copying pending work for upload, merging server answers back, and trimming packages to the
 * listed inspections. Categories is a one-node tree whose item 3000 carries defaults and whose
 * note 500 carries text and a URL. Context points at that node in inspection 7. Insert and delete
 * return the same record, so the cases chain the calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;
using static HorizonMobile.Tests.Helpers.CategoryTree;

namespace HorizonMobile.Tests.Library
{
    public class InspectionDataRulesTests
    {
        /// <summary>
        /// These IDs match the tree built by Categories: category 1, classification 3, subcategory
        /// 30, node 300, inspection 7.
        /// </summary>
        private static readonly CurrentRWContext Context = new CurrentRWContext
        {
            Inspection = new InspectionForList { InspectionID = 7 }, CategoryID = 1, ClassificationID = 3, SubCategoryID = 30, NodeID = 300
        };

        private static List<JSONCategory> Categories()
        {
            // These defaults are the values InsertNodeWithDataItem is expected to copy into a new
            // entry.
            var loose = Item(3000, "Loose");
            loose.DefaultTask = "Repair"; loose.DefaultTime = "Now"; loose.DefaultCost = "$50"; loose.DefaultLocation = "East"; loose.DefaultIsInBottomLine = true;
            var clean = Note(500, "Clean the gutters");
            clean.URL = "http://example.invalid/gutters";
            return new List<JSONCategory> { Cat(1, "Roofing", 1, Cls(3, "Recs", 1, Sub(30, "Gutters", 1, Node(300, "Leak", 1, true, loose, clean)))) };
        }

        /// <summary>
        /// Each entry carries only an ID, which is all the package-trimming rules look at.
        /// </summary>
        private static List<InspectionForList> Listed(params int[] ids)
        {
            return ids.Select(i => new InspectionForList { InspectionID = i }).ToList();
        }

        [Fact]
        public void InsertCustomNoteStoresUserWrittenAndPredefinedNotes()
        {
            var data = Data(7);
            // ID 0 stands for a user-written note, and 500 is the tree's predefined note.
            var blank = new ItemForList { ID = 0 };
            var predefined = new ItemForList { ID = 500 };
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            data.InsertCustomNoteWithDataItem(Categories(), blank, Context, first)
                .InsertCustomNoteWithDataItem(Categories(), predefined, Context, second);

            // Inserting marks the picked list item as selected.
            Assert.True(blank.Selected && predefined.Selected);
            var user = data.CustomNotesWithData.GetCustomNoteWithDataForClientID(first);
            // A user-written note keeps FK 0 and an empty templated text, takes every FK from the
            // context, and starts unsynced.
            Assert.Equal((0, 1, 3, 30, 300, 7, "", false), (user.FK_CustomNoteID, user.FK_CategoryID, user.FK_ClassificationID, user.FK_SubCategoryID, user.FK_NodeID, user.FK_InspectionID, user.TemplatedNote, user.IsSynced));
            var note = data.CustomNotesWithData.GetCustomNoteWithDataForClientID(second);
            // A predefined note copies its text and link from the tree's note 500.
            Assert.Equal((500, "Clean the gutters", "http://example.invalid/gutters"), (note.FK_CustomNoteID, note.TemplatedNote, note.LinkURL));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(500)]
        public void InsertCustomNoteOverloadsStoreTheSameEntry(int itemID)
        {
            var id = Guid.NewGuid();
            var byContext = Data(7).InsertCustomNoteWithDataItem(Categories(), new ItemForList { ID = itemID }, Context, id);
            // The explicit-ID overload gets the same values as Context. For both note kinds, the
            // two overloads must serialize to identical JSON.
            var byIDs = Data(7).InsertCustomNoteWithDataItem(Categories(), new ItemForList { ID = itemID }, 1, 3, 30, 300, 7, id);

            Assert.Equal(new JSONHelper().Serialize(byContext), new JSONHelper().Serialize(byIDs));
        }

        [Fact]
        public void InsertNodeSeedsDefaultsFromTheCacheOrLeavesABlankRecord()
        {
            var data = Data(7);
            // Item 9999 is not in the tree, so it has no defaults to copy.
            var known = new ItemForList { ID = 3000 };
            var unknown = new ItemForList { ID = 9999 };

            data.InsertNodeWithDataItem(Categories(), known, Context, Guid.NewGuid())
                .InsertNodeWithDataItem(Categories(), unknown, Context, Guid.NewGuid());

            Assert.True(known.Selected && unknown.Selected);
            var seeded = data.NodesWithData[0];
            // The known item takes every default from the tree, and its Notes field starts empty.
            Assert.Equal((3000, 7, "Repair", "Now", "$50", "East", true, ""), (seeded.FK_NodeDropDownItemID, seeded.FK_InspectionID, seeded.Task, seeded.Timeframe, seeded.Cost, seeded.Location, seeded.IsInBottomLine, seeded.Notes));
            var blank = data.NodesWithData[1];
            // The unknown item is still added and selected, with blank strings and false flags.
            // Entries are appended in insert order.
            Assert.Equal((9999, "", "", false, false), (blank.FK_NodeDropDownItemID, blank.Task, blank.Cost, blank.IsInBottomLine, blank.IsSynced));
        }

        [Fact]
        public void DeleteDropsUnsentEntriesAndFlagsSentOnes()
        {
            // The extra Guid marks an entry as already sent. Entries without it are treated as
            // unsent.
            var unsentNode = NodeData(3000, synced: true);
            var sentNode = NodeData(3000, Guid.NewGuid(), synced: true);
            var unsentNote = NoteData(0, 1, 3, 300, synced: true);
            var sentNote = NoteData(0, 1, 3, 300, Guid.NewGuid(), synced: true);
            var data = Data(7, unsentNode, sentNode, unsentNote, sentNote);

            // The last two deletes use client IDs that do not exist and are expected to change
            // nothing and not throw.
            data.DeleteNodeWithDataItem(unsentNode.ClientSideNodeWithDataID).DeleteNodeWithDataItem(sentNode.ClientSideNodeWithDataID)
                .DeleteCustomNoteWithDataItem(unsentNote.ClientSideCustomNotesWithDataID).DeleteCustomNoteWithDataItem(sentNote.ClientSideCustomNotesWithDataID)
                .DeleteNodeWithDataItem(Guid.NewGuid()).DeleteCustomNoteWithDataItem(Guid.NewGuid());

            // Unsent entries are removed outright, while sent ones stay so that the deletion can
            // be uploaded.
            Assert.Same(sentNode, Assert.Single(data.NodesWithData));
            Assert.Same(sentNote, Assert.Single(data.CustomNotesWithData));
            // IsSynced is cleared so that the pending delete counts as work awaiting sync.
            Assert.True(sentNode.PendingDelete && !sentNode.IsSynced);
            Assert.True(sentNote.PendingDelete && !sentNote.IsSynced);
        }

        [Fact]
        public void AwaitingSyncPackageHoldsUnsyncedCopiesThatShareNothingWithTheCache()
        {
            var pendingNode = NodeData(3000);
            pendingNode.Photos.Add(new JSONPhoto { Photo = new byte[] { 1 } });
            var pendingNote = NoteData(0, 1, 3, 300);
            // Inspection 7 has one unsynced node, one synced node and one unsynced note.
            // Inspection 8 has one synced node.
            var cache = Package(Data(7, pendingNode, NodeData(3001, synced: true), pendingNote), Data(8, NodeData(3000, synced: true)));

            var upload = cache.GetPackageWithItemsAwaitingSync();

            // The count takes every entry, synced or not.
            Assert.Equal(4, cache.GetCountOfItemsAwaitingSync());
            // A package whose inspection list was never set counts 0 rather than failing.
            Assert.Equal(0, new JSONSyncPackage().GetCountOfItemsAwaitingSync());

            // Only inspection 7 has pending work, and within it only the unsynced node and note
            // are copied.
            var inspection = Assert.Single(upload.InspectionData);
            Assert.Equal(7, inspection.InspectionID);
            var node = Assert.Single(inspection.NodesWithData);
            var note = Assert.Single(inspection.CustomNotesWithData);
            Assert.Equal(pendingNode.ClientSideNodeWithDataID, node.ClientSideNodeWithDataID);
            Assert.NotSame(pendingNode, node);
            // Changing the copies' flags, photo bytes and photo list must leave the cached objects
            // untouched, which shows a deep copy.
            node.IsSynced = true; note.IsSynced = true;
            node.Photos[0].Photo[0] = 9; node.Photos.Clear();
            Assert.False(pendingNode.IsSynced || pendingNote.IsSynced);
            Assert.Equal(1, pendingNode.Photos.Single().Photo[0]);
            // An inspection with nothing pending yields an empty list, not null.
            Assert.Empty(Package(Data(8)).GetPackageWithItemsAwaitingSync().InspectionData);
        }

        [Fact]
        public void FullInspectionPackageClonesEveryInspectionWithAnythingPending()
        {
            // The pending note in inspection 7 pulls the whole inspection, synced node included.
            // Inspection 8 has nothing pending and is left out.
            var cache = Package(Data(7, NodeData(3000, synced: true), NoteData(0, 1, 3, 300)), Data(8, NodeData(3000, synced: true)));

            var clone = Assert.Single(cache.GetPackageWithFullInspectionsOwningAnyItemsAwaitingSync().InspectionData);

            var original = cache.InspectionData[0];
            Assert.Equal(7, clone.InspectionID);
            // The clone serializes exactly like the original, yet its lists, entries and photo
            // lists are all new objects.
            Assert.Equal(new JSONHelper().Serialize(original), new JSONHelper().Serialize(clone));
            Assert.NotSame(original.NodesWithData, clone.NodesWithData);
            Assert.NotSame(original.NodesWithData[0], clone.NodesWithData[0]);
            Assert.NotSame(original.CustomNotesWithData[0].Photos, clone.CustomNotesWithData[0].Photos);
        }

        [Fact]
        public void MergeSyncResultsAppliesOnlySyncedEntries()
        {
            var replaced = NodeData(3000);
            // Sent and flagged for deletion: once the server confirms it, the entry should
            // disappear.
            var deleted = NodeData(3001, Guid.NewGuid(), pendingDelete: true);
            var stillPending = NodeData(3002);
            var deletedNote = NoteData(0, 1, 3, 300, Guid.NewGuid(), pendingDelete: true);
            var replacedNote = NoteData(500, 1, 3, 300);
            var package = Package(Data(7, replaced, deleted, stillPending, deletedNote, replacedNote));

            var answer = Data(7, replaced.Clone(), deleted.Clone(), stillPending.Clone(), deletedNote.Clone(), replacedNote.Clone());
            // Every answered entry is marked synced except node 3002, so that entry's answer is
            // ignored.
            answer.NodesWithData.ForEach(n => n.IsSynced = n.FK_NodeDropDownItemID != 3002);
            answer.CustomNotesWithData.ForEach(c => c.IsSynced = true);
            package.MergeSyncResults(Package(answer));

            var merged = package.InspectionData[0];
            // The confirmed node is replaced by the answer's copy in its original slot, and the
            // unconfirmed node keeps the local object.
            Assert.Equal(new[] { answer.NodesWithData[0], stillPending }, merged.NodesWithData);
            // The confirmed delete removes the first note, and the second note becomes the
            // answer's own object.
            Assert.Same(answer.CustomNotesWithData[1], Assert.Single(merged.CustomNotesWithData));
        }

        [Fact]
        public void MergeSyncResultsNeedsTheInspectionAndTheClientIDsLocally()
        {
            var package = Package(Data(7));

            // An answer for inspection 8, which is not held locally, throws
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => package.MergeSyncResults(Package(Data(8, NodeData(1, synced: true)))));
            // An answer entry whose client ID is unknown locally throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => package.MergeSyncResults(Package(Data(7, NodeData(1, synced: true)))));
        }

        [Fact]
        public void CleaningKeepsOnlyListedInspectionsAndListedInspectionsWithData()
        {
            var package = Package(Data(1), Data(2), Data(3), Data(4), Data(5));

            package.CleanPackage(Listed(1, 4, 9));
            // Inspection 9 is listed but missing, so it is ignored. Kept inspections stay in
            // package order.
            Assert.Equal(new[] { 1, 4 }, package.InspectionData.Select(i => i.InspectionID));

            // Listed entries without package data (2, 3, 9 and 8) are removed in place, and the
            // others keep list order.
            var list = Listed(2, 3, 1, 9, 8, 4);
            Assert.Same(list, list.CleanOldInspections(package));
            Assert.Equal(new[] { 1, 4 }, list.Select(i => i.InspectionID));

            // Cleaning an empty package leaves it empty.
            Assert.Empty(Package().CleanPackage(Listed(1)).InspectionData);
        }

        [Fact]
        public void DefaultInspectionsAreAddedOnceWithEmptyLists()
        {
            var package = Package(Data(1, NodeData(3000)));

            package.PlaceDefaultInspectionsInPackage(Listed(1, 2, 3)).PlaceDefaultInspectionsInPackage(Listed(2, 3));

            // Missing listed inspections are appended after the existing one, and the second call
            // adds none.
            Assert.Equal(new[] { 1, 2, 3 }, package.InspectionData.Select(i => i.InspectionID));
            // The existing inspection keeps its entry, and added ones start with empty, non-null
            // lists.
            Assert.Single(package.InspectionData[0].NodesWithData);
            Assert.Empty(package.InspectionData[2].NodesWithData);
            Assert.Empty(package.InspectionData[2].CustomNotesWithData);
            // A package with no inspection list gets none created, so it stays null.
            Assert.Null(new JSONSyncPackage().PlaceDefaultInspectionsInPackage(Listed(1)).InspectionData);
        }

        [Fact]
        public void UnboundPhotoRulesKeepOneListPerListedInspection()
        {
            var kept = new List<JSONPhoto> { new JSONPhoto() };
            // Key 1 must keep its own list instance, key 5 has a null list, and key 6 is not
            // listed.
            var package = new UnboundPhotoSyncPackage { UnboundPhotos = new Dictionary<int, List<JSONPhoto>> { { 1, kept }, { 5, null }, { 6, new List<JSONPhoto>() } } };

            package.FixNullPhotoLists();
            package.PlaceDefaultInspectionsInPackage(Listed(1, 2, 5)).RemoveOrphanedUnboundPhotosInPackage(Listed(1, 2, 5));

            // Null-fixing fills key 5, placing adds key 2, and orphan removal drops key 6.
            Assert.Equal(new[] { 1, 2, 5 }, package.UnboundPhotos.Keys.OrderBy(k => k));
            Assert.Same(kept, package.UnboundPhotos[1]);
            Assert.Empty(package.UnboundPhotos[2]);
            Assert.Empty(package.UnboundPhotos[5]);
            var none = new UnboundPhotoSyncPackage();
            // A package with no dictionary gets an empty one.
            none.FixNullPhotoLists();
            Assert.Empty(none.UnboundPhotos);
        }
    }
}
