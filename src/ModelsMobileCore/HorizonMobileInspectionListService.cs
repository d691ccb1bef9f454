/*
 * Fetches the inspections for one user with a GET to the URL that IRESTUrls builds from the user
 * ID, then deserializes the answer as a list of InspectionForList.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    /// <summary>
    /// Downloads the inspections assigned to a user. A failed call gives an empty list.
    /// </summary>
    public class HorizonMobileInspectionListService : IHorizonMobileInspectionListService
    {
        private IRESTUrls _restUrls;
        private IHorizonSerializable _serializer;

        public HorizonMobileInspectionListService(IRESTUrls restUrls, IHorizonSerializable serializer)
        {
            _restUrls = restUrls;
            _serializer = serializer;
        }

        public async Task<List<InspectionForList>> GetAllInspectionsForList(Guid userID)
        {
            try
            {
                // GetStringAsync throws on an error status, so that case goes to the catch
                // together with network and parse errors.
                string response = await StaticHttpClient.GetClient().GetStringAsync(_restUrls.GetAllInspectionsForListUrl(userID));
                StaticHtmlTrafficLogger.LogHtmlTraffic("Response GetAllInspectionsForList", response.Length);
                // A body that deserializes to null also gives an empty list, so callers never
                // receive null.
                return _serializer.Deserialize<List<InspectionForList>>(response) ?? new List<InspectionForList>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetAllInspectionsForList error:" + ex.Message);
                return new List<InspectionForList>();
            }
        }
    }
}
