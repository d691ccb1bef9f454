/*
 * Stands in for the app state read by the library's logic classes, with every value held in a
 * settable property. For builds the usual case: one inspection's data over a category tree.
 */
using System;
using System.Collections.Generic;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonMobile.Tests.Helpers
{
    /// <summary>
    /// Test double of the app state that the library's logic classes read: plain properties.
    /// </summary>
    public class TestApp : iHorizonMobileApp
    {
        public CurrentRWContext RWContext { get; set; }
        public Dictionary<int, List<int>> DDItemsByCategoryLookupCache { get; set; }
        public JSONSyncPackage DataCache { get; set; }
        public List<InspectionForList> Inspections { get; set; }
        public int LearnerPrivilege { get; set; }
        public Guid CurrentUserID { get; set; }
        public string CurrentUsername { get; set; }
        public List<JSONCategory> Categories { get; set; }
        public List<JSONTaskTimeLocCostListItem> TaskTimeLocCostItems { get; set; }
        public HorizonLearnerDataCache LearnerData { get; set; }
        public List<SearchItemForList> AllItemsForRWSearch { get; set; }
        public bool HideFirst9Tabs { get; set; }

        /// <summary>
        /// Logging does nothing, so logic under test can log events without any side effects.
        /// </summary>
        public void HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents logEvent)
        {
        }

        /// <summary>
        /// An app whose current inspection is the given data, over the given categories.
        /// </summary>
        public static TestApp For(List<JSONCategory> categories, JSONInspectionData data)
        {
            // Wraps the data in a one-inspection package and points the current context at an
            // inspection with the same ID. It also builds the drop-down lookup from the
            // categories, so those categories should be the ones the data's item IDs come from.
            return new TestApp
            {
                Categories = categories,
                DataCache = CategoryTree.Package(data),
                RWContext = new CurrentRWContext { Inspection = new InspectionForList { InspectionID = data.InspectionID } },
                DDItemsByCategoryLookupCache = categories.GetAllDDItemsByCategory()
            };
        }
    }
}
