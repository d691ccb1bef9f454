using System.Collections.Generic;

namespace ModelsMobileCore
{
    public interface ISpeedWriteLogic
    {
        /// <summary>
        /// Each method takes the app object; where given, the inspection ID selects the inspection.
        /// </summary>
        List<MobileQuickViewItem> GetFilteredRequiredNodeItems(iHorizonMobileApp app, List<MobileRequiredNode> reqNodes);

        List<MobileRequiredNode> GetAllFixedAndSortedMissingRequiredNodes(iHorizonMobileApp app, int inspectionID);

        List<MobileRequiredNode> GetAllMissingNodesForInspection(iHorizonMobileApp app, int inspectionID);
    }
}
