/*
 * Shared app state: the current user, cached sync data, inspections, categories, search items and
 * learner data, plus an event logger. The tab-hiding and report-building interfaces take it as
 * their context.
 */
using ModelsMobileCoreProtobuf;
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public interface iHorizonMobileApp
    {
        CurrentRWContext RWContext { get; set; }
        Dictionary<int, List<int>> DDItemsByCategoryLookupCache { get; set; }
        JSONSyncPackage DataCache { get; set; }
        List<InspectionForList> Inspections { get; set; }
        int LearnerPrivilege { get; set; }

        Guid CurrentUserID { get; set; }
        string CurrentUsername { get; set; }

        List<JSONCategory> Categories { get; set; }
        List<JSONTaskTimeLocCostListItem> TaskTimeLocCostItems { get; set; }

        HorizonLearnerDataCache LearnerData { get; set; }

        List<SearchItemForList> AllItemsForRWSearch { get; set; }

        /// <summary>
        /// A settable flag. IHideFirstNineTabsLogic separately computes this status for the current
        /// inspection from this same app object.
        /// </summary>
        bool HideFirst9Tabs { get; set; }

        void HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents logEvent);
    }
}
