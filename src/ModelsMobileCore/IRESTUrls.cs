/*
 * Builds the URL strings for the app's REST endpoints from the user, inspection or template each
 * one acts on.
 */
using ModelsMobileCoreProtobuf;
using System;

namespace ModelsMobileCore
{
    public interface IRESTUrls
    {
        string GetRESTurl_GetAllCategories(Guid userID);
        /// <summary>
        /// Report previews and work-order previews each come in a standard form and a non-Google
        /// form, both keyed by inspection ID and user ID.
        /// </summary>
        string GetReportPreviewUrl(int inspectionID, Guid userID);
        string GetWorkOrderPreviewUrl(int inspectionID, Guid userID);
        string GetTemplateListUrl(Guid userID);
        string GetTemplateApplyUrl(Guid userID, int targetInspectionID, int templateID);
        string GetUserAttributesGetUrl(Guid userID);
        string GetUnboundPhotosUrl();
        string GetNonGoogleWorkOrderPreviewUrl(int inspectionID, Guid userID);
        string GetNonGoogleReportPreviewUrl(int inspectionID, Guid userID, bool useCompanyPDFSettings);
        /// <summary>
        /// A single sync URL serves both modes; the SyncMode argument picks Quick or Full.
        /// </summary>
        string GetRESTurl_SyncSimpleV1(SyncMode synchMode);
        string GetAutoCompleteUserNotesUrl(Guid userID);
        string GetNodesExpandedUrl(Guid userID);
        string GetMobileEntryHtmlLoggingUrl(int inspectionID);
        string GetWarmUpUrl();
        string GetSetTitlePageFunctionUrl(int inspectionID);
        string GetAllInspectionsForListUrl(Guid userID);
        string GetPayInvoiceFunctionUrl(int inspectionID, string cc, string expiryMonthYear, string name, string address, string zip, string cvv);
        string GetGetInvoiceInfoUrl(Guid userID, int inspectionID);
        string GetRequiredItemsUrl(Guid userID);
        /// <summary>
        /// Takes only the username and password, whereas the web API login URL also takes device
        /// details.
        /// </summary>
        string GetHorizonLoginUrl(string username, string password);
    }
}
