/*
 * Builds web API URL strings for education photos, hit logging, logins, inspections, defects,
 * hidden items, required items, invoices, password recovery and triggered emails.
 * GetBaseHorizonWebApiUrl returns the base URL on its own.
 */
using System;

namespace ModelsMobileCore
{
    public interface IWebApiUrls
    {
        string GetBaseHorizonWebApiUrl();

        string GetEduPhotosAllUrl();
        /// <summary>
        /// Takes an already encrypted username and password, while the login URL builders below
        /// take parameters named plainly username and password, plus device details.
        /// </summary>
        string GetUserInfoUrl(string encryptedUsername, string encryptedPassword);

        string GetNodeDDItemHitLogUrl();
        string GetLogNodeDDItemHitUrl(int nodeDDItemID);
        string GetLogEduPhotoHitUrl(int eduPhotoID);
        string GetLogNodeHitUrl(int nodeID);
        string GetLearnerSplashUrl(bool isPortrait);
        string GetNodeHitLogUrl();

        string GetWebApiGetAllInspectionsForListUrl(Guid userID);
        /// <summary>
        /// The four device parameters line up with IHardwareInfoGetter's operating system, model,
        /// manufacturer and consolidated info outputs.
        /// </summary>
        string GetInsightLoginUrl(string username, string password, string clientOS, string deviceModel, string deviceManuf, string deviceConsolidatedInfo);
        string GetHorizonLoginUrl(string username, string password, string clientOS, string deviceModel, string deviceManuf, string deviceConsolidatedInfo);
        string GetAllDefectsForListUrl();
        string GetInsightUserValid(Guid userID);
        string GetAllHiddenNodeDDItemIdsForUser();
        string GetLostHorizonPasswordRequestUrl(string username);
        string GetRequiredItemsUrl();
        string GetHorizonMobileGetInvoiceInfo(int inspectionID);
        string GetPayInvoice(int inspectionID, string cc, string expiryMonthYear, string name, string address, string zip, string cvv);
        /// <summary>
        /// The inspection and triggered-email IDs are passed as strings, not integers, together
        /// with the email address.
        /// </summary>
        string GetLogTriggeredEmailViewedRequestUrl(
            string inspectionID,
            string eventTriggeredEmailID,
            string emailAddress);
        string GetUnsubscribeTriggeredEmailRequestUrl(
            string eventTriggeredEmailID,
            string emailAddress);
        string GetLostInsightPasswordRequestUrl(string username);
    }
}
