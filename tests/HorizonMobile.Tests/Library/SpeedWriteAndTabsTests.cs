/*
 * Checks, on a small two-category tree, how speed-write finds required nodes that still lack data
 * and fixes their order. It also checks how quick-view rows are built from those nodes and when
 * the first nine tabs may be hidden. Each test builds its app through App or TestApp.For, so
 * inspection 7's data sits at InspectionData[0]. State is changed directly on the cache or
 * RWContext between calls to the logic classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using Xunit;
using static HorizonMobile.Tests.Helpers.CategoryTree;

namespace HorizonMobile.Tests.Library
{
    public class SpeedWriteAndTabsTests
    {
        /// <summary>
        /// The numbers the sorting test relies on are these: Roofing has order 2 and Attic order 1,
        /// and inside Roofing, Desc (order 1) comes before Recs (order 3). Node 103 is the one node
        /// whose required flag is false, and node 101 alone carries a custom note, 501.
        /// </summary>
        private static TestApp App(params object[] rows)
        {
            var categories = new List<JSONCategory>
            {
                Cat(1, "Roofing", 2,
                    Cls(1, "Desc", 1, Sub(10, "Covering", 1,
                        Node(101, "Shingles", 2, true, Item(1010, "Asphalt"), Note(501, "Worn")),
                        Node(102, "Vents", 1, true, Item(1020, "Ridge")),
                        Node(103, "Optional", 0, false, Item(1030, "Any")))),
                    Cls(3, "Recs", 3, Sub(31, "Roof", 1, Node(311, "Leak", 0, true, Item(3110, "Drip"))))),
                Cat(2, "Attic", 1, Cls(1, "Desc", 1, Sub(20, "Framing", 1, Node(201, "Rafters", 0, true, Item(2010, "Wood")))))
            };
            return TestApp.For(categories, Data(7, rows));
        }

        [Fact]
        public void MissingRequiredNodesAreThoseWithoutLiveData()
        {
            // The 2010 row is pending delete, so it gives node 201 no data, while the note row
            // gives node 311 data. Node 103 is not required, which leaves 101, 102 and 201 in tree
            // order.
            var app = App(NodeData(2010, pendingDelete: true), NoteData(0, 1, 3, 311));

            var missing = new SpeedWriteLogic().GetAllMissingNodesForInspection(app, 7);

            Assert.Equal(new[] { 101, 102, 201 }, missing.Select(n => n.NodeID));
            Assert.Equal(new[] { 1010 }, missing[0].NodeDropDownItemIDs);
            Assert.Equal(new[] { 501 }, missing[0].CustomNoteIDs);
        }

        [Fact]
        public void FixedMissingNodesAreSortedAndFrozenUntilTheStoredListIsEmptied()
        {
            var app = App();
            var logic = new SpeedWriteLogic();

            // Sorted order follows category, classification and node order. Attic (1) comes first,
            // giving 201. Then come Roofing's Desc nodes, Vents (1) before Shingles (2), and then
            // Recs' node 311. The stored inclusion list keeps the unsorted tree order.
            Assert.Equal(new[] { 201, 102, 101, 311 }, logic.GetAllFixedAndSortedMissingRequiredNodes(app, 7).Select(n => n.NodeID));
            Assert.Equal(new[] { 101, 102, 311, 201 }, app.RWContext.SpeedWriteNodeIDInclusions);

            // Node 102 now has data, yet it stays in the result: while the stored inclusion list
            // is non-empty, it decides membership, not the live data.
            app.DataCache.InspectionData[0].NodesWithData.Add(NodeData(1020));
            Assert.Equal(new[] { 201, 102, 101, 311 }, logic.GetAllFixedAndSortedMissingRequiredNodes(app, 7).Select(n => n.NodeID));

            // Emptying the stored list makes the next call recompute from live data, so 102 drops
            // out.
            app.RWContext.SpeedWriteNodeIDInclusions = new List<int>();
            Assert.Equal(new[] { 201, 101, 311 }, logic.GetAllFixedAndSortedMissingRequiredNodes(app, 7).Select(n => n.NodeID));
        }

        [Fact]
        public void QuickViewItemsListRequiredItemsThenNotesWithTheirServerRows()
        {
            var serverID = Guid.NewGuid();
            var noteID = Guid.NewGuid();
            var app = App(NodeData(1020, serverID), NoteData(501, 1, 1, 101, noteID));
            var logic = new SpeedWriteLogic();
            // Required nodes come from an app with no data, so all four required nodes are listed.
            // Node 103 is added by hand, yet its item 1030 does not appear in the result.
            var reqNodes = logic.GetAllMissingNodesForInspection(App(), 7);
            reqNodes.Add(new MobileRequiredNode { NodeID = 103, NodeDropDownItemIDs = new List<int> { 1030 }, CustomNoteIDs = new List<int>() });

            var items = logic.GetFilteredRequiredNodeItems(app, reqNodes);

            // Drop-down items come first, in required-node order, then custom notes. Rows found in
            // the inspection data carry their server ID as PopulatedID and the others carry
            // Guid.Empty. Here only the note row is marked IsMyItem.
            Assert.Equal(new[] { 1010, 1020, 3110, 2010, 501 }, items.Select(i => i.SourceID));
            Assert.Equal(new[] { false, false, false, false, true }, items.Select(i => i.IsMyItem));
            Assert.Equal(new[] { Guid.Empty, serverID, Guid.Empty, Guid.Empty, noteID }, items.Select(i => i.PopulatedID));
            Assert.Equal(("Worn", 101), (items[4].DisplayText, items[4].NodeID));
        }

        [Theory]
        [InlineData(false, 10, 0, false)]
        [InlineData(true, 9, 0, false)]
        [InlineData(true, 10, 0, true)]
        [InlineData(true, 10, 90, false)]
        [InlineData(true, 10, 100, true)]
        public void FirstNineTabsHideOnlyWhenFlaggedAndTheyHoldNoData(bool flag, int categoryCount, int itemWithData, bool expected)
        {
            // Each category id gets one non-required node with item id*10, so item 90 lies in
            // category 9, within the first nine, and item 100 lies in category 10.
            var categories = Enumerable.Range(1, categoryCount)
                .Select(id => Cat(id, "C" + id, id, Cls(1, "Desc", 1, Sub(id, "S", 1, Node(id, "N", 0, false, Item(id * 10, "I"))))))
                .ToList();
            var app = TestApp.For(categories, itemWithData == 0 ? Data(7) : Data(7, NodeData(itemWithData)));
            app.HideFirst9Tabs = flag;

            // Hiding needs the flag, ten categories and no data in categories 1 to 9. So the rows
            // give false without the flag, with nine categories, or with data for item 90. They
            // give true with no data or with data only in category 10.
            Assert.Equal(expected, new HideFirstNineTabsLogic().GetHideFirstNineTabsStatusForCurrentInspection(app));

            // A custom-note row pointing at category 3 also counts as data, so hiding is off in
            // every case.
            app.DataCache.InspectionData[0].CustomNotesWithData.Add(NoteData(0, 3, 1, 3));
            Assert.False(new HideFirstNineTabsLogic().GetHideFirstNineTabsStatusForCurrentInspection(app));
        }
    }
}
