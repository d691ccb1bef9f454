namespace ModelsMobileCore
{
    public interface iHtmlReportBuilder
    {
        ///<summary>
        /// Returns the inspection data as HTML (for sending to the Horizon Server)
        /// </summary>
        string GetReportDataAsHtml(iHorizonMobileApp app, bool isBackupMode, InspectionForList inspectionDetails, ModelsMobileCoreProtobuf.JSONInspectionData inspection);
    }
}
