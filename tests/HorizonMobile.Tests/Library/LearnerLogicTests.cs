/*
 * Checks the learner screens' logic over a fixed tree and its educational photos. Only
 * classification-3 nodes whose items have photos count as learner content, and the node and item
 * hit lists drive the progress figures. The category logic counts nodes and photos and works out
 * the share of nodes viewed. The node logic lists categories, builds a header row plus one scored
 * row per node, and rates a node's progress on a 1–6 scale. That rating relies on the static
 * LastNodeIDProgressCounted, which the cases reset around their checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using Xunit;
using static HorizonMobile.Tests.Helpers.CategoryTree;

namespace HorizonMobile.Tests.Library
{
    /// <summary>
    /// One class, so the tests that touch the static LastNodeIDProgressCounted never run at once.
    /// </summary>
    public class LearnerLogicTests
    {
        /// <summary>
        /// In the tree, node 100 has a photo but sits in classification 1, node 300 has no photo,
        /// and Plumbing has no photos at all.
        /// </summary>
        private static TestApp App(int[] nodeHits, int[] itemHits)
        {
            // Each pair is an item ID and whether the photo is typical. Item 3110 appears twice,
            // and the photos get IDs 1 to 8 in this order.
            var photos = new[] { (1000, false), (3110, false), (3111, false), (3112, true), (3113, false), (3110, false), (3010, true), (2000, false) };
            return new TestApp
            {
                Categories = new List<JSONCategory>
                {
                    Cat(1, "Roofing", 2,
                        Cls(1, "Desc", 1, Sub(10, "Cov", 1, Node(100, "Deck", 0, false, Item(1000, "Plank")))),
                        Cls(3, "Photos", 3,
                            Sub(31, "Roof", 2, Node(311, "Leak", 1, false, Item(3110, "a"), Item(3111, "b"), Item(3112, "c"), Item(3113, "d"))),
                            Sub(30, "Gutters", 1, Node(301, "Loose", 2, false, Item(3010, "e")), Node(300, "Clog", 1, false, Item(3000, "f"))))),
                    Cat(2, "Attic", 1, Cls(3, "Photos", 3, Sub(20, "Framing", 1, Node(200, "Rafters", 0, false, Item(2000, "g"))))),
                    Cat(3, "Plumbing", 3, Cls(3, "Photos", 3, Sub(40, "Pipes", 1, Node(400, "Drain", 0, false, Item(4000, "h")))))
                },
                LearnerData = new HorizonLearnerDataCache
                {
                    AllEduPhotos = photos.Select((p, i) => new EduPhoto { PK_EduPhotoID = i + 1, FK_NodeDropDownItemID = p.Item1, IsTypicalForComponent = p.Item2 }).ToList(),
                    AllNodeHits = nodeHits.ToList(),
                    AllNodeDDItemHits = itemHits.ToList()
                }
            };
        }

        [Fact]
        public void CategoryLogicCountsClassificationThreeItemsWithPhotos()
        {
            var app = App(new[] { 311, 100 }, new int[0]);
            var logic = new LearnerCategoryListItemLogic(app);
            var roofing = app.Categories[0];

            // Node 100 is left out because it is in classification 1, and node 300 because its
            // item has no photo.
            Assert.Equal(new[] { 311, 301 }, logic.GetNodesInLearner(roofing).Select(n => n.PK_NodeID));
            Assert.Equal(new[] { 3110, 3111, 3112, 3113, 3010 }, logic.GetNodeDropDownItemsInLearner(roofing).Select(i => i.PK_NodeDropDownItemID));
            // 3110 twice, plus 3111, 3112, 3113 and 3010, gives 6, so repeated photos of one item
            // each count.
            Assert.Equal(6, logic.GetTotalEduPhotosInCategory(roofing));
            // Of the hits 311 and 100, only 311 is a learner node, so the result is 1 of 2 nodes =
            // 50%.
            Assert.Equal(50.0, logic.CalcNodesViewedPercentageProgress(roofing));
            Assert.Equal(0, logic.GetTotalEduPhotosInCategory(app.Categories[2]));
            Assert.Equal(0.0, new LearnerCategoryListItemLogic(App(new[] { 100 }, new int[0])).CalcNodesViewedPercentageProgress(roofing));
            // A category with no learner nodes gives 0% instead of dividing by zero.
            Assert.Equal(0.0, logic.CalcNodesViewedPercentageProgress(app.Categories[2]));
        }

        [Fact]
        public async Task NodeListHasAHeaderThenOneScoredRowPerNode()
        {
            var logic = new LearnerNodeListItemLogic(App(new int[0], new[] { 3110, 3112 }));

            // Attic (order 1) comes before Roofing (order 2), and Plumbing has no learner content.
            Assert.Equal(new[] { 2, 1 }, logic.GetCategoriesInLearner().Select(c => c.PK_CategoryID));
            var rows = await logic.GetNodeItemsForList(1);

            // The header row carries the category name. Node rows read "Subcategory\Node" and
            // carry no category ID.
            Assert.Equal(new[] { "Roofing", "Gutters\\Loose", "Roof\\Leak" }, rows.Select(r => r.DisplayText));
            Assert.Equal(new[] { true, false, false }, rows.Select(r => r.IsCategory));
            Assert.Equal(new[] { 1, 0, 0 }, rows.Select(r => r.CategoryID));
            Assert.Equal(new[] { 0, 301, 311 }, rows.Select(r => r.NodeID));
            Assert.Equal(new[] { 0, 1, 4 }, rows.Select(r => r.ProgressPctDone));
            // Building the rows leaves the static counter at 0.
            Assert.Equal(0, LearnerNodeListItemLogic.LastNodeIDProgressCounted);
            // A category without learner nodes yields no rows, not even a header.
            Assert.Empty(await logic.GetNodeItemsForList(3));
        }

        [Theory]
        [InlineData(0, 4, 1)]
        [InlineData(1, 4, 2)]
        [InlineData(3, 10, 3)]
        [InlineData(3, 5, 4)]
        [InlineData(4, 5, 5)]
        [InlineData(4, 4, 6)]
        [InlineData(2, 1, 6)]
        [InlineData(2, 0, 1)]
        public void ProgressLevelFollowsTheShareOfHitItems(int hits, int atypical, int expected)
        {
            // Items 1 to max(hits, atypical) form the node, and the first "hits" items are marked
            // as hit.
            var items = Enumerable.Range(1, System.Math.Max(hits, atypical)).Select(i => Item(i, "x")).ToArray();
            var node = Node(5, "N", 0, false, items);
            var logic = new LearnerNodeListItemLogic(App(new int[0], Enumerable.Range(1, hits).ToArray()));
            LearnerNodeListItemLogic.LastNodeIDProgressCounted = 0;

            // Examples from the data: 1 of 4 gives level 2, 3 of 5 gives 4, and 4 of 4 gives 6.
            // Hits beyond the atypical count still give 6, and an empty atypical list gives 1.
            Assert.Equal(expected, logic.CalcProgress(node, Enumerable.Range(1, atypical).ToList()));
            // Asking again for the same node right away returns 0.
            Assert.Equal(0, logic.CalcProgress(node, Enumerable.Range(1, atypical).ToList()));
            // The static is cleared so that no other case inherits the node counted here.
            LearnerNodeListItemLogic.LastNodeIDProgressCounted = 0;
        }
    }
}
