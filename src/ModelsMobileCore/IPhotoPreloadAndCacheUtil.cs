/*
 * Fetches and caches education photos, either one by ID or all those for one drop-down item.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IPhotoPreloadAndCacheUtil
    {
        Task GetAndCacheEduPhotoJpg(int eduPhotoID);
        Task PreLoadAllEduPhotosForNodeDropDownItemID(iHorizonMobileApp app, int nodeDDItemID);
    }
}
