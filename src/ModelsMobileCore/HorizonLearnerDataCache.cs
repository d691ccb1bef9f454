/*
 * Mutable holder, mixing public fields and properties, for the current category, node, defect
 * drop-down item and photo IDs, along with lists of photos, categories, nodes, reconciled defects
 * and two lists of hit IDs.
 */
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public class HorizonLearnerDataCache
    {
        public int CurrentDefectNodeDropDownItemID;
        public int CurrentNodeID;
        public int CurrentEduPhotoID;
        public List<EduPhoto> AllEduPhotos;
        public List<LearnerHomeCategoryListItem> HomeCategories { get; set; }
        public List<LearnerNodeListItem> AllNodesAndCats;
        public List<DefectForList> AllReconciledNonTypicalDefects { get; set; }
        public List<int> AllNodeDDItemHits;
        public List<int> AllNodeHits;
        public int CurrentCategoryID;
    }
}
