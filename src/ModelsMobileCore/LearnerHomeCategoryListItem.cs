/*
 * Pairs a JSONCategory with photo and defect counts for one row of a learner home list.
 */
using System;
using ModelsMobileCore;

namespace ModelsMobileCore
{
    public class LearnerHomeCategoryListItem
    {
        public JSONCategory Category { get; set; }
        public Int32 PhotosInCat { get; set; }
        public Int32 DefectsInCat { get; set; }
    }

}
