/*
 * Builds the learner's photo-progress list for one category from the app's category tree and the
 * learner's EduPhotos and drop-down-item hits. GetCategoriesInLearner finds the
 * Photos-classification categories holding drop-down items the learner has photos for.
 * GetNodeItemsForList reuses it on a pool thread and emits a header row followed by one row per
 * node. Each node row is scored by CalcProgress, which shares the per-thread
 * LastNodeIDProgressCounted field with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public class LearnerNodeListItemLogic
    {
        /// <summary>
        /// Source of LearnerData and Categories, which every method reads.
        /// </summary>
        private iHorizonMobileApp _app;
        /// <summary>
        /// Workaround to make sure that when we are generating the Learner list that only the first NodeDropDownItem is counted for progress when it shows on the Learner for the Loc,Cat,SubCategory combinations
        /// </summary>
        [ThreadStatic]
        public static int LastNodeIDProgressCounted;
        public LearnerNodeListItemLogic(iHorizonMobileApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Flattens category, classification, subcategory, node and drop-down item. It keeps paths
        /// under the Photos classification whose item is among the learner's EduPhotos, then
        /// returns each such category once in SortOrder. The result is empty when the learner has
        /// no photos.
        /// </summary>
        public List<JSONCategory> GetCategoriesInLearner()
        {
            //get all EduPhotos in Learner
            List<int> allEduNodeDropDownItems = _app.LearnerData.AllEduPhotos.Select(d => d.FK_NodeDropDownItemID).Distinct().ToList();

            List<JSONCategory> allCategoriesInLearner = _app.Categories.SelectMany(cat => cat.Classifications, (cat, classification) => new {cat, classification}).SelectMany(a => a.classification.SubCategories, (a, subcat) => new {a, subcat}).SelectMany(a => a.subcat.Nodes, (a, node) => new {a, node}).SelectMany(a => a.node.NodeDropDownItems, (a, nodeDropDownItems) => new {a, nodeDropDownItems}).Where(a=>a.a.a.a.classification.PK_ClassificationID==(int)Enums.Classification.Photos && allEduNodeDropDownItems.Contains(a.nodeDropDownItems.PK_NodeDropDownItemID)).OrderBy(a=>a.a.a.a.cat.SortOrder).Select(a => a.a.a.a.cat).Distinct().ToList();

            return allCategoriesInLearner;
        }
        public Task<List<LearnerNodeListItem>> GetNodeItemsForList(int categoryID)
        {
            return Task.Run(()=>{
                //get all EduPhotos in Learner
                List<int> allEduNodeDropDownItems = _app.LearnerData.AllEduPhotos.Select(d => d.FK_NodeDropDownItemID).Distinct().ToList();

                // Distinct runs first because ToDictionary throws on a duplicate key.
                Dictionary<int, int> eduNodeWithNonTypicalPhoto =
                _app.LearnerData.AllEduPhotos.Where(d => !d.IsTypicalForComponent)
                    .Select(d => d.FK_NodeDropDownItemID)
                    .Distinct()
                    .ToDictionary(f => f);
                // Only atypical items go to CalcProgress as the denominator set.
                List<int> allNonTypicalEduNodeDropDownItems = eduNodeWithNonTypicalPhoto.Keys.ToList();

                // This list is empty when the category holds no learner photos, and the method
                // then returns an empty list.
                List<JSONCategory> onlyOneCategory =
                    GetCategoriesInLearner().Where(c => c.PK_CategoryID == categoryID).ToList();

                List<LearnerNodeListItem> listItem = new List<LearnerNodeListItem>();
                for (int i = 0; i < onlyOneCategory.Count; i++)
                {
                    //Add category to list
                    JSONCategory currentCat = onlyOneCategory[i];
                    // Header rows carry the CategoryID with NodeID 0, while node rows below carry
                    // the NodeID with CategoryID 0.
                    listItem.Add(new LearnerNodeListItem() { CategoryID = currentCat.PK_CategoryID, DisplayText = currentCat.Name, IsCategory = true, NodeID = 0, ProgressPctDone = 0 });


                    //Add all the photos contained under that category to the list
                    listItem.AddRange(_app.Categories.SelectMany(cat => cat.Classifications, (cat, classification) => new { cat, classification }).SelectMany(a => a.classification.SubCategories, (a, subcat) => new { a, subcat }).SelectMany(a => a.subcat.Nodes, (a, node) => new { a, node }).SelectMany(a => a.node.NodeDropDownItems, (a, nodeDropDownItems) => new { a, nodeDropDownItems }).Where(a => a.a.a.a.classification.PK_ClassificationID == (int)Enums.Classification.Photos && a.a.a.a.cat.PK_CategoryID == currentCat.PK_CategoryID && allEduNodeDropDownItems.Contains(a.nodeDropDownItems.PK_NodeDropDownItemID)).OrderBy(a => a.a.a.a.cat.SortOrder).ThenBy(a => a.a.a.a.classification.SortOrder).ThenBy(a => a.a.a.subcat.SortOrder).ThenBy(a => a.a.node.SortOrder).Select(a => new LearnerNodeListItem() { CategoryID = 0, DisplayText = string.Format("{0}\\{1}", a.a.a.subcat.DisplayName, a.a.node.DisplayText), IsCategory = false, NodeID = a.a.node.PK_NodeID, ProgressPctDone = CalcProgress(a.a.node, allNonTypicalEduNodeDropDownItems) }).GroupBy(x => x.NodeID).Select(y => y.First()).ToList());

                }

                // Reset so the next call scores its first node even if it matches the last node
                // scored here. The field is per thread, so tasks running at the same time each
                // keep their own.
                LastNodeIDProgressCounted = 0;
                return listItem;
            });
        }

        /// <summary>
        /// Maps a node's share of hit drop-down items to a level from 1 to 6. It returns 0 when the
        /// node is the one scored by the previous call on this thread.
        /// </summary>
        public int CalcProgress(JSONNode node, List<int> allNonTypicalEduNodeDropDownItems)
        {
            if (LastNodeIDProgressCounted == node.PK_NodeID)
            {
                return 0;
            }

            // The node is recorded before scoring so that the next row for the same node returns
            // 0.
            LastNodeIDProgressCounted = node.PK_NodeID;
            // Hits count every item of the node, while the total counts only its atypical photo
            // items, so the ratio can pass 100 percent and reach level 6.
            var hitCount = node.NodeDropDownItems.Where(f => _app.LearnerData.AllNodeDDItemHits.Contains(f.PK_NodeDropDownItemID))?.Count() ?? 0;
            var totalCount = node.NodeDropDownItems.Where(n => allNonTypicalEduNodeDropDownItems.Contains(n.PK_NodeDropDownItemID))?.Count() ?? 0;

            // When there are no hits or no atypical items, the node gets the lowest level, 1.
            if (hitCount == 0 || totalCount == 0)
            {
                return 1;
            }

            // For example, 3 hits over 4 items gives 75, which falls below 80 and so scores level
            // 4. As another example, 1 hit over 5 items gives 20, which scores level 2.
            double percent = ((double)hitCount / (double)totalCount) * 100;
            if (percent == 0)
            {
                return 1;
            }
            else if (percent >= 100)
            {
                return 6;
            }
            else if (percent >= 80)
            {
                return 5;
            }
            else if (percent >= 55)
            {
                return 4;
            }
            else if (percent >= 30)
            {
                return 3;
            }
            else
            {
                return 2;
            }
        }
    }
}
