using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TinyMessenger;

namespace ModelsMobileCore
{
    /// <summary>
    /// Downloads the user's category package, keeps it as the local categories cache and
    /// publishes it as a JSONSyncCategoryMessage.
    /// </summary>
    public class CategoryLogic
    {
        private const string CATEGORIESCACHEFILENAME = "CategoriesCache";
        private ITinyMessengerHub _messageHub;
        private IHttpUtil _httpUtil;
        private IHorizonSerializable _serializer;
        private IRESTUrls _restUrls;
        private IAppTextFileReaderWriter _fileWriter;
        private IAppConfigStringReaderWriter _configReaderWriter;

        public CategoryLogic(ITinyMessengerHub messageHub, IHttpUtil httpUtil, IHorizonSerializable serializer, IRESTUrls restUrls, IAppTextFileReaderWriter fileWriter, IAppConfigStringReaderWriter configReaderWriter)
        {
            _messageHub = messageHub;
            _httpUtil = httpUtil;
            _serializer = serializer;
            _restUrls = restUrls;
            _fileWriter = fileWriter;
            _configReaderWriter = configReaderWriter;
        }

        /// <summary>
        /// The CategoryGetIncomplete setting stays set from the start of the download until the
        /// package is in the cache, so a failed download leaves it set (Home's start-up then warns)
        /// and publishes an empty package.
        /// </summary>
        public async Task GetAllCategoriesForUserIDAsync(Guid userID)
        {
            _configReaderWriter.WriteConfigString(ConfigKeys.SHAREDPREF_CATGETINCOMPLETE, "true");
            JSONCategoryPackage package;
            try
            {
                string response = await _httpUtil.HttpGet(_restUrls.GetRESTurl_GetAllCategories(userID));
                StaticHtmlTrafficLogger.LogHtmlTraffic("Response GetAllCategoriesForUserIDAsync", response.Length);
                package = FillEmptyLists(_serializer.Deserialize<JSONCategoryPackage>(response));
                SetLocalCategoriesCache(package);
                _configReaderWriter.WriteConfigString(ConfigKeys.SHAREDPREF_CATGETINCOMPLETE, string.Empty);
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetAllCategoriesForUserIDAsync error:" + ex.Message);
                package = FillEmptyLists(null);
            }
            _messageHub.Publish(new JSONSyncCategoryMessage(this, package));
        }

        /// <summary>
        /// Never null, nor are its two lists: a missing or unreadable cache reads as empty.
        /// </summary>
        public JSONCategoryPackage GetLocalCategoriesCache()
        {
            try
            {
                return FillEmptyLists(_serializer.Deserialize<JSONCategoryPackage>(_fileWriter.ReadTextFile(CATEGORIESCACHEFILENAME)));
            }
            catch
            {
                return FillEmptyLists(null);
            }
        }

        public void SetLocalCategoriesCache(JSONCategoryPackage package)
        {
            _fileWriter.WriteTextFile(CATEGORIESCACHEFILENAME, _serializer.Serialize(package));
        }

        private static JSONCategoryPackage FillEmptyLists(JSONCategoryPackage package)
        {
            package = package ?? new JSONCategoryPackage();
            package.Categories = package.Categories ?? new List<JSONCategory>();
            package.TaskTimeLocCostListItems = package.TaskTimeLocCostListItems ?? new List<JSONTaskTimeLocCostListItem>();
            return package;
        }
    }
}
