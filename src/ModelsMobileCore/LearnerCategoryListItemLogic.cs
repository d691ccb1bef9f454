using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelsMobileCore
{
    /// <summary>
    /// Training progress queries over a category, limited to classification id 3 and drop-down
    /// items that have at least one EduPhoto.
    /// </summary>
    public class LearnerCategoryListItemLogic
    {
        iHorizonMobileApp _app;
        public LearnerCategoryListItemLogic(iHorizonMobileApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Returns a list of all nodes where the category is in classification id 3 LOOK FOR or CHECK FOR and nodedropdown item has an EduPhoto attached in the provided category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public List<JSONNode> GetNodesInLearner(JSONCategory category)
        {
            //get a list of the node drop downs that have edu photos associated
            var allEduNodeDropDownItems = _app.LearnerData.AllEduPhotos.Select(d => d.FK_NodeDropDownItemID).Distinct();

            // join each inner list to outer lists until the lowest subcategory is reached
            return category.Classifications
                                .SelectMany(classification => classification.SubCategories, (classification, subcat) => new { classification, subcat })
                                .SelectMany(a => a.subcat.Nodes, (a, node) => new { a, node })
                                .SelectMany(a => a.node.NodeDropDownItems, (a, nodeDropDownItems) => new { a, nodeDropDownItems })
                                .Where(a => a.a.a.classification.PK_ClassificationID == (int)Enums.Classification.Photos && allEduNodeDropDownItems.Contains(a.nodeDropDownItems.PK_NodeDropDownItemID))
                                .Select(a => a.a.node).Distinct().ToList();
        }

        /// <summary>
        /// Returns a list of all node dropdowns where the category is in classification id 3 LOOK FOR or CHECK FOR and nodedropdown item has an EduPhoto attached in the provided category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public List<JSONNodeDropDownItem> GetNodeDropDownItemsInLearner(JSONCategory category)
        {
            //get a list of the node drop downs that have edu photos associated
            var allEduNodeDropDownItems = _app.LearnerData.AllEduPhotos.Select(d => d.FK_NodeDropDownItemID).Distinct().ToList();

            // join each inner list to outer lists until the lowest subcategory is reached
            return category.Classifications
                            .SelectMany(classification => classification.SubCategories, (classification, subcat) => new { classification, subcat })
                            .SelectMany(a => a.subcat.Nodes, (a, node) => new { a, node })
                            .SelectMany(a => a.node.NodeDropDownItems, (a, nodeDropDownItems) => new { a, nodeDropDownItems })
                            .Where(a => a.a.a.classification.PK_ClassificationID == (int)Enums.Classification.Photos && allEduNodeDropDownItems.Contains(a.nodeDropDownItems.PK_NodeDropDownItemID))
                            .Select(a => a.nodeDropDownItems).ToList();
        }

        /// <summary>
        /// returns the number of EduPhotos for the provided category from all available, NOT only the ones on the users list
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public Int32 GetTotalEduPhotosInCategory(JSONCategory category)
        {
            // Duplicates in this list do not inflate the count, since the filter below runs over
            // each photo once.
            var allNodeDDItemsInCat = GetNodeDropDownItemsInLearner(category).Select(n => n.PK_NodeDropDownItemID).ToList();
            var eduPhotoIDs = _app.LearnerData.AllEduPhotos.Where(d => allNodeDDItemsInCat.Contains(d.FK_NodeDropDownItemID)).Select(d => d.PK_EduPhotoID);
            // Where never returns null, so this branch is never taken; an empty category yields 0
            // from Count.
            if (eduPhotoIDs == null)
                return 0;
            else
                return eduPhotoIDs.Count();
        }

        /// <summary>
        /// returns the percent of nodes viewed inside a category as a double.
        /// </summary>
        /// <returns></returns>
        public Double CalcNodesViewedPercentageProgress(JSONCategory category)
        {
            List<JSONNode> nodes = GetNodesInLearner(category);
            var allEduNodeDropDownItems = _app.LearnerData.AllEduPhotos.Select(d => d.FK_NodeDropDownItemID).Distinct().ToList();

            // get a list of nodes viewed
            var nodesViewed = nodes.Where(f => _app.LearnerData.AllNodeHits.Contains(f.PK_NodeID));
            var nodesViewedCount = nodesViewed == null ? 0 : nodesViewed.Count();

            // get a list of nodes with an eduphoto
            var nodesWithEduPhoto = nodes.SelectMany(n => n.NodeDropDownItems, (n, dd) => new { n, dd }).Where(a => allEduNodeDropDownItems.Contains(a.dd.PK_NodeDropDownItemID)).Select(a => a.n.PK_NodeID).Distinct();
            var nodesWithEduPhotoCount = nodesWithEduPhoto == null ? 0 : nodesWithEduPhoto.Count();
            
            // Guards division by zero and returns 0 when nothing was viewed.
            if(nodesViewedCount == 0 || nodesWithEduPhotoCount == 0)
            {
                return 0.00;
            }

            // return the amount of nodes viewed tht have edu photos against the total number of nodes in the category with edu photos
            return ((Double)nodesViewedCount / (Double)nodesWithEduPhotoCount) * 100;
        }

	}
}
