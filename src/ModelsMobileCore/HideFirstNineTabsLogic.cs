/*
 * Reports whether the first nine category tabs may be hidden for the current inspection. This is
 * true only when the app's HideFirst9Tabs flag is set, there are more than nine categories, and no
 * category with ID 9 or lower holds data items for that inspection.
 */
using System;
using System.Linq;

namespace ModelsMobileCore
{
    public class HideFirstNineTabsLogic : IHideFirstNineTabsLogic
    {
        public bool GetHideFirstNineTabsStatusForCurrentInspection(iHorizonMobileApp app)
        {
            
            if (app.HideFirst9Tabs)
            {
                // A null category list makes this comparison false, so it returns false.
                if(app?.Categories?.Count() > 9)
                {
                    var insp = app.DataCache.InspectionData[app.DataCache.InspectionData.GetIndexForInspectionID(app.RWContext.Inspection.InspectionID)];
                    // Filters by key value, so it tests IDs up to 9, not the first nine entries.
                    foreach (var c in app.Categories.Where(c => c.PK_CategoryID <= 9))
                    {
                        if(c.CategoryContainsDataItems(app.DDItemsByCategoryLookupCache, insp))
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
               
            }
            else
            {
                return false;
            }
        }
    }
}
