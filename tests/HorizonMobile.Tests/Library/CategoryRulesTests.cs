/*
 * Checks the category extension methods against a small fixed tree. The cases cover name
 * reconciling, name paths, counts of required and recorded items, and whether a category holds
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;
using static HorizonMobile.Tests.Helpers.CategoryTree;

namespace HorizonMobile.Tests.Library
{
    public class CategoryRulesTests
    {
        /// <summary>
        /// The tree is built anew for each call because reconciling changes it (see the SortOrder
        /// check below). In Roofing's classification 3, the subcategories are passed out of sort
        /// order, and the General nodes have higher sort orders than their sibling nodes.
        /// </summary>
        private static List<JSONCategory> Categories()
        {
            return new List<JSONCategory>
            {
                Cat(1, "Roofing", 1,
                    Cls(1, "Desc", 1, Sub(10, "Covering", 1, Node(101, "Shingles", 0, true, Item(1010, "Asphalt")), Node(100, "General", 2, false, Item(1000, "Flat")))),
                    Cls(3, "Recs", 3,
                        Sub(31, "Roof", 2, Node(311, "Leak", 0, true, Item(3110, "Drip"), Item(3111, "Stain")), Node(310, "General", 5, false)),
                        Sub(30, "Gutters", 1, Node(301, "Loose", 1, true), Node(300, "General", 3, false)))),
                Cat(2, "Exterior", 2, Cls(3, "Recs", 3, Sub(32, "Siding", 1, Node(320, "Rot", 0, false, Item(3200, "Soft"))))),
                Cat(3, "Notes", 3, Cls(1, "Desc", 1, Sub(40, "Misc", 1, Node(400, "Other", 0, false))))
            };
        }

        [Fact]
        public void ReconciledNodesPutGeneralFirstAndPrefixClassificationThree()
        {
            var categories = Categories();

            var recs = categories.GetAllNameReconciledNodesForList(1, 3);
            var desc = categories.GetAllNameReconciledNodesForList(1, 1);

            // Subcategories come in sort order, so Gutters (1) precedes Roof (2). General comes
            // first within each subcategory despite its sort order of 3 or 5. Names in
            // classification 3 gain the prefix "Subcategory | ", while classification 1 names stay
            // bare.
            Assert.Equal(new[] { "Gutters | General", "Gutters | Loose", "Roof | General", "Roof | Leak" }, recs.Select(n => n.DisplayText));
            Assert.Equal(new[] { 300, 301, 310, 311 }, recs.Select(n => n.PK_NodeID));
            Assert.Equal(new[] { "General", "Shingles" }, desc.Select(n => n.DisplayText));
            var template = categories[0].Classifications[1].SubCategories[0].Nodes[0];
            Assert.Equal("Leak", template.DisplayText);
            // The listed node is a copy of the tree's node, but its drop-down item list is the
            // same instance.
            Assert.NotSame(template, recs[3]);
            Assert.Same(template.NodeDropDownItems, recs[3].NodeDropDownItems);
            // Reconciling sets the source tree's General node to SortOrder -1.
            Assert.Equal(-1, categories[0].Classifications[1].SubCategories[0].Nodes[1].SortOrder);
            // An unknown category gives an empty list.
            Assert.Empty(categories.GetAllNameReconciledNodesForList(9, 3));
        }

        [Theory]
        [InlineData(1, 3, 311, "Roofing\\Recs\\Roof | Leak")]
        [InlineData(1, 1, 101, "Roofing\\Desc\\Shingles")]
        [InlineData(1, 1, 311, null)]
        public void NodePathsNameTheSubCategoryOnlyInClassificationThree(int categoryID, int classID, int nodeID, string expected)
        {
            // The path joins names with backslashes. Node 311 lies under classification 3, so
            // looking it up in classification 1 gives null.
            Assert.Equal(expected, Categories().GetFullNamePathForNodeID(categoryID, classID, nodeID));
        }

        [Fact]
        public void CategoryAndClassPathIsNullWhenEitherIsUnknown()
        {
            Assert.Equal("Exterior\\Recs", Categories().GetFullNamePathForCatAndClassID(2, 3));
            // Exterior has no classification 1.
            Assert.Null(Categories().GetFullNamePathForCatAndClassID(2, 1));
            Assert.Null(Categories().GetFullNamePathForCatAndClassID(9, 3));
        }

        [Fact]
        public void RequiredItemsUndoneIgnoresPendingDeletesAndMatchesNotesByNode()
        {
            var roofing = Categories()[0];
            // Roofing's required nodes are 101 (classification 1), 311 and 301 (classification 3).
            // Item 1010 is pending delete, so 101 stays undone. The note with foreign category and
            // classification IDs still completes 301 because it matches on node ID. The
            // pending-delete note leaves 311 undone.
            var data = Data(7, NodeData(1010, pendingDelete: true), NoteData(0, 99, 99, 301), NoteData(0, 1, 3, 311, pendingDelete: true));

            // 101 and 311 are undone.
            Assert.Equal(2, roofing.CountRequiredItemsUndone(data));
            Assert.Equal(1, roofing.CountRequiredItemsUndone(3, data));
            Assert.Equal(1, roofing.CountRequiredItemsUndone(1, data));

            // A live row for Leak's item 3111 completes 311, leaving only 101.
            data.NodesWithData.Add(NodeData(3111));
            Assert.Equal(1, roofing.CountRequiredItemsUndone(data));
            Assert.Equal(0, roofing.CountRequiredItemsUndone(3, data));
        }

        [Fact]
        public void NodeCountsAddLiveRowsOfItsItemsAndItsNotesInTheClassification()
        {
            var leak = Categories()[0].Classifications[1].SubCategories[0].Nodes[0];
            var photoRow = NodeData(3110);
            photoRow.Photos.Add(new JSONPhoto());
            photoRow.Photos.Add(new JSONPhoto());
            var noteRow = NoteData(0, 1, 3, 311);
            noteRow.Photos.Add(new JSONPhoto());
            var nullPhotos = NodeData(3111);
            nullPhotos.Photos = null;
            // Leak's live rows are photoRow, nullPhotos and noteRow. The pending-delete 3111 row,
            // item 1010 of another node, and the note in classification 1 are not counted.
            var data = Data(7, photoRow, nullPhotos, NodeData(3111, pendingDelete: true), NodeData(1010), noteRow, NoteData(0, 1, 1, 311));

            Assert.Equal(3, leak.CountTotalItems(data, 1, 3));
            // Two photos on photoRow plus one on noteRow; null Photos counts as none.
            Assert.Equal(3, leak.CountTotalPhotos(data, 1, 3));

            // A failing step leaves the total reached so far.
            data.CustomNotesWithData = null;
            // The item step has already counted photoRow and nullPhotos when the null note list
            // stops the count.
            Assert.Equal(2, leak.CountTotalItems(data, 1, 3));
            Assert.Equal(2, leak.CountTotalPhotos(data, 1, 3));
        }

        [Fact]
        public void CategoryHoldsDataWithALiveNoteOrARecordedItem()
        {
            var categories = Categories();
            var lookup = categories.GetAllDDItemsByCategory();

            // Notes (category 3) has no drop-down items, so it gets no key.
            Assert.Equal(new[] { 1, 2 }, lookup.Keys.OrderBy(k => k));
            // Item IDs follow tree order rather than sort order: classification 1's 1010 and 1000,
            // then Leak's 3110 and 3111.
            Assert.Equal(new[] { 1010, 1000, 3110, 3111 }, lookup[1]);
            // A pending-delete note does not count, and item 3200 belongs to Exterior.
            Assert.False(categories[0].CategoryContainsDataItems(lookup, Data(7, NoteData(0, 1, 3, 311, pendingDelete: true), NodeData(3200))));
            Assert.True(categories[0].CategoryContainsDataItems(lookup, Data(7, NoteData(0, 1, 3, 311))));
            Assert.True(categories[0].CategoryContainsDataItems(lookup, Data(7, NodeData(3111))));
            // Notes has no lookup entry, so an item row never places data there.
            Assert.False(categories[2].CategoryContainsDataItems(lookup, Data(7, NodeData(3111))));
            // A live note with category ID 3 counts even though the category has no lookup entry.
            Assert.True(categories[2].CategoryContainsDataItems(lookup, Data(7, NoteData(0, 3, 1, 400))));
        }
    }
}
